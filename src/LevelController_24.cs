/*
 * Runs one scripted level. After the opening dialogue, MainHandle takes the player through a fixed
 * sequence of clicks on the prop, Fungus flowchart blocks, camera moves and character sprite
 * swaps. Each player step follows the same pattern: enable mouse rotation and the item's
 * ItemClickTrigger, listen on MyEventManager under the item's name, wait in WaitForPlayerTriggered
 * until PlayerTrigged sets a flag, then undo all three. The other public methods are entry points
 * for the flowchart and the UI: pausing and resuming the option menu and dialogs, fade and sound
 * cues, saving the success flag to GameController and choosing the next scene from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;
using UnityEngine.SceneManagement;


public class LevelController_24 : MonoBehaviour
{
    Flowchart mainflow;
    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    GameObject menudialog;
    GameObject saydialog;
    bool m_MenuDialogState;
    /// <summary>
    /// While this is false, OnGamePause and OnGameStart both return at once.
    /// </summary>
    bool IsOptionUICanControl = true;

    bool IsWaitingPlayer; //等待玩家操作

    bool IsPlayerTriggered;//玩家操作打乱等待流程阻塞

    public GameObject JiePaiQi;
    /// <summary>
    /// Euler angles that iTween.RotateTo turns JiePaiQi to before each of its animations;
    /// RotateFaTiaoRotation is used again before the needle starts moving.
    /// </summary>
    Vector3 OpenCaseRotation = new Vector3(3.705f, 146.655f, -0.701f);
    Vector3 RotateFaTiaoRotation = new Vector3(2.746f, 211.84f, 2.176f);
    Vector3 RemoveZuZhiQiRotation = new Vector3(-63.864f, 207.299f, 4.939f);

    public Transform CameraUpPos;
    public RotateByMouse rotateByMouse;


    public GameObject gaizi;
    public GameObject fatiao;
    public GameObject zuzhiqi;
    public GameObject girl_normal;
    public GameObject girl_talk;
    public GameObject girl_cry;
    public GameObject girl_smile;
    public GameObject dirver;
    public GameObject dirver_close;
    public GameObject piano;
    public GameObject allBlack;
    Vector3 CameraOriginPos;

    /// <summary>
    /// Looks up UI objects by scene name, so OptionUIObj, MenuDialog and SayDialog must exist when
    /// Start runs; the option panel is the first child of OptionUIObj.
    /// </summary>
    void DeafualtStartHandle()
    {
        mainflow = GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    public void OnGamePause()
    {
        if (!IsOptionUICanControl)
        {
            return;
        }

        GameController._instance.IsGamePaused = true;

        OptionUI.GetComponent<OptionController>().UpdateSlider();

        OptionUI.SetActive(true);
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }

        // The menu dialog's visibility is saved before it is hidden so that OnGameStart can put it
        // back as it was.
        m_MenuDialogState = menudialog.activeSelf;
        menudialog.SetActive(false);
    }

    void SetOptionUINotActive()
    {
        OptionUI.SetActive(false);
    }

    void SetOptionUICanControl()
    {
        IsOptionUICanControl = true;
    }

    /// <summary>
    /// Undoes OnGamePause and also turns the flowchart component back on.
    /// </summary>
    public void OnGameStart()
    {
        if (!IsOptionUICanControl)
        {
            return;
        }

        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = false;
            saydialog.GetComponent<DialogInput>().enabled = true;
        }

        GameController._instance.IsGamePaused = false;
        menudialog.SetActive(m_MenuDialogState);
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }

    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }



    // Start is called before the first frame update
    void Start()
    {
        DeafualtStartHandle();

        // Every camera move back from CameraUpPos returns to this saved position.
        CameraOriginPos = Camera.main.transform.position;
        // ColorUpdate with time 0 sets alpha at once, which hides the alternate girl and driver
        // sprites until MainHandle swaps them in.
        iTween.ColorUpdate(girl_cry, new Color(1, 1, 1, 0), 0);
        iTween.ColorUpdate(girl_smile, new Color(1, 1, 1, 0), 0);
        iTween.ColorUpdate(girl_talk, new Color(1, 1, 1, 0), 0);

        iTween.ColorUpdate(dirver, new Color(1, 1, 1, 0), 0);
        iTween.ColorUpdate(dirver_close, new Color(1, 1, 1, 0), 0);

        GameController._instance.SetChapter2MaxLevel(4);
    }

    public void NextLevel()
    {
        // The flag comes from SaveDataFromGameControl. On failure the chapter end level is
        // recorded as 4 before the ending scene loads.
        if (GameController._instance.IsLevel24Success==true)
        {
            SceneManager.LoadScene("level2-5");
        }
        else
        {
            GameController._instance.Chapter2EndLevel = 4;
            SceneManager.LoadScene("Level2_Ending1");
        }
    }

    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }
    public void LoadDataFromGameControl()
    {

    }

    public void SaveDataFromGameControl()
    {
        // Copies the flowchart's IsSuccess boolean, which NextLevel reads later.
        GameController._instance.IsLevel24Success = mainflow.GetBooleanVariable("IsSuccess");
    }
    //-------------------------------------主流程逻辑

    public void PlayerTrigged()
    {
        IsPlayerTriggered = true;
    }

    /// <summary>
    /// The flag is cleared first so that a trigger from before this call does not count, and the
    /// loop checks it once per frame. After a Talk block no event listener is registered, so those
    /// waits end only when something outside this class calls PlayerTrigged.
    /// </summary>
    IEnumerator WaitForPlayerTriggered()
    {
        IsPlayerTriggered = false;

        while (!IsPlayerTriggered)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator MainHandle()
    {
        rotateByMouse.ActiveRotate(true);
        gaizi.GetComponent<ItemClickTrigger>().SetCanClick(true);
        // Event names must match the clicked GameObject's name, because ItemClickTrigger fires
        // events under its own name.
        MyEventManager.StartListening("盖子", PlayerTrigged);
        yield return StartCoroutine(WaitForPlayerTriggered());
        gaizi.GetComponent<ItemClickTrigger>().SetCanClick(false);
        MyEventManager.StopListening("盖子", PlayerTrigged);
        rotateByMouse.ActiveRotate(false);

        // When the 2 s rotation ends, iTween calls PlayAnimeHandle on JiePaiQi with the given key;
        // the fixed 6 s wait must cover both the rotation and the clip.
        iTween.RotateTo(JiePaiQi, iTween.Hash("rotation", OpenCaseRotation, 
                                               "time", 2.0f,
                                               "oncomplete", "PlayAnimeHandle",
                                               "oncompleteparams", "OpenCase"));
        yield return new WaitForSeconds(6);
        
        
        mainflow.ExecuteBlock("Talk1");
        yield return StartCoroutine(WaitForPlayerTriggered());

        yield return new WaitForSeconds(1);
        // Each camera move takes 2.5 s and is followed by a 4 s wait, which leaves a short pause
        // before the next step.
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", CameraUpPos, "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine));
        yield return new WaitForSeconds(4);
        mainflow.ExecuteBlock("Talk2");
        yield return StartCoroutine(WaitForPlayerTriggered());
        yield return new WaitForSeconds(1);
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", CameraOriginPos, "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine));
        yield return new WaitForSeconds(4);





        rotateByMouse.ActiveRotate(true);
        fatiao.GetComponent<ItemClickTrigger>().SetCanClick(true);
        MyEventManager.StartListening("发条", PlayerTrigged);
        yield return StartCoroutine(WaitForPlayerTriggered());
        MyEventManager.StopListening("发条", PlayerTrigged);
        fatiao.GetComponent<ItemClickTrigger>().SetCanClick(false);
        rotateByMouse.ActiveRotate(false);

        iTween.RotateTo(JiePaiQi, iTween.Hash("rotation", RotateFaTiaoRotation ,
                                              "time", 2.0f,
                                              "oncomplete", "PlayAnimeHandle",
                                              "oncompleteparams", "FaTiao"));
        yield return new WaitForSeconds(6);


        // Sprites are swapped by setting alpha at once, not by turning objects on or off.
        iTween.ColorUpdate(girl_normal, new Color(1, 1, 1, 0), 0);
        iTween.ColorUpdate(girl_talk, new Color(1, 1, 1, 1), 0);
        iTween.ColorUpdate(dirver, new Color(1, 1, 1, 1), 0);


        mainflow.ExecuteBlock("Talk3");
        yield return StartCoroutine(WaitForPlayerTriggered());

        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", CameraUpPos, "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine));
        yield return new WaitForSeconds(4);
        mainflow.ExecuteBlock("Talk5");
        yield return StartCoroutine(WaitForPlayerTriggered());


        MyEventManager.StartListening("Dirver", PlayerTrigged);
        dirver.GetComponent<ItemClickTrigger>().SetCanClick(true);
        yield return StartCoroutine(WaitForPlayerTriggered());
        MyEventManager.StopListening("Dirver", PlayerTrigged);
        dirver.GetComponent<ItemClickTrigger>().SetCanClick(false);
        mainflow.ExecuteBlock("ClearMenu");

        // The driver fades out over 1 s, and the 1.5 s wait lets the fade finish before the closed
        // version appears.
        iTween.ColorTo(dirver, new Color(1, 1, 1, 0), 1);
        yield return new WaitForSeconds(1.5f);
        iTween.ColorUpdate(dirver_close, new Color(1, 1, 1, 1), 0);

        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", CameraOriginPos, "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine));
        yield return new WaitForSeconds(4);
        iTween.ColorUpdate(girl_talk, new Color(1, 1, 1, 0), 0);
        iTween.ColorUpdate(girl_cry, new Color(1, 1, 1, 1), 0);

        rotateByMouse.ActiveRotate(true);
        zuzhiqi.GetComponent<ItemClickTrigger>().SetCanClick(true);
        MyEventManager.StartListening("阻止阀", PlayerTrigged);
        yield return StartCoroutine(WaitForPlayerTriggered());
        MyEventManager.StopListening("阻止阀", PlayerTrigged);
        zuzhiqi.GetComponent<ItemClickTrigger>().SetCanClick(false);
        rotateByMouse.ActiveRotate(false);

        iTween.RotateTo(JiePaiQi, iTween.Hash("rotation", RemoveZuZhiQiRotation,
                                              "time", 2.0f,
                                              "oncomplete", "PlayAnimeHandle",
                                              "oncompleteparams", "ZuZhiFa"));
        yield return new WaitForSeconds(6);


        // Turning to the same rotation again with the key Move starts the needle swinging. It
        // keeps going through Talk6 until StopMovingNeedle below.
        iTween.RotateTo(JiePaiQi, iTween.Hash("rotation", RotateFaTiaoRotation,
                                              "time", 2.0f,
                                              "oncomplete", "PlayAnimeHandle",
                                              "oncompleteparams", "Move"));

        yield return new WaitForSeconds(6);

        mainflow.ExecuteBlock("Talk6");
        yield return StartCoroutine(WaitForPlayerTriggered());
        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", CameraUpPos, "time", 2.5f, "easetype", iTween.EaseType.easeInOutSine));
        yield return new WaitForSeconds(4);
        JiePaiQi.GetComponent<JiePaiQiController>().StopMovingNeedle();
        mainflow.ExecuteBlock("MenuBlock");
        MyEventManager.StartListening("Piano", PlayerTrigged);
        piano.GetComponent<ItemClickTrigger>().SetCanClick(true);
        yield return StartCoroutine(WaitForPlayerTriggered());
        MyEventManager.StopListening("Piano", PlayerTrigged);
        piano.GetComponent<ItemClickTrigger>().SetCanClick(false);
        mainflow.ExecuteBlock("SucessBlock1");
        yield return StartCoroutine(WaitForPlayerTriggered());
        yield return new WaitForSeconds(1);
        // Both tweens run together over 2 s as a cross-fade from the crying face to the smiling
        // one, and the 3 s wait covers it.
        iTween.ColorTo(girl_cry, new Color(1, 1, 1, 0), 2);
        iTween.ColorTo(girl_smile, new Color(1, 1, 1, 1), 2);
        yield return new WaitForSeconds(3);
        mainflow.ExecuteBlock("SucessBlock2");
    }


    public void BlackFadeOut()
    {
        // Fades allBlack's alpha to 0 over 1 s; BlackFadeIn does the reverse.
        iTween.ColorTo(allBlack, new Color(1, 1, 1, 0), 1);
    }

    public void BlackFadeIn()
    {
        iTween.ColorTo(allBlack, new Color(1, 1, 1, 1), 1);
    }
    public void WalkAway()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level24_StepLeave);
    }

    public void ComeBack()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level24_StepCome);
    }

    public void LocalazationHandle()
    {
        // Passes the current language into the flowchart's Language string variable.
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

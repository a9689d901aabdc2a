/*
 * Runs this level's scripted sequence as one coroutine, MainHandle, started from OnForeSayDone,
 * alongside pause, resume and scene-change hooks called from outside. The sequence waits on
 * boolean flags that MyEventManager callbacks or the public TalkDone clear, polling once per
 * frame, and between waits fades, moves and scales objects with iTween and runs Fungus blocks. It
 * branches twice: pressing the hidden button during the incoming call blacks out the screen and
 * loads the true-ending scene, and later either tapping a message or powering off decides how the
 * phone screen ends before the closing talks.
 */
using UnityEngine;
using Fungus;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController_31 : MonoBehaviour {

    /// <summary>
    /// Flowchart on the same object, fetched in DeafualtStartHandle; used for blocks, variables and
    /// re-enabling on resume.
    /// </summary>
    Flowchart mainflow;
    // Option
    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    /// <summary>
    /// Pause and resume both do nothing while this is false.
    /// </summary>
    private bool IsOptionUICanControl = true;
    // Dialog
    GameObject menudialog;
    GameObject saydialog;
    bool m_MenuDialogState;  //对话框前一个状态

    /// <summary>
    /// Object
    /// </summary>

    public GameObject allBlack;
    public DuiDuiPeng duiDuiPengControl;

    public GameObject IphoneXBig;
    public GameObject IphoneXSmall;
    public GameObject Iphone7Big;
    public GameObject Iphone7Small;
    public GameObject Iphone7Small2;
    public GameObject PhoneCallPage;
    public GameObject IdlePage;
    public GameObject CamDownPos;
    public GameObject Ip7Pos;
    public GameObject YesButton;
    public GameObject NoButton;
    public Text Name;
    public Text CallIn;
    public Text CallEnd;
    public GameObject Icon;
    public GameObject Message1;
    public GameObject Message2;
    public GameObject Message3;
    private Vector3 CamOriginPos;

    bool IsWaitingTalk;
    bool IsWaitingDuiDuipeng;
    bool IsWaitingClick;
    bool IsNoButtonPressed;
    bool IsWaitingMeassage;
    bool IsWaitingPowerOff;
    bool IsHiddenButtonPressed;
    bool IsCanPressHiddenButton;

    public DialogInput dialoginput;

    /// <summary>
    /// Function 
    /// </summary>
    void DeafualtStartHandle()
    {
        mainflow = GetComponent<Flowchart>();
        // The options panel is the first child of the object named "OptionUIObj"; if Find returns
        // null, the chained call throws.
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    public void OnGamePause()
    {
        if (!IsOptionUICanControl)
            return;
        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);
        // The writer is paused and dialog input disabled only while the say dialog shows;
        // OnGameStart undoes this under the same check.
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }
        // Stored so OnGameStart restores the menu dialog's earlier visibility instead of always
        // showing it.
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
    public void OnGameStart()
    {

        if (!IsOptionUICanControl)
            return;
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

        // The pause flag is cleared first so it is not carried into the title scene.
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }
    void Start()
    {
        DeafualtStartHandle();
        CamOriginPos = Camera.main.transform.position;


        // Both small phones start transparent so MainHandle can fade them in later.
        SetNoColor(IphoneXSmall);
        SetNoColor(Iphone7Small2);
        GameController._instance.SetChapter3MaxLevel(1);
    }
    void Update()
    {

    }
    public void LoadDataFromGameControl()
    {
        
    }
    public void SaveDataFromGameControl()
    {
        GameController._instance.IsLevel31Asked = mainflow.GetBooleanVariable("IsAsked");
    }
    public void NextLevel()
    {
        SceneManager.LoadScene("level3-Day-LivingRoom");
    }
    public void GoodEnd()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("");
    }
    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }
    IEnumerator MainHandle()
    {

        // The black cover fades to clear over 2 seconds while dialog clicks are off and the block
        // game runs; the first "BlockClicked" event ends the wait.
        iTween.ColorTo(allBlack, new Color(1f, 1f, 1f, 0), 2f);
        dialoginput.clickMode = ClickMode.Disabled;
        duiDuiPengControl.IsGaming = true;
        MyEventManager.StartListening("BlockClicked", DuiduipengStart);
        yield return StartCoroutine(WaitForDuiduipeng());
        mainflow.ExecuteBlock("Talk1");

        yield return StartCoroutine(WaitForTalk());
        // Dialog clicks come back only after Talk1 has finished.
        dialoginput.clickMode = ClickMode.ClickOnDialog;

        // The block game runs 10 more seconds before it is switched off and the small phone starts
        // to jitter.
        yield return new WaitForSeconds(10);
        duiDuiPengControl.IsGaming = false;

        Iphone7Small.GetComponent<PhoneMoveInCircle>().StartMove();

        mainflow.ExecuteBlock("Talk2");

        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_PhoneVibration, true);

        yield return StartCoroutine(WaitForTalk());

        // After Talk2 the large phone moves down over 2 seconds, then the camera pans to
        // CamDownPos over 3 seconds.
        iTween.MoveBy(IphoneXBig, Vector3.down * 20, 2f);
        iTween.MoveBy(IphoneXBig, iTween.Hash("y", -20f, "time", 2f, "space", Space.Self, "easetype", iTween.EaseType.easeInOutCirc));
        yield return new WaitForSeconds(2f);

        iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", CamDownPos.transform.position, "time", 3f, "easetype", iTween.EaseType.easeInOutCirc));

        // A click on the small phone, raised as "Iphone7s_small", ends the wait; vibration and
        // jitter stop and the small phones crossfade.
        MyEventManager.StartListening("Iphone7s_small", OnPlayerClick);
        yield return StartCoroutine(WaitForClick());

        MySEController._instance.StopSE();

        Iphone7Small.GetComponent<PhoneMoveInCircle>().StopMove();


        MyColorFadeIn(IphoneXSmall);
        MyColorFadeOut(Iphone7Small);

        yield return new WaitForSeconds(1f);

        iTween.MoveTo(Iphone7Big, iTween.Hash("position", Ip7Pos.transform.position, "time", 1f, "easetype", iTween.EaseType.easeInOutCirc));

        yield return new WaitForSeconds(1f);

        // The hidden button is honoured only from here until the call wait ends; the flag is
        // cleared again below.
        IsCanPressHiddenButton = true;

        yield return StartCoroutine(WaitGetTheCall());

        // Hidden-button branch: the screen goes black at once and this coroutine idles forever
        // while ToTrueEnd loads the true-ending scene after 4 seconds.
        if (IsHiddenButtonPressed)
        {
            iTween.ColorUpdate(allBlack, Color.black, 0f);
            while (true)
            {
                yield return new WaitForSeconds(1f);
            }
        }

        IsCanPressHiddenButton = false;

        // Answering and declining end the same way: the call controls hide and the end text shows
        // for 1 second before the call page fades.
        YesButton.SetActive(false);
        NoButton.SetActive(false);
        Name.gameObject.SetActive(false);
        CallIn.gameObject.SetActive(false);
        Icon.SetActive(false);
        CallEnd.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);

        CallEnd.gameObject.SetActive(false);
        MyColorFadeOut(PhoneCallPage, 0.3f);

        yield return new WaitForSeconds(0.3f);

        iTween.ScaleTo(Message1, Vector3.one, 0.3f);

        yield return new WaitForSeconds(2);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Message);

        // Each new message pushes those already shown down by 0.8 units as it scales in.
        iTween.MoveBy(Message1,Vector3.down*0.8f,0.3f);
        iTween.ScaleTo(Message2, Vector3.one, 0.3f);

        yield return new WaitForSeconds(1);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Message);

        iTween.MoveBy(Message1, Vector3.down * 0.8f, 0.3f);
        iTween.MoveBy(Message2, Vector3.down * 0.8f, 0.3f);
        iTween.ScaleTo(Message3, Vector3.one, 0.3f);


        // Tapping the second or third message, or the power-off control, ends the wait below.
        MyEventManager.StartListening("Message_2", OnMessagePressed);
        MyEventManager.StartListening("Message_3", OnMessagePressed);
        MyEventManager.StartListening("PowerOff", OnPowerOff);

        IsWaitingMeassage = true;
        IsWaitingPowerOff = true;
        // Stops on whichever flag clears first, checked once per frame.
        while (true)
        {
            if ((!IsWaitingPowerOff)||(!IsWaitingMeassage))
                break;
            yield return new WaitForEndOfFrame();
        }
        if (!IsWaitingPowerOff)
        {
            allBlack.SetActive(true);
            // The cover was faded out at the start, so it is made opaque again.
            iTween.ColorUpdate(allBlack, Color.black, 0f);
        }
        else
        {
            // Message branch: the messages hide and the idle page fades out over 0.3 seconds.
            Message1.SetActive(false);
            Message2.SetActive(false);
            Message3.SetActive(false);
            MyColorFadeOut(IdlePage, 0.3f);
        }


        // Both branches rejoin: Talk3 runs, the phone slides down, the second small phone fades
        // in, the camera returns to its Start position and the screen fades black before Talk4.
        yield return new WaitForSeconds(3f);

        mainflow.ExecuteBlock("Talk3");

        iTween.MoveBy(Iphone7Big, iTween.Hash("y", -20f, "time", 1f, "easetype", iTween.EaseType.easeInOutCirc));

        MyColorFadeIn(Iphone7Small2);

        yield return new WaitForSeconds(2f);
        iTween.MoveTo(Camera.main.gameObject, CamOriginPos, 1.5f);

        yield return new WaitForSeconds(1f);

        MyColorFadeIn(allBlack);

        yield return new WaitForSeconds(1f);

        mainflow.ExecuteBlock("Talk4");

    }

    void OnPowerOff()
    {
        IsWaitingPowerOff = false;
    }
    void OnMessagePressed()
    {
        IsWaitingMeassage = false;
    }
    IEnumerator WaitGetTheCall()
    {
        // Only the decline flag is reset; the hidden-button flag keeps any earlier value.
        IsNoButtonPressed = false;
        //Get the call
        MyEventManager.StartListening("NoButton", OnNoButtonPressed);
        MyEventManager.StartListening("HiddenButton", OnHiddenButtonPressed);
        while (true)
        {
            bool result = false;
            // The cursor is compared in x and y only; being within 0.5 world units of YesButton
            // counts as answering, with no click required.
            Vector2 mousePosition = Camera.main.ScreenToWorldPoint(ProMouse.Instance.GetLocalMousePosition());
            float dist = Vector2.Distance(YesButton.transform.position, mousePosition);
            if (IsHiddenButtonPressed)
            {
                // Runs separately so the 4-second delay and scene load continue after this wait
                // has returned.
                StartCoroutine(ToTrueEnd());
                break;
            }
            else if (dist < 0.5f)
            {
                result = true;
            }else if (IsNoButtonPressed)
            {
                result = true;
            }

            if (result)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Ignored outside the window opened in MainHandle; otherwise stops the Fungus music and plays
    /// the lock sound before setting the flag.
    /// </summary>
    void OnHiddenButtonPressed()
    {
        if (!IsCanPressHiddenButton)
            return;
        FungusManager.Instance.MusicManager.StopMusic();
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_LockMobile);
        IsHiddenButtonPressed = true;
    }
    IEnumerator ToTrueEnd()
    {
        yield return new WaitForSeconds(4);
        UnityEngine.SceneManagement.SceneManager.LoadScene("level3-Dinner_True");
    }
    void OnNoButtonPressed()
    {
        IsNoButtonPressed = true;
    }

    void MyColorFadeIn(GameObject obj)
    {
        iTween.ColorTo(obj, new Color(1f, 1f, 1f, 1f), 1f);
    }

    void MyColorFadeOut(GameObject obj, float t=1f)
    {
        iTween.ColorTo(obj, new Color(1f, 1f, 1f, 0f), t);
    }
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
    }
    void DuiduipengStart()
    {
        IsWaitingDuiDuipeng = false;
        saydialog.GetComponent<Fungus.DialogInput>().SetDialogClickedFlagIgnoreMode();
    }

    void OnPlayerClick()
    {
        IsWaitingClick = false;
    }
    IEnumerator WaitForClick()
    {
        // Each wait sets its own flag and then polls once per frame, so a callback counts only if
        // it fires after the wait has begun.
        IsWaitingClick = true;
        while (true)
        {
            if (!IsWaitingClick)
                break;
            yield return new WaitForEndOfFrame();
        }
    }
    IEnumerator WaitForTalk()
    {
        IsWaitingTalk = true;
        while (true)
        {
            if (!IsWaitingTalk)
                break;
            yield return new WaitForEndOfFrame();
        }
    }
    IEnumerator WaitForDuiduipeng()
    {
        IsWaitingDuiDuipeng = true;
        while (true)
        {
            if (!IsWaitingDuiDuipeng)
                break;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Every WaitForTalk in MainHandle stays blocked until this is called after that wait has
    /// started.
    /// </summary>
    public void TalkDone()
    {
        IsWaitingTalk = false;
    }
    void MyColorTo(GameObject obj, Color c, float time = 1f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.easeInOutCirc));
    }

    /// <summary>
    /// Localazation
    /// </summary>
    public void LocalazationHandle()
    {
        // Copies the current language from LanguageManager into the flowchart variable "Language".
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }


}

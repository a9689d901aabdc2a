/*
 * Runs the ending scene: Start caches the Flowchart, the options panel and the two Fungus dialogs,
 * then fades AllBlack to transparent over one second. OnGamePause and OnGameStart form a pair that
 * freezes or resumes the say dialog's typing and input, sets GameController's pause flag, and
 * hides or restores the menu dialog. OnForeSayDone starts a timed fade to black, passes
 * IsDoubtBefore into the Flowchart and then runs its "End" block. The remaining public methods
 * load other scenes or set Flowchart variables.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fungus;
using Steamworks;

public class LevelController_3_Ending : MonoBehaviour {

    Flowchart mainflow;
    /// <summary>
    /// Gates both OnGamePause and OnGameStart: while false, each returns without changing anything.
    /// </summary>
    bool IsOptionUICanControl = true;
    GameObject OptionUI;
    Vector3  OptionUIOriginalPos;
    GameObject menudialog, saydialog;
    /// <summary>
    /// Holds the menu dialog's visibility from the last pause so OnGameStart can restore it; it is
    /// false until the first pause, so resuming before any pause hides the menu dialog.
    /// </summary>
    bool m_MenuDialogState;
    public GameObject AllBlack;

    //是否在等打字
    bool IsWaitingTalk;
    //================基本通用======================
    //脚本启动，Start中调用
    void DeafualtStartHandle() {
        mainflow = GetComponent<Flowchart>();
        // GameObject.Find only returns active objects, so OptionUIObj, MenuDialog and SayDialog
        // must be active when Start runs, or the later pause and resume calls throw on null.
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;

        //一些管理特殊对话框
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");

        //一些通用变量设定
        OptionUIOriginalPos = OptionUI.transform.position;
    }
    //=======回调类（接口）======
    //暂停触发的回调函数
    public void OnGamePause()
    {
        if (!IsOptionUICanControl) { return; }
        //游戏暂停
        GameController._instance.IsGamePaused = true;
        //打开选项界面
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);

        //说话对话框和文字暂停
        if (saydialog.activeSelf) {
            // Pausing the Writer stops the text mid-typing, and disabling DialogInput keeps clicks
            // from advancing the dialog while the options panel is open.
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }

        //关闭菜单对话框
        m_MenuDialogState = menudialog.activeSelf;
        menudialog.SetActive(false);
    }
    //让界面永久关闭
    void SetOptionUINotActive() {
        OptionUI.SetActive(false);
    }
    void SetOptionUICanControl() {
        IsOptionUICanControl = true;
    }
    //继续游戏触发的回调函数
    public void OnGameStart() {
        if (!IsOptionUICanControl) { return; }

        //文字恢复
        if (saydialog.activeSelf) {
            saydialog.GetComponent<Writer>().Paused = false;
            saydialog.GetComponent<DialogInput>().enabled = true;
        }

        //启动游戏时间
        GameController._instance.IsGamePaused = false;

        //重新打开菜单对话框
        menudialog.SetActive(m_MenuDialogState);

        //启动Flowchart
        mainflow.enabled = true;

        //关闭ond界面
        OptionUI.SetActive(false);
    }
    //变回标题
    public void BackToTitle() {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }
    // Use this for initialization
    void Start () {
        DeafualtStartHandle();

        // Fading AllBlack's alpha to 0 reveals the scene.
        MyColorFadeOut(AllBlack, 1f);
    }

    // Update is called once per frame
    void Update () {
  }

    //===============单次载入解决=============
    public void LoadDataFromGameControl()
    {
    }
    public void SaveDataFromGameControl()
    {
    }
    public void NextLevel()
    {
    }

    public void OnForeSayDone()
    {
        // A coroutine is needed because MainHandle waits between steps.
        StartCoroutine(MainHandle());
    }

    IEnumerator MainHandle() {
        MyColorFadeIn(AllBlack, 5f);
        // Set before the block runs so that "End" can read the value.
        mainflow.SetBooleanVariable("IsDoubtBefore", GameController._instance.IsDoubtBefore);
        // A wait of 6 seconds after a 5-second fade starts the "End" block about one second after
        // the screen is fully black.
        yield return new WaitForSeconds(6f);
        mainflow.ExecuteBlock("End");
    }

    public void ToEnding()
    {
        SceneManager.LoadScene("Ending");
    }
    public void ToRedo()
    {
        SceneManager.LoadScene("level3-Redo");
    }


    public void TalkDone()
    {
        IsWaitingTalk = false;
    }

 
    //===========低级功能==============
    //淡入淡出
    void MyColorFadeIn(GameObject obj, float t=1f)
    {
        // White keeps the sprite's own colours, so only alpha changes: 1 fades in and 0 fades out.
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }
    void MyColorFadeOut(GameObject obj, float t=1f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }
    void SetNoColor(GameObject obj)
    {
        // ColorUpdate with time 0 applies the transparent colour at once instead of tweening.
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0);
    }

    //渐变所有颜色
    void MyColorTo(GameObject obj, Color c, float time = 1f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.easeOutCubic));
    }

    public void LocalazationHandle()
    {
        // Copies the current language code into the Flowchart so its blocks can branch on it.
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

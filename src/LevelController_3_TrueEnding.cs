/*
 * Runs the true-ending scene, which adds a player choice and a closing result screen to the same
 * pause, fade and scene-change code. On the Steam China launcher it sets up Steam's text filter,
 * and every frame it rewrites the two name fields with filtered text. OnSayDone either asks the
 * Flowchart to offer the choice or replays a choice already stored in GameController. Options 1
 * and 2 record the choice and start EndDisplayHandle right away, while option 3 first opens a name
 * form whose InputDone stores the names. EndDisplayHandle fills placeholders in three Texts, shows
 * them one after another, unlocks an album entry and loads "level3-ED".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fungus;
using Steamworks;

public class LevelController_3_TrueEnding : MonoBehaviour {

    Flowchart mainflow;
    bool IsOptionUICanControl = true;
    GameObject OptionUI;
    Vector3  OptionUIOriginalPos;
    GameObject menudialog, saydialog;
    bool m_MenuDialogState;
    public GameObject AllBlack;

    //是否在等打字
    bool IsWaitingTalk;
    //================基本通用======================
    //脚本启动，Start中调用
    void DeafualtStartHandle() {
        mainflow = GetComponent<Flowchart>();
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

    /// <summary>
    /// Name form shown by Option3 and hidden again by InputDone.
    /// </summary>
    public GameObject InputCanvas;
    public InputField UserBoyName;
    public InputField UserGirlName;

    // Use this for initialization
    void Start () {
        DeafualtStartHandle();

        MyColorFadeOut(AllBlack, 1f);

        // Text filtering is only applied when running from the Steam China launcher.
        IsChina = SteamUtils.IsSteamChinaLauncher();
        if (IsChina)
        {
            IsFilterInited = SteamUtils.InitFilterText(0);
            Debug.Log("Init:" + IsFilterInited);
        }
        
    }
    bool IsChina;
    bool IsFilterInited;

    public Text DisplayText1, DisplayText2, DisplayText3;

    // Update is called once per frame
    void Update () {
        // InitFilterText is retried every frame until it reports success, whether or not IsChina
        // is set.
        if (!IsFilterInited)
        {
            IsFilterInited = SteamUtils.InitFilterText(0);
        }


        // The whole text of both fields is filtered every frame, and a field is only reassigned
        // when the filter reports it changed something.
        if (IsChina)
        {
            string filteredBoyName;
            if (MyFilter(UserBoyName.text, out filteredBoyName))
            {
                UserBoyName.text = filteredBoyName;
            }
            string filteredGirlName;
            if (MyFilter(UserGirlName.text, out filteredGirlName))
            {
                UserGirlName.text = filteredGirlName;
            }
        }
    }

    bool MyFilter(string myString, out string outString)
    {
        // FilterText returns the number of characters it filtered, so a nonzero result means the
        // output differs from the input; the app owner's SteamID is the source, and 41 is passed
        // as the output buffer size in bytes.
        return SteamUtils.FilterText(ETextFilteringContext.k_ETextFilteringContextName, SteamApps.GetAppOwner(), myString, out outString, 41)!=0;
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
        StartCoroutine(MainHandle());
    }

    public void OnSayDone()
    {
        // All three counters at zero means no choice is stored, so the "Option" block offers it.
        // Otherwise the first nonzero counter wins: for example, counters 0, 1, 1 set Option to 2
        // and call Option2.
        if (GameController._instance.GirlName1Num == 0 && GameController._instance.GirlName2Num == 0 && GameController._instance.GirlName3Num == 0)
        {
            mainflow.ExecuteBlock("Option");
        }
        else 
        {
            if (GameController._instance.GirlName1Num != 0)
            {
                mainflow.SetIntegerVariable("Option", 1);
                // Setting the variable before ExecuteBlock lets "SetText" read the chosen option.
                mainflow.ExecuteBlock("SetText");
                Option1();
            }
            else if (GameController._instance.GirlName2Num != 0)
            {
                mainflow.SetIntegerVariable("Option", 2);
                mainflow.ExecuteBlock("SetText");
                Option2();
            }
            else
            {
                mainflow.SetIntegerVariable("Option", 3);
                mainflow.ExecuteBlock("SetText");
                // Replaying choice 3 opens the name form again instead of going straight to the
                // display.
                Option3();
            }
        }
    }
    IEnumerator MainHandle() {
        MyColorFadeIn(AllBlack, 5f);
        yield return new WaitForSeconds(6f);
        mainflow.ExecuteBlock("Say");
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
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }
    void MyColorFadeOut(GameObject obj, float t=1f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0);
    }
    void SetColorWhite(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 1), 0);
    }

    //渐变所有颜色
    void MyColorTo(GameObject obj, Color c, float time=1f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.easeOutCubic));
    }

    public void Option1()
    {
        // Recording the choice makes later calls to OnSayDone replay it instead of asking again.
        GameController._instance.GirlName1Num = 1;
        StartCoroutine(EndDisplayHandle());
    }
    public void Option2()
    {
        GameController._instance.GirlName2Num = 1;
        StartCoroutine(EndDisplayHandle());
    }
    public void Option3()
    {
        InputCanvas.SetActive(true);
    }

    public void InputDone()
    {
        // An empty field falls back to the localized "End.Who" text.
        if (UserBoyName.text == "")
        {
            GameController._instance.UserBoyName = LanguageManager.Instance.GetTextValue("End.Who");
        }
        else
        {
            GameController._instance.UserBoyName = UserBoyName.text;
        }

        if (UserGirlName.text == "")
        {
            GameController._instance.UserGirlName = LanguageManager.Instance.GetTextValue("End.Who");
        }
        else
        {
            GameController._instance.UserGirlName = UserGirlName.text;
        }
        // The choice is marked only after both names are stored, and the form is hidden before the
        // display starts.
        GameController._instance.GirlName3Num = 1;
        InputCanvas.SetActive(false);
        StartCoroutine(EndDisplayHandle());
    }

    IEnumerator EndDisplayHandle()
    {
        // For example, totals of 5, 3 and 2 give 10 players; with choice 2 stored, DisplayText1
        // gets 10 and DisplayText2 gets 3.
        var totalPlayer = GameController._instance.GirlName1TotalNum+ GameController._instance.GirlName2TotalNum+ GameController._instance.GirlName3TotalNum;
        yield return new WaitForSeconds(2);
        // Same priority order as OnSayDone: choice 1, then 2, then 3.
        if (GameController._instance.GirlName1Num!=0)
        {
            MyChangeStrWithInt(DisplayText1, (int)totalPlayer);
            MyChangeStrWithInt(DisplayText2, (int)GameController._instance.GirlName1TotalNum);
        }else if (GameController._instance.GirlName2Num != 0)
        {
            MyChangeStrWithInt(DisplayText1, (int)totalPlayer);
            MyChangeStrWithInt(DisplayText2, (int)GameController._instance.GirlName2TotalNum);
        }
        else
        {
            MyChangeStrWithInt(DisplayText1, (int)totalPlayer);
            MyChangeStrWithInt(DisplayText2, (int)GameController._instance.GirlName3TotalNum);
            MyChangeNameWithUsers(DisplayText3);
        }
        // With Steam initialized the sequence takes 2+7+7+7+2 = 25 seconds; without Steam it skips
        // both count texts and takes 2+7+2 = 11 seconds.
        if (SteamManager.Initialized)
        {
            DisplayText1.gameObject.SetActive(true);
            yield return new WaitForSeconds(7);
            DisplayText1.gameObject.SetActive(false);
            DisplayText2.gameObject.SetActive(true);
            yield return new WaitForSeconds(7);
            DisplayText2.gameObject.SetActive(false);
        }
        
        DisplayText3.gameObject.SetActive(true);
        yield return new WaitForSeconds(7);
        DisplayText3.gameObject.SetActive(false);
        GameController._instance.UnLockAlbum(3, 10);
        yield return new WaitForSeconds(2);
        // The album entry is unlocked before this scene load.
        SceneManager.LoadScene("level3-ED");
    }

    void MyChangeStrWithInt(Text text, int i)
    {
        var temp = text.text;
        // Every "{0}" is replaced, so after the first call the Text holds no placeholder and later
        // calls leave it unchanged.
        temp = temp.Replace("{0}", i.ToString());
        text.text = temp;
    }
    void MyChangeNameWithUsers( Text text)
    {
        var temp = text.text;
        // The girl's name is inserted first, so a "{1}" typed inside it is also replaced, by the
        // boy's name.
        temp = temp.Replace("{0}", GameController._instance.UserGirlName);
        temp = temp.Replace("{1}", GameController._instance.UserBoyName);
        text.text = temp;
    }

    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

/*
 * Runs a three-stage find-and-click level on a Fungus flowchart. Each stage enables a set of
 * clickable items, plus both clocks in the first two stages. It then waits until every one has
 * been clicked and its talk has finished. After that it cross-fades sprite containers and spins
 * the clock forward by days. Clicks arrive as MyEventManager events. Each click runs a flowchart
 * block and blocks further clicks until TalkDone is called. After the third stage a full-screen
 * overlay fades in and the success block runs. The pause and resume handlers freeze the say dialog
 * and hide the menu dialog while the option UI is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController_29 : MonoBehaviour {

    Fungus.Flowchart mainflow;
    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    GameObject menudialog;
    GameObject saydialog;
    /// <summary>
    /// Gates OnGamePause and OnGameStart; in this class only SetOptionUICanControl assigns it,
    /// always to true.
    /// </summary>
    bool IsOptionUICanControl = true;
    bool m_MenuDialogState;
    /// <summary>
    /// True while a click may be accepted; a click clears it and TalkDone restores it.
    /// </summary>
    bool IsWaitingPlayerInput;
    int ClickedItemNum;
    int ItemNeedToClickNum;
    /// <summary>
    /// Flowchart block that shows the menu for the current stage; MainHandle advances it before
    /// each new stage.
    /// </summary>
    string MenuBlock = "MenuBlock1";
    /// <summary>
    /// Block run when either clock is clicked, chosen per stage in StartWaitForClick rather than
    /// taken from the clicked clock.
    /// </summary>
    private string BlockName = "";

    public GameObject ObjContainer1;
    public GameObject ObjContainer2;
    public GameObject ObjContainer3;
    public ClockController_29 ClockControl;
    public GameObject allblack;
    ItemClickTrigger_29[] Items_1;
    ItemClickTrigger_29[] Items_2;
    ItemClickTrigger_29[] Items_3;
    public ItemClickTrigger_29 clock1;
    public ItemClickTrigger_29 clock2;
    public GameObject Text1;
    public GameObject Text2_White;
    public GameObject Text2_Black;
    public GameObject Text3;
    public GameObject SnowMask2010;
    public GameObject SnowMask2012;

    void DeafualtStartHandle()
    {
        mainflow = GetComponent<Fungus.Flowchart>();
        // The option UI is the first child of OptionUIObj; GameObject.Find only sees active
        // objects, so a missing or inactive OptionUIObj makes this line throw.
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    public void OnGamePause()
    {
        if (IsOptionUICanControl == false) return;
        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);
        if(saydialog.activeSelf)
        {
            saydialog.GetComponent<Fungus.Writer>().Paused = true;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = false;
        }
        // Remembers whether the menu was visible so that OnGameStart can restore exactly that
        // state.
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
        if (IsOptionUICanControl == false) return;
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Fungus.Writer>().Paused = false;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = true;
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

    // Unity functions

    void Start () {
        DeafualtStartHandle();
        // GetComponentsInChildren without arguments skips inactive children, so items must be
        // active at Start to be counted in their stage.
        Items_1 = ObjContainer1.GetComponentsInChildren<ItemClickTrigger_29>();
        Items_2 = ObjContainer2.GetComponentsInChildren<ItemClickTrigger_29>();
        Items_3 = ObjContainer3.GetComponentsInChildren<ItemClickTrigger_29>();
        // Stages two and three and the overlay start fully transparent; MainHandle fades them in
        // later.
        MyColorUpdate(ObjContainer2, new Color(1, 1, 1, 0));
        MyColorUpdate(ObjContainer3, new Color(1, 1, 1, 0));
        MyColorUpdate(allblack, new Color(1, 1, 1, 0));

        GameController._instance.SetChapter2MaxLevel(9);
    }

    public void NextLevel()
    {
        // The flowchart's IsSuccess boolean chooses between the next level and the ending scene,
        // which also records 9 as the chapter end level.
        if (mainflow.GetBooleanVariable("IsSuccess") == true)
        {
            SceneManager.LoadScene("level2-10");
        }
        else
        {
            GameController._instance.Chapter2EndLevel = 9;
            SceneManager.LoadScene("Level2_Ending2");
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
        // you dont need to save data except save data when exiting game and saving data when checkpoint
    }

    void MyColorFadeIn(GameObject Container, float time)
    {
        SpriteRenderer[] renderers = Container.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sr in renderers)
        {
            iTween.ColorTo(sr.gameObject, new Color(1, 1, 1, 1), time);
        }
    }
    void MyColorFadeOut(GameObject Container, float time)
    {
        SpriteRenderer[] renderers = Container.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sr in renderers)
        {
            iTween.ColorTo(sr.gameObject, new Color(1, 1, 1, 0), time);
        }
    }

    void MyColorUpdate(GameObject Container, Color c)
    {
        SpriteRenderer[] renderers = Container.GetComponentsInChildren<SpriteRenderer>();
        foreach (var sr in renderers)
        {
            iTween.ColorUpdate(sr.gameObject, c, 0f);
        }
    }

    IEnumerator MainHandle()
    {
        // Stage one enables both clocks, with the "clock1" block as their response.
        yield return StartCoroutine(StartWaitForClick(Items_1, true, false));
        menudialog.GetComponent<Fungus.MenuDialog>().Clear();
        MyColorFadeOut(ObjContainer1, 5f);
        iTween.ColorTo(Text1, new Color(0, 0, 0, 0), 5f);
        MyColorFadeIn(ObjContainer2, 5f);
        // Moves the clock to 00:11 plus five extra days, animated over about five seconds.
        yield return StartCoroutine(ChangeTime(0, 11, 5f, 5));
        // 2010
        MenuBlock = "MenuBlock2";
        yield return StartCoroutine(StartWaitForClick(Items_2, false, true));
        menudialog.GetComponent<Fungus.MenuDialog>().Clear();
        MyColorFadeOut(ObjContainer2, 5f);
        iTween.ColorTo(Text2_Black, new Color(0, 0, 0, 0), 5f);
        iTween.ColorTo(Text2_White, new Color(1, 1, 1, 0), 5f);
        MyColorFadeIn(ObjContainer3, 5f);
        // The second jump goes to 09:26 plus five days; the snow masks are then swapped to match
        // the new stage.
        yield return StartCoroutine(ChangeTime(9, 26, 5f, 5));
        SnowMask2012.SetActive(true);
        SnowMask2010.SetActive(false);
        // 2012
        MenuBlock = "MenuBlock3";
        yield return StartCoroutine(StartWaitForClick(Items_3, false, false));
        menudialog.GetComponent<Fungus.MenuDialog>().Clear();
        // Fades the overlay to opaque white over 2 s; the 3 s wait lets the fade finish before the
        // success block runs.
        iTween.ColorTo(allblack, Color.white, 2f);
        yield return new WaitForSeconds(3f);
        mainflow.ExecuteBlock("SucessBlock");   
    }

    /// <summary>
    /// Resets the per-stage counters, shows the stage menu and registers a listener for each item,
    /// plus both clocks if either flag is set. If both flags are true, only the IsClickClock1
    /// branch runs. For example, four items with a clock need five clicks.
    /// </summary>
    IEnumerator StartWaitForClick(ItemClickTrigger_29[] items, bool IsClickClock1 = false , bool IsClickClock2 = false)
    {
        ClickedItemNum = 0;
        ItemNeedToClickNum = items.Length;
        IsWaitingPlayerInput = true;
        mainflow.ExecuteBlock(MenuBlock); // execute menu
        if (IsClickClock1)
        {
            ItemNeedToClickNum++;
            clock1.SetCanClick(true);
            clock2.SetCanClick(true);
            BlockName = "clock1";
            MyEventManager.StartListening("clock1", OnClockClicked); // clock event => call to OnClockClicked
            MyEventManager.StartListening("clock2", OnClockClicked); // clock event => call to OnClockClicked
        }else if(IsClickClock2)
        {
            ItemNeedToClickNum++;
            clock1.SetCanClick(true);
            clock2.SetCanClick(true);
            BlockName = "clock2";
            MyEventManager.StartListening("clock1", OnClockClicked); // clock event => call to OnClockClicked
            MyEventManager.StartListening("clock2", OnClockClicked); // clock event => call to OnClockClicked
        }
        foreach (var item in items)
        {
            item.SetCanClick(true); // set item can be clicked 
            // Each listener is keyed by the item's object name, which OnMouseDown also sends as
            // the argument, so the block name equals the object name.
            MyEventManager.StartListening(item.gameObject.name, OnItemClicked); // item event => call to OnItemClicked
        }
        // waiting for player to success click all item
        while (true)
        {
            // Requiring IsWaitingPlayerInput means the loop ends only after TalkDone follows the
            // final click, so the last conversation finishes before the stage changes.
            if (ClickedItemNum >= ItemNeedToClickNum && IsWaitingPlayerInput == true)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ChangeTime(int targethour, int targetmin, float changetime = 5f , int extraday = 5)
    {
        // With the default five days this is 1440 × 5 = 7200 minutes.
        float extradayinmin = 24 * 60 * extraday; // add extra 5day
        float starttime = Time.time;
        int originhour, originmin;
        ClockControl.GetTime(out originhour, out originmin);
        int offsethour = targethour - originhour;
        int offsetmin = targetmin - originmin;
        // Example: from 22:30 to 00:11 gives -22 h and -19 min, so -1339 minutes; adding 7200
        // gives 5861.
        int offsetaltogethermin = offsethour * 60 + offsetmin;
        float totaladdmin = offsetaltogethermin + extradayinmin;
        float origintotalmin = originmin;
        float nowmin = origintotalmin;
        m_min = nowmin;

        // The tween's duration is fixed at 5 s regardless of changetime; each update stores its
        // value through TimeCalBak into m_min.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", originmin, "to", originmin + totaladdmin,
                "time", 5f, "onupdate", "TimeCalBak", "easetype", iTween.EaseType.easeInOutCubic));

        while (true)
        {
            // if time out =>> adjust to setting time
            if (Time.time - starttime > changetime + 1.0f)
            {
                ClockControl.ChangeTime(targethour, targetmin);
                break;
            }
            nowmin = m_min;
            // nowmin starts at originmin, so origin minutes are counted once. Continuing the
            // example, the end value is 30 + 5861 = 5891. That gives hour 22 + 98.18 → 120 % 24 =
            // 0 and minute 5891 % 60 = 11, i.e. 00:11.
            float hour = originhour + nowmin / 60.0f;
            int minute = (int)nowmin % 60;
            int clockhour = (int)hour % 24;
            ClockControl.ChangeTime(clockhour, minute);
            // Exact float comparison; it ends the loop when the tween's last callback delivers
            // precisely the end value, otherwise the timeout above ends it.
            if(nowmin == origintotalmin + totaladdmin)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Latest value reported by the ValueTo tween; ChangeTime reads it each frame.
    /// </summary>
    private float m_min;
    public void TimeCalBak(float m)
    {
        m_min = m;
    }

    public void OnItemClicked(string blockname)
    {
        // The menu is cleared even when the click is then rejected because a talk is running.
        menudialog.GetComponent<Fungus.MenuDialog>().Clear();
        if (IsWaitingPlayerInput == false) return;
        mainflow.ExecuteBlock(blockname);
        // Looks up the clicked item by name, so item names must be unique and the object active.
        GameObject.Find(blockname).GetComponent<ItemClickTrigger_29>().SetCanClick(false); // make the item can not be clicked again
        ClickedItemNum++;
        IsWaitingPlayerInput = false; // avoid press item during talking
    }

    public void OnClockClicked(string b)
    {
        menudialog.GetComponent<Fungus.MenuDialog>().Clear();
        if (IsWaitingPlayerInput == false) return;
        // Both clocks share one handler and are disabled together, so either clock counts for
        // exactly one click per stage.
        mainflow.ExecuteBlock(BlockName);
        clock1.SetCanClick(false); // make the item can not be clicked again
        clock2.SetCanClick(false); // make the item can not be clicked again
        ClickedItemNum++;
        IsWaitingPlayerInput = false; // avoid press item during talking
    }

    public void TalkDone()
    {
        // Re-enables clicking and re-shows the current stage's menu; this is also what lets
        // StartWaitForClick finish after the last click.
        IsWaitingPlayerInput = true;
        mainflow.ExecuteBlock(MenuBlock);
    }

    public void AllBlackFadeOut()
    {
        MyColorFadeOut(allblack, 1f);
    }

    public void AllBlackFadeIn()
    {
        MyColorFadeIn(allblack, 1f);
    }

    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

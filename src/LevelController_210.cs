/*
 * Runs one level in which the player first clicks scene items and then goes through a scripted
 * menu sequence, driving a Fungus Flowchart on the same object. Start collects the click triggers
 * and fake options, hides the alternate character sprites and resets the post effect.
 * OnForeSayDone then starts MainHandle, which waits in StartWaitForClick until enough items are
 * clicked and their talks are done. StartBreakUpLine stops that coroutine and runs BreakUpHandle,
 * where the menu button dodges the mouse and a chain of menu blocks advances each time MenuCalBack
 * is called. IsWaitingPlayerInput and MenuBlock are shared by both waits and are set through
 * TalkDone, OnItemClicked, MenuCalBack and StartWaitForPlayerNextMenu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Fungus;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

// ScriptTempleate
public class LevelController_210 : MonoBehaviour
{
    Flowchart mainflow;
    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    GameObject menudialog;
    GameObject saydialog;

    /// <summary>
    /// Whether the menu dialog was active when OnGamePause ran; OnGameStart restores it, so calling
    /// OnGameStart without a pause first leaves the dialog hidden (default false).
    /// </summary>
    bool m_MenuDialogState;

    /// <summary>
    /// True while a click or menu choice is accepted; OnItemClicked and MenuCalBack clear it,
    /// TalkDone and StartWaitForPlayerNextMenu set it.
    /// </summary>
    bool IsWaitingPlayerInput = false;
    int ClickedItemNum = 0;
    int ItemNeedToClickNum;
    private bool IsOptionUICanControl = true;
    /// <summary>
    /// Name of the Flowchart block that TalkDone and StartWaitForClick run;
    /// StartWaitForPlayerNextMenu replaces it with each following block.
    /// </summary>
    private string MenuBlock = "MenuBlock_start";

    //各物件列表
    public GameObject allBlack;
    public GameObject ObjContainer;
    private ItemClickTrigger_210[] items;
    public GameObject line;

    //服裝
    public GameObject GirlNormal;
    public GameObject GirlCry;
    public GameObject GirlSmileCry;
    public GameObject BoyNormal;
    public GameObject BoySmileCry;

    public GameObject ForcePos;

    //日曆物件
    public ItemClickTrigger_210 Calendar1;
    public ItemClickTrigger_210 Calendar2;

    //Post effect
    public PostProcessingProfile posteffect;

    //假按鈕
    public GameObject FakeOptionContainer;
    private GameObject[] FakeOptions;

    private float m_min;

    //postfx
    private float PostValue = 0f;
    private float PostValueChangeSpeed = 0.1f;
    private float PostValue_Target = 0f;

    /// <summary>
    /// Signature of the optional step StartWaitForPlayerNextMenu runs just before executing the
    /// next menu block.
    /// </summary>
    private delegate void ExtraHandle();

    // The running item sequence, so that the break-up can stop it.
    IEnumerator m_MainHandle;

    //初始化
    private void DefaultStartHandle()
    {
        mainflow = this.GetComponent<Flowchart>();

        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");

        OptionUIOriginalPos = OptionUI.transform.position;
    }
    /// <summary>
    /// Saves the menu dialog's visibility before hiding it, and pauses the say dialog's writer and
    /// input only if that dialog is showing.
    /// </summary>
    public void OnGamePause()
    {
        if (IsOptionUICanControl == false) return;
        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();

        OptionUI.SetActive(true);

        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }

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
    /// Reverses OnGamePause in the opposite direction and also re-enables the Flowchart component.
    /// </summary>
    public void OnGameStart()
    {
        if (IsOptionUICanControl == false) return;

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
    void Start()
    {
        DefaultStartHandle();

        // Every ItemClickTrigger_210 under ObjContainer takes part in the click phase and is given
        // the shared line object.
        items = ObjContainer.GetComponentsInChildren<ItemClickTrigger_210>();

        foreach (ItemClickTrigger_210 item in items)
        {
            item.SetLine(line);
        }

        // The true argument includes inactive children, so fake options that start hidden are
        // still collected for the pop-up routine.
        FakeMenu[] fakeMenus = FakeOptionContainer.GetComponentsInChildren<FakeMenu>(true);
        FakeOptions = new GameObject[fakeMenus.Length];

        for (int i=0;i<FakeOptions.Length;i++)
        {
            FakeOptions[i] = fakeMenus[i].gameObject;
        }

        // These sprites start fully transparent and are later cross-faded in with MyFadeIn.
        MySetNoColor(GirlCry);
        MySetNoColor(GirlSmileCry);
        MySetNoColor(BoySmileCry);

        // Applies zero to the shared profile at once instead of waiting for the first Update.
        UpdatePostValue(0f);

        GameController._instance.SetChapter2MaxLevel(10);
        GameController._instance.UnLockAlbum(2, 5);
        GameController._instance.UnLockAlbum(2, 6);
        GameController._instance.UnLockAlbum(2, 7);
    }

    public void NextLevel()
    {
        // The Flowchart boolean IsSuccess picks between the two ending scenes; both paths record
        // level 10 as the chapter end level.
        if (mainflow.GetBooleanVariable("IsSuccess"))
        {
            GameController._instance.Chapter2EndLevel = 10;
            SceneManager.LoadScene("Level2_Ending3");
        }
        else
        {
            GameController._instance.Chapter2EndLevel = 10;
            SceneManager.LoadScene("Level2_Ending2");
        }
    }

    public void OnForeSayDone()
    {
        StartCoroutine(m_MainHandle = MainHandle());
    }

    public void LoadDataFromGameControl()
    {
    }

    public void SaveDataFromGameControl()
    {
    }

    IEnumerator MainHandle()
    {
        foreach (ItemClickTrigger_210 item in items)
        {
            item.SetCanClick(true);
        }

        line.GetComponent<MiddleLine_210>().IsCanDraw = true;

        // Blocks until StartWaitForClick finishes, i.e. until the required clicks are made and the
        // last talk has called TalkDone.
        yield return StartCoroutine(StartWaitForClick(items));
        menudialog.SetActive(false);

        line.GetComponent<MiddleLine_210>().IsCanDraw = false;
        line.GetComponent<MiddleLine_210>().BackToOriginPos();

        // After the click phase, waits 3.5 s, cross-fades the girl sprite over 1 s, then runs the
        // success block 1.5 s later.
        yield return new WaitForSeconds(3.5f);
        MyFadeOut(GirlNormal);
        MyFadeIn(GirlCry);

        yield return new WaitForSeconds(1.5f);
        mainflow.ExecuteBlock("SucessBlock");
    }
    IEnumerator StartWaitForClick(ItemClickTrigger_210[] items)
    {
        ClickedItemNum = 0;
        // The target is one less than the trigger count, e.g. 6 triggers need 5 clicks; a single
        // "calendar" click disables both Calendar1 and Calendar2 but adds only one.
        ItemNeedToClickNum = items.Length - 1;

        IsWaitingPlayerInput = true;

        mainflow.ExecuteBlock(MenuBlock);

        foreach (ItemClickTrigger_210 item in items)
        {
            item.SetCanClick(true);
            // Each trigger is listened for under its own GameObject name, and OnItemClicked
            // receives a block name.
            MyEventManager.StartListening(item.gameObject.name, OnItemClicked);
        }

        while (true)
        {
            // Both conditions are required: OnItemClicked clears IsWaitingPlayerInput, so the loop
            // ends only once TalkDone has run after the final click.
            if (ClickedItemNum >= ItemNeedToClickNum && IsWaitingPlayerInput) break;
            yield return new WaitForEndOfFrame();
        }
    }

    void MyFadeOut(GameObject obj ,float time = 1f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", new Color(1f, 1f, 1f, 0f), "time", time, "easetype", iTween.EaseType.linear));
    }

    void MyFadeIn(GameObject obj, float time = 1f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", Color.white, "time", time, "easetype", iTween.EaseType.linear));
    }

    void MySetNoColor(GameObject obj)
    {
        // A duration of zero makes the colour change immediate rather than tweened.
        iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
    }
    public void TimeCalBak(float m)
    {
        m_min = m;
    }

    public void OnItemClicked(string blockname)
    {
        // The menu dialog is cleared on every click, even one that is then ignored.
        menudialog.GetComponent<MenuDialog>().Clear();

        // Clicks while a talk is still playing are ignored and not counted.
        if (IsWaitingPlayerInput == false) return;

        mainflow.ExecuteBlock(blockname);
        if (blockname == "calendar")
        {
            Calendar1.SetCanClick(false);
            Calendar2.SetCanClick(false);
        }
        else
        {
            // For any block other than "calendar", the block name must also be the name of a scene
            // object carrying an ItemClickTrigger_210, otherwise Find returns nothing.
            GameObject.Find(blockname).GetComponent<ItemClickTrigger_210>().SetCanClick(false);
        }
        ClickedItemNum += 1;

        // Further clicks stay ignored until TalkDone re-opens input.
        IsWaitingPlayerInput = false;
    }

    public void TalkDone()
    {
        IsWaitingPlayerInput = true;
        // Reshows whichever menu block is currently stored in MenuBlock.
        mainflow.ExecuteBlock(MenuBlock);
    }

    public void BlackFade()
    {
        iTween.ColorTo(allBlack, new Color(1f, 1f, 1f, 0f), 2f);
    }
    public void StartBreakUp()
    {

    }

    public void StartBreakUpLine()
    {
        StopCoroutine(m_MainHandle);
        StartCoroutine(BreakUpHandle());
    }

    public void MenuCalBack()
    {
        // Ends the wait in StartWaitForPlayerNextMenu; during the click phase it also keeps
        // StartWaitForClick from finishing until TalkDone runs.
        IsWaitingPlayerInput = false;
    }
    IEnumerator BreakUpHandle()
    {
        foreach (ItemClickTrigger_210 item in items)
        {
            item.SetCanClick(false);
        }

        line.GetComponent<MiddleLine_210>().IsCanDraw = false;
        line.GetComponent<MiddleLine_210>().BackToOriginPos();

        mainflow.ExecuteBlock("MenuBlock1");

        MenuButtonController._instance.SetMenuLayoutGroupEnable(false);
        // Waits one frame after disabling the layout group before moving the menu to the origin.
        yield return new WaitForEndOfFrame();
        UpdateButtonPos(Vector3.zero);

        //選項跑開
        MenuButtonController._instance.SetEnableMenu(false);
        Vector3 buttonescapepos1 = new Vector3(-205, -83);
        Vector3 buttonescapepos2 = new Vector3(517, 68);
        Vector3 buttonescapepos3 = new Vector3(-483, 834);
        Vector3 buttonescapepos4 = new Vector3(490, 245);
        Vector3 buttonescapepos5 = new Vector3(0, 550);
        yield return StartCoroutine(EscapeButtonHandle(buttonescapepos1));
        yield return StartCoroutine(EscapeButtonHandle(buttonescapepos2));
        yield return StartCoroutine(EscapeButtonHandle(buttonescapepos3));
        yield return StartCoroutine(EscapeButtonHandle(buttonescapepos4));

        // Not awaited, so the fake options pop in while the fifth escape is waiting for the mouse.
        FakeOptionPopUp();

        yield return StartCoroutine(EscapeButtonHandle(buttonescapepos5));

        MenuButtonController._instance.SetEnableMenu(true);

        // Each step waits for MenuCalBack, runs its extra handle, then executes the named block;
        // the handles shrink the menu and raise the post-effect target step by step.
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock2", Extrahandle2));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock3", Extrahandle3));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock4", Extrahandle4));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock5", Extrahandle5));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock6", Extrahandle6));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock7", null));

        MyFadeIn(BoySmileCry);
        MyFadeOut(BoyNormal);
        MyFadeIn(GirlCry);
        MyFadeOut(GirlNormal);

        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock8", null));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock9", null));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock10", null));
        yield return StartCoroutine(StartWaitForPlayerNextMenu("MenuBlock11", null));
        // An empty block name only waits for the final MenuCalBack and runs no block.
        yield return StartCoroutine(StartWaitForPlayerNextMenu("", null));

        MyFadeIn(GirlSmileCry);
        MyFadeOut(GirlCry);
        yield return new WaitForSeconds(1f);
        mainflow.ExecuteBlock("FailBlock");
        yield return null;
    }

    public void CleanMentalDirt()
    {
        // Resets both the current and target values, so the next Update writes zero straight away
        // instead of easing down.
        PostValue = 0;
        PostValue_Target = 0;
    }

    IEnumerator StartWaitForPlayerNextMenu(string nextblock = "", ExtraHandle handle = null)
    {
        // MenuBlock is set before waiting, so a TalkDone during this wait runs the upcoming block.
        MenuBlock = nextblock;

        IsWaitingPlayerInput = true;

        while (true)
        {
            if (IsWaitingPlayerInput == false) break;
            yield return new WaitForEndOfFrame();
        }

        if (nextblock != "")
        {
            if (handle != null)
            {
                handle();
            }
            mainflow.ExecuteBlock(MenuBlock);
        }

            
    }

    void Extrahandle2()
    {
        MenuButtonController._instance.SetMenuLayoutGroupEnable(true);
        // Extrahandle2 to Extrahandle6 raise the post-effect target to 0.1, 0.3, 0.5, 0.7 and 1;
        // with a speed of 0.1 per second, going from 0.1 to 0.3 takes 2 s.
        PostValue_Target = 0.1f;
    }

    void Extrahandle3()
    {
        MenuButtonController._instance.SetMenuScale(new Vector3(0.95f, 0.95f, 0.95f));
        PostValue_Target = 0.3f;
    }

    void Extrahandle4()
    {
        MenuButtonController._instance.SetMenuScale(new Vector3(0.90f, 0.90f, 0.90f));
        PostValue_Target = 0.5f;
    }

    void Extrahandle5()
    {
        MenuButtonController._instance.SetMenuScale(new Vector3(0.85f, 0.85f, 0.85f));
        PostValue_Target = 0.7f;
    }

    void Extrahandle6()
    {
        PostValue_Target = 1f;
        MenuButtonController._instance.SetMenuScale(new Vector3(0.80f, 0.80f, 0.80f));
        // Started together with the largest effect level; StopMouseForce ends it.
        MyMouseController._instance.StartMouseForceFromPos(ForcePos, "123", 12f);
    }

    IEnumerator EscapeButtonHandle(Vector3 EscapePos)
    {
        float min_distance = 75f;

        while (true)
        {
            // 75 is measured in the world units produced by GetDistanceFromMouseToButton, between
            // the converted mouse point and Button1's position.
            if (GetDistanceFromMouseToButton() < min_distance) break;
            yield return new WaitForEndOfFrame();
        }

        var button = MenuButtonController._instance.Button1;

        // iTween sends each interpolated Vector3 to UpdateButtonPos by name on this object.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", button.GetComponent<RectTransform>().localPosition,
            "to", EscapePos,
            "time", 2f,
            "easetype", iTween.EaseType.easeOutCubic,
            "onupdate", "UpdateButtonPos"));

        // Waiting the full tween time keeps the next escape from starting while this move is still
        // running.
        yield return new WaitForSeconds(2f);
    }

    void UpdateButtonPos(Vector3 newpos)
    {
        MenuButtonController._instance.SetMenuPosition(newpos);
    }

    private Vector3 worldToUISpace(Canvas parentCanvas, Vector3 worldPos)
    {
        //Convert the world for screen point so that it can be used with ScreenPointToLocalPointInRectangle function
        Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
        Vector2 movePos;

        //Convert the screenpoint to ui rectangle local point
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, screenPos, parentCanvas.worldCamera, out movePos);
        //Convert the local point to world point
        return parentCanvas.transform.TransformPoint(movePos);
    }

    float GetDistanceFromMouseToButton()
    {
        // Passes the mouse through world space and then worldToUISpace so it can be compared with
        // the button's transform position.
        Vector3 MousePoint = Camera.main.ScreenToWorldPoint(ProMouse.Instance.GetLocalMousePosition());
        return Vector3.Distance(worldToUISpace(MenuButtonController._instance.parentCanvas, MousePoint), MenuButtonController._instance.Button1.transform.position);
    }

    void OnGUI()
    {

    }

    public void StopMouseForce()
    {
        MyMouseController._instance.StopMouseForce();
    }


    private void UpdatePostValue(float value)
    {
        // Each effect's settings block is read, changed and assigned back; grain and vignette are
        // scaled to 86% and 60% of the aberration value.
        var aberration = posteffect.chromaticAberration.settings;
        aberration.intensity = value;
        posteffect.chromaticAberration.settings = aberration;

        var grain = posteffect.grain.settings;
        grain.intensity = 0.86f * value;
        posteffect.grain.settings = grain;

        var vignette = posteffect.vignette.settings;
        vignette.intensity = 0.6f * value;
        posteffect.vignette.settings = vignette;


    }

    IEnumerator FakeOptionPopupRountine()
    {
        //Option
        float PopInterval = 0.2f;

        foreach(var option in FakeOptions)
        {
            // A missing option is skipped but the 0.2 s delay still applies, so five options take
            // 1 s in all.
            if(option != null)
            option.SetActive(true);
            yield return new WaitForSeconds(PopInterval);
        }

    }

    IEnumerator FakeOptionFadeOutRountine()
    {
        //Option
        float PopInterval = 0.2f;

        foreach (var option in FakeOptions)
        {
            if (option != null)
                option.GetComponent<FakeMenu>().GetComponent<Animator>().SetBool("IsFade", true);
            yield return new WaitForSeconds(PopInterval);
        }


    }
    void FakeOptionPopUp()
    {
        StartCoroutine(FakeOptionPopupRountine());
    }

    public void SetAllFakeOptionFade()
    {
        StartCoroutine(FakeOptionFadeOutRountine());
    }

    void Update()
    {
        // Moves at most 0.1 per second toward the target, e.g. 0 to 1 takes 10 s, and pushes the
        // current value to the profile each frame.
        PostValue = Mathf.MoveTowards(PostValue, PostValue_Target, PostValueChangeSpeed * Time.deltaTime);
        UpdatePostValue(PostValue);
    }

    public void LocalazationHandle()
    {
        // Copies the current language into the Flowchart's Language string variable.
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

/*
 * Runs the night living-room scene. On Start it reads saved progress from the GameController
 * singleton: the cake flag, the gift-box stage, the dial digits and the item list. It then sets up
 * the hidden close-ups and the small gift-box sprite. After the opening talk, MainHandle
 * subscribes hotspot handlers through MyEventManager. Each handler checks a GameState and the
 * shared IsWaitingTalk flag, starts a Fungus block, and stays locked until the flowchart calls
 * TalkDone. The gift box climbs through the BoxState stages, where each transition coroutine arms
 * the next stage's listeners, and the Lighted stage leads into the End1 and End2 blocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;

/// <summary>
/// Must sit on the same GameObject as the Fungus Flowchart, because DeafualtStartHandle fetches it
/// with GetComponent.
/// </summary>
public class LevelController_3_LivingRoomNight : MonoBehaviour {

    /// <summary>
    /// Set in DeafualtStartHandle. Every block execution and flowchart variable write in this class
    /// goes through it.
    /// </summary>
    private Flowchart mainflow;
    /// <summary>
    /// The first child of the object named OptionUIObj. Only this child is shown and hidden, so the
    /// root stays active and GameObject.Find, which only returns active objects, can still locate
    /// it.
    /// </summary>
    private GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;
    private GameObject menudialog;
    private GameObject saydialog;
    /// <summary>
    /// Records whether the menu dialog was visible at pause time, so OnGameStart restores exactly
    /// that visibility instead of always showing it.
    /// </summary>
    private bool m_MenuDialogState;

    // Use this for initialization
    private void DeafualtStartHandle()
    {
        // The GameObject.Find lookups by name need those objects active at Start. A null result
        // here makes the later pause and resume calls throw.
        mainflow = GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    /// <summary>
    /// OnGamePause and OnGameStart both return early while this is false. SetOptionUICanControl
    /// sets it back to true.
    /// </summary>
    private bool IsOptionUICanControl = true;
    // ---------------------------------------- //
    // ---------------- Public ---------------- //
    // ---------------------------------------- //
    //  Option UI
    public void OnGamePause()
    {
        if (!IsOptionUICanControl) return;
        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }
        // The visibility must be read before the SetActive(false) below; read after it, the saved
        // state would always be false.
        m_MenuDialogState = menudialog.activeSelf;
        menudialog.SetActive(false);
    }
    /// <summary>
    /// Hides the options panel only, without touching the pause flag or the dialogs.
    /// </summary>
    void SetOptionUINotActive()
    {
        OptionUI.SetActive(false);
    }
    void SetOptionUICanControl()
    {
        IsOptionUICanControl = true;
    }
    /// <summary>
    /// Undoes OnGamePause step by step. It also re-enables the flowchart component. A menu dialog
    /// that was hidden at pause time stays hidden.
    /// </summary>
    public void OnGameStart()
    {
        if (!IsOptionUICanControl) return;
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
    /// <summary>
    /// The pause flag is held by GameController._instance rather than by this scene, so it is
    /// cleared before the Title scene loads.
    /// </summary>
    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Title");
    }

    /// <summary>
    /// The order of steps matters. The scene references are found first. The close-ups and BlackBg
    /// are made transparent while still active and are only then hidden, so each later
    /// MyColorFadeIn starts from alpha 0.
    /// </summary>
    void Start ()
    {
        DeafualtStartHandle();
        // SetNoColor snaps the color instantly through a zero-time iTween.ColorUpdate.
        SetNoColor(Refrige_CloseUp);
        SetNoColor(GiftBox_CloseUp);
        SetNoColor(BlackBg);
        SetUpItemState();
        Refrige_CloseUp.SetActive(false);
        GiftBox_CloseUp.SetActive(false);
        BlackBg.SetActive(false);
        InitThePassWord();
        // Inactive objects are included: the close-up holding both picture containers is already
        // hidden here, and InitGiftBoxState hides the containers later.
        PictureGroupAnime_1 = PictureContainer1.GetComponentsInChildren<Animator>(true);
        PictureGroupAnime_2 = PictureContainer2.GetComponentsInChildren<Animator>(true);
        // The stage is stored as an int and cast back through the declaration order of BoxState. A
        // saved 2, for example, becomes Open_2. OnToBedRoomClicked writes the value back.
        boxstate = (BoxState)(GameController._instance.GiftBoxStateNight);
        // Only the small in-room sprite is synced here. The close-up layers are rebuilt from
        // boxstate each time GiftBoxOpenHandle runs.
        UpdateSmallGiftBoxState();

        // The item bar starts visible only when the inventory already has entries. Otherwise
        // GetItem shows it when the first item arrives.
        if (GameController._instance.Itemlist.Count != 0)
        {
            ItemUI.SetActive(true);
            ItemUIController._instance.UpdateUIContent();
        }
        // Level Clear Setting
        GameController._instance.SetChapter3MaxLevel(3);
        GameController._instance.UnLockAlbum(3, 1);
    }

    /// <summary>
    /// The dials are placed at the digits saved in GameController.PassWordNow, not at a fixed
    /// start. The combination they must match is the PassWord constant checked in BoxNotOpenHandle.
    /// </summary>
    private void InitThePassWord()
    {
        dialcontrol.InitAllDials(GameController._instance.PassWordNow);
    }

    /// <summary>
    /// If the cake is already eaten, both cake sprites are hidden. Otherwise Cake_Idle keeps its
    /// scene state and only Cake_Eaten is hidden, until CakeHandle swaps them.
    /// </summary>
    private void SetUpItemState()
    {
        if (GameController._instance.IsCakeEaten)
        {
            Cake_Eaten.SetActive(false);
            Cake_Idle.SetActive(false);
        }
        else
        {
            Cake_Eaten.SetActive(false);
        }
    }
    void Update () {
    }

    //  Data Save and Load
    public void LoadDataFromGameControl()
    {
        mainflow.SetBooleanVariable("IsDoubtBefore", GameController._instance.IsDoubtBefore);
        mainflow.SetBooleanVariable("IsFristTime", GameController._instance.IsLivingRoomFirstTime_Night);
        GameController._instance.IsLivingRoomFirstTime_Night = false;
    }
    public void SaveDataFromGameControl()
    {

    }
    //  Level Loading
    public void NextLevel()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("level3-Dinner");
    }


    //  Start The Level
    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }
    /// <summary>
    /// Fades AllBlack out over one second while it subscribes the handlers. The ItemTextDone event
    /// is routed to TalkDone, so item text also releases the IsWaitingTalk lock.
    /// </summary>
    IEnumerator MainHandle()
    {
        MyColorFadeOut(AllBlack, 1.0f);
        MyEventManager.StartListening("blackbg", OnBlackBg);
        MyEventManager.StartListening("SelectedItemClicked", OnSelectedItemClicked);
        MyEventManager.StartListening("ItemTextDone", TalkDone);

        MyEventManager.StartListening("Sofa", OnSofaEvent);
        MyEventManager.StartListening("TravelPicture", OnTravelPictureEvent);

        MyEventManager.StartListening("Refrige", OnRefrigeEvent );
        MyEventManager.StartListening("GiftBox", OnGiftBoxEvent);
        MyEventManager.StartListening("Kitchen", OnKitchenEvent);
        MyEventManager.StartListening("Cat_toilet", OnCattoiletEvent);
        MyEventManager.StartListening("Cake", OnCakeClicked);
        MyEventManager.StartListening("Note", OnNoteClicked);
        MyEventManager.StartListening("ToBedRoom", OnToBedRoomClicked);
        yield return null;
    }

    /// <summary>
    /// Item close-ups open only from Explore and only when no talk is running.
    /// </summary>
    void OnSelectedItemClicked()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        StartCoroutine(ItemCloseUpHandle());
    }
    /// <summary>
    /// IsWaitingTalk is set before the state changes, so every other hotspot handler is locked for
    /// the whole close-up. The 0.3 s wait covers the 0.2 s backdrop fade. The loop below then waits
    /// for TalkDone before the close-up is torn down.
    /// </summary>
    IEnumerator ItemCloseUpHandle()
    {
        // Wait Talk
        IsWaitingTalk = true;
        // Change State
        state = GameState.SelectItemCloseUp;
        ItemUI.GetComponent<ItemUIController>().OnItemCloseUpStart();

        BlackBg.SetActive(true);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // BlackBg is snapped to transparent white with a zero-time tween, and two frames pass so
        // iTween applies it before the object is hidden; the next close-up fades it in.
        MyColorTo(BlackBg, new Color(1, 1, 1, 0), 0f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        BlackBg.SetActive(false);
        state = GameState.Explore;
    }

    /// <summary>
    /// The gift-box stage is saved as an int before the ToBedRoom block runs. The scene change
    /// happens later, in ToBedRoom. IsWaitingTalk is left true, so no other click is taken
    /// meanwhile.
    /// </summary>
    void OnToBedRoomClicked()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor);
        GameController._instance.GiftBoxStateNight = (int)boxstate;
        mainflow.ExecuteBlock("ToBedRoom");
    }
    /// <summary>
    /// Public so the flowchart can trigger the scene change from inside the ToBedRoom block.
    /// </summary>
    public void ToBedRoom()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("level3-Night-BedRoom");
    }

    /// <summary>
    /// The usual hotspot pattern: act only in Explore with no talk running, lock IsWaitingTalk, and
    /// run the block of the same name. That block must end in TalkDone, or every hotspot stays
    /// locked.
    /// </summary>
    void OnCattoiletEvent()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Cat_toilet");
    }

    void OnKitchenEvent()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Kitchen");
    }


    /// <summary>
    /// Follows the same guard-and-lock pattern for the Console block.
    /// </summary>
    void OnConsoleEvent()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Console");
    }
    // Item Get
    public void GetPen()
    {
        GetItem(MyItem.ItemIdType.ElectricPen);
    }
    public void GetKey()
    {
        GetItem(MyItem.ItemIdType.Key);
    }

    /// <summary>
    /// The state changes synchronously, before the coroutine starts, so a second click in the same
    /// frame already fails the Explore check.
    /// </summary>
    void OnRefrigeEvent()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        state = GameState.ReFrige;
        StartCoroutine(ReFrigeOpenHandle());
    }
    
    /// <summary>
    /// Shows the refrigerator close-up and fades it and the backdrop in over 0.2 s, waiting 0.3 s.
    /// The Refrige talk plays only on the first visit ever, because the flag is cleared in
    /// GameController. On later visits the wait loop exits at once.
    /// </summary>
    IEnumerator ReFrigeOpenHandle()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_RefrigeOpen);
        Refrige_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        MyColorFadeIn(Refrige_CloseUp, 0.2f);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);

        if (GameController._instance.IsRefrigeFirstTime)
        {
            mainflow.ExecuteBlock("Refrige");
            GameController._instance.IsRefrigeFirstTime = false;
            IsWaitingTalk = true;
        }
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // State set //
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
    }

    /// <summary>
    /// Closes the current close-up. It does nothing in Explore, while a talk runs, or while
    /// DontQuitCloseUp guards a cover animation. SelectItemCloseUp has no case here, because
    /// ItemCloseUpHandle ends that close-up itself.
    /// </summary>
    void OnBlackBg()
    {
        if (state == GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        if (DontQuitCloseUp == true) return;
        // The collider is disabled first, so more clicks during the 0.3 s fade cannot start a
        // second close.
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
        switch (state)
        {
            case GameState.ReFrige:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_RefrigeClose);
                StartCoroutine(EndCloseUpHandle(Refrige_CloseUp));
                break;
            case GameState.GiftBox:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenGiftBox);
                StartCoroutine(EndCloseUpHandle(GiftBox_CloseUp));
                // Locking the dials ends input right away. BoxNotOpenHandle's loop exits once
                // EndCloseUpHandle sets the state back to Explore.
                dialcontrol.SetDialsCanMove(false);
                break;
        }
    }
    /// <summary>
    /// Fades the given close-up and the backdrop out over 0.2 s and hides both after 0.3 s. Explore
    /// is restored last, so the room's hotspots stay locked until the fade is done.
    /// </summary>
    IEnumerator EndCloseUpHandle(GameObject obj)
    {
        MyColorFadeOut(obj, 0.2f);
        MyColorFadeOut(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        obj.SetActive(false);
        BlackBg.SetActive(false);
        state = GameState.Explore;
    }

    /// <summary>
    /// Like OnRefrigeEvent, the state is set before the coroutine starts, which blocks repeat
    /// clicks in the same frame.
    /// </summary>
    void OnGiftBoxEvent()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        state = GameState.GiftBox;
        StartCoroutine(GiftBoxOpenHandle());
    }

    /// <summary>
    /// Rebuilds the close-up layers for the current stage. Exactly one top layer is active and
    /// fading in: Cover1, Cover2, Cover3 or Content. The picture groups already revealed are jumped
    /// to their Idle2 animator state instead of replaying the Open animation used during
    /// transitions.
    /// </summary>
    void InitGiftBoxState()
    {
        switch(boxstate)
        {
            case BoxState.NotOpen:
                GiftBox_Cover1.SetActive(true);
                GiftBox_Cover2.SetActive(false);
                GiftBox_Cover3.SetActive(false);
                GiftBox_Content.SetActive(false);
                GiftBox_Necklace.SetActive(false);
                GiftBox_CloseUpLight.SetActive(false);
                PictureContainer1.SetActive(false);
                PictureContainer2.SetActive(false);
                GiftBox_Under.SetActive(false);
                MyColorFadeIn(GiftBox_Cover1, 0.2f);
                break;
            case BoxState.Open_1:
                GiftBox_Cover1.SetActive(false);
                GiftBox_Cover2.SetActive(true);
                GiftBox_Cover3.SetActive(false);
                GiftBox_Content.SetActive(false);
                GiftBox_Necklace.SetActive(false);
                GiftBox_CloseUpLight.SetActive(false);
                PictureContainer1.SetActive(true);
                PictureContainer2.SetActive(false);
                GiftBox_Under.SetActive(true);
                MyColorFadeIn(GiftBox_Cover2, 0.2f);
                MyColorFadeIn(PictureContainer1, 0.2f);
                MyColorFadeIn(GiftBox_Under, 0.2f);
                foreach (Animator anime in PictureGroupAnime_1)
                {
                    anime.Play("Idle2");
                }
                break;
            case BoxState.Open_2:
                GiftBox_Cover1.SetActive(false);
                GiftBox_Cover2.SetActive(false);
                GiftBox_Cover3.SetActive(true);
                GiftBox_Content.SetActive(false);
                GiftBox_Necklace.SetActive(false);
                GiftBox_CloseUpLight.SetActive(false);
                PictureContainer1.SetActive(true);
                PictureContainer2.SetActive(true);
                GiftBox_Under.SetActive(true);
                MyColorFadeIn(GiftBox_Cover3, 0.2f);
                MyColorFadeIn(PictureContainer1, 0.2f);
                MyColorFadeIn(PictureContainer2, 0.2f);
                MyColorFadeIn(GiftBox_Under, 0.2f);
                foreach (Animator anime in PictureGroupAnime_1)
                {
                    anime.Play("Idle2");
                }
                foreach (Animator anime in PictureGroupAnime_2)
                {
                    anime.Play("Idle2");
                }
                break;
            case BoxState.Open_3:
                GiftBox_Cover1.SetActive(false);
                GiftBox_Cover2.SetActive(false);
                GiftBox_Cover3.SetActive(false);
                GiftBox_Content.SetActive(true);
                GiftBox_Necklace.SetActive(false);
                GiftBox_CloseUpLight.SetActive(false);
                PictureContainer1.SetActive(true);
                PictureContainer2.SetActive(true);
                GiftBox_Under.SetActive(true);
                MyColorFadeIn(GiftBox_Content, 0.2f);
                MyColorFadeIn(PictureContainer1, 0.2f);
                MyColorFadeIn(PictureContainer2, 0.2f);
                MyColorFadeIn(GiftBox_Under, 0.2f);
                foreach (Animator anime in PictureGroupAnime_1)
                {
                    anime.Play("Idle2");
                }
                foreach (Animator anime in PictureGroupAnime_2)
                {
                    anime.Play("Idle2");
                }
                break;
            case BoxState.Lighted:
                GiftBox_Cover1.SetActive(false);
                GiftBox_Cover2.SetActive(false);
                GiftBox_Cover3.SetActive(false);
                GiftBox_Content.SetActive(true);
                GiftBox_Necklace.SetActive(true);
                GiftBox_CloseUpLight.SetActive(true);
                PictureContainer1.SetActive(true);
                PictureContainer2.SetActive(true);
                GiftBox_Under.SetActive(true);
                MyColorFadeIn(GiftBox_Content, 0.2f);
                MyColorFadeIn(GiftBox_Necklace, 0.2f);
                MyColorFadeIn(GiftBox_CloseUpLight, 0.2f);
                MyColorFadeIn(PictureContainer1, 0.2f);
                MyColorFadeIn(PictureContainer2, 0.2f);
                MyColorFadeIn(GiftBox_Under, 0.2f);
                foreach (Animator anime in PictureGroupAnime_1)
                {
                    anime.Play("Idle2");
                }
                foreach (Animator anime in PictureGroupAnime_2)
                {
                    anime.Play("Idle2");
                }
                break;
        }
    }

    /// <summary>
    /// Opens the box close-up. Unlike the refrigerator, the backdrop collider is enabled at once,
    /// though OnBlackBg still refuses while a talk runs. After the 0.5 s wait and an optional
    /// first-time talk, the code branches on the stage to the handler that arms that stage's
    /// interactions. Lighted arms nothing.
    /// </summary>
    IEnumerator GiftBoxOpenHandle()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenGiftBox);
        GiftBox_CloseUp.SetActive(true);
        InitGiftBoxState();
        BlackBg.SetActive(true);
        // iTween tweens children by default, so the Content fade in InitGiftBoxState would also
        // push the message text toward white. The text's tween is stopped and replaced by a tween
        // to black.
        if (boxstate == BoxState.Open_3)
        {
            iTween.Stop(GiftBox_MessageText.gameObject);
            iTween.ColorTo(GiftBox_MessageText.gameObject, Color.black, 0.2f);
        }
        MyColorFadeIn(BlackBg, 0.2f);
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
        yield return new WaitForSeconds(0.5f);
        // give the flowchart a control //
        if (GameController._instance.IsGiftBoxFirstTimeNight)
        {
            mainflow.ExecuteBlock("GiftBox");
            GameController._instance.IsGiftBoxFirstTimeNight = false;
            IsWaitingTalk = true;
        }
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }

        // after the conversation
        switch (boxstate)
        {
            case BoxState.NotOpen:
                // Each stage handler subscribes its listeners again whenever the close-up is
                // reopened at that stage.
                yield return StartCoroutine(BoxNotOpenHandle());
                break;
            case BoxState.Open_1:
                yield return StartCoroutine(BoxOpen1Handle());
                break;
            case BoxState.Open_2:
                yield return StartCoroutine(BoxOpen2Handle());
                break;
            case BoxState.Open_3:
                yield return StartCoroutine(BoxOpen3Handle());
                break;
            case BoxState.Lighted:
                break;
        }
    }

    /// <summary>
    /// Polls the dials every frame while the gift-box close-up stays open, and leaves the loop when
    /// the player closes it. On a match, DontQuitCloseUp blocks closing during the animation, the
    /// dials lock, and the Open_1 transition starts.
    /// </summary>
    IEnumerator BoxNotOpenHandle()
    {
        dialcontrol.SetDialsCanMove(true);
        while (true)
        {
            if (state != GameState.GiftBox) break;
            // The comparison itself happens inside dialcontrol.IsMatchNum, against the PassWord
            // constant.
            if (dialcontrol.IsMatchNum(PassWord))
            {
                DontQuitCloseUp = true;
                dialcontrol.SetDialsCanMove(false);
                boxstate = BoxState.Open_1;
                StartCoroutine(GiftBoxNotOpento1());
                break;
            }
            // Application.isEditor is false in player builds, so this Space-key shortcut to the
            // same transition works only in the editor.
            if (UnityEngine.Application.isEditor && Input.GetKey(KeyCode.Space))
            {
                DontQuitCloseUp = true;
                dialcontrol.SetDialsCanMove(false);
                boxstate = BoxState.Open_1;
                StartCoroutine(GiftBoxNotOpento1());
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Cover2, picture group 1 and the underside are revealed at full opacity beneath Cover1 before
    /// Cover1 animates away. Cover1 grows 10% over 3 s. It starts sliding 30 units right after 2.2
    /// s and is hidden 2 s later, partway through that slide. Group 1 then plays Open, and after
    /// one more second the stage is committed and armed.
    /// </summary>
    IEnumerator GiftBoxNotOpento1()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Click);
        GiftBox_Cover2.SetActive(true);
        PictureContainer1.SetActive(true);
        GiftBox_Under.SetActive(true);
        iTween.Stop(GiftBox_Cover2, true);
        iTween.Stop(PictureContainer1, true);
        iTween.Stop(GiftBox_Under, true);
        // The color is set one frame after the stops, so no stopped tween can overwrite the snap
        // to opaque white.
        yield return new WaitForEndOfFrame();
        iTween.ColorUpdate(GiftBox_Cover2, Color.white, 0);
        iTween.ColorUpdate(PictureContainer1, Color.white, 0);
        iTween.ColorUpdate(GiftBox_Under, Color.white, 0);
        yield return new WaitForSeconds(1.0f);
        // Scales x and y by 1.1 while forcing z to 1. A cover at (2, 2, z), for example, tweens
        // linearly to (2.2, 2.2, 1).
        iTween.ScaleTo(GiftBox_Cover1, iTween.Hash("scale", new Vector3(GiftBox_Cover1.transform.localScale.x * 1.1f, GiftBox_Cover1.transform.localScale.y * 1.1f, 1), "time", 3f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2.2f);
        iTween.MoveBy(GiftBox_Cover1, iTween.Hash("x", 30f, "time", 3f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2f);
        GiftBox_Cover1.SetActive(false);
        foreach (Animator anime in PictureGroupAnime_1)
        {
            anime.Play("Open");
        }
        yield return new WaitForSeconds(1.0f);
        DontQuitCloseUp = false;
        boxstate = BoxState.Open_1;
        UpdateSmallGiftBoxState();
        StartCoroutine(BoxOpen1Handle());
    }
    /// <summary>
    /// Arms stage Open_1. It subscribes the six group-1 picture hotspots and Cover2Open, which
    /// OnCover2Open turns into the Open_1 to Open_2 transition, and then starts dragging on
    /// CoverStickControl.
    /// </summary>
    IEnumerator BoxOpen1Handle()
    {
        MyEventManager.StartListening("Cover2Open", OnCover2Open);
        MyEventManager.StartListening("Picture11", OnPicture11);
        MyEventManager.StartListening("Picture12", OnPicture12);
        MyEventManager.StartListening("Picture13", OnPicture13);
        MyEventManager.StartListening("Picture14", OnPicture14);
        MyEventManager.StartListening("Picture15", OnPicture15);
        MyEventManager.StartListening("Picture16", OnPicture16);
        CoverStickControl.StartDrag();
        yield return null;
    }

    /// <summary>
    /// Follows the same timeline as GiftBoxNotOpento1, but reveals Cover3 and picture group 2 under
    /// Cover2. DontQuitCloseUp is raised here rather than by the caller.
    /// </summary>
    IEnumerator GiftBoxOpen1to2()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Click);
        DontQuitCloseUp = true;
        GiftBox_Cover3.SetActive(true);
        PictureContainer2.SetActive(true);
        iTween.Stop(GiftBox_Cover3, true);
        iTween.Stop(PictureContainer2, true);
        yield return new WaitForEndOfFrame();
        iTween.ColorUpdate(GiftBox_Cover3, Color.white, 0);
        iTween.ColorUpdate(PictureContainer2, Color.white, 0);
        yield return new WaitForSeconds(1.0f);
        iTween.ScaleTo(GiftBox_Cover2, iTween.Hash("scale", new Vector3(GiftBox_Cover2.transform.localScale.x * 1.1f , GiftBox_Cover2.transform.localScale.y * 1.1f, 1), "time", 3f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2.2f);
        iTween.MoveBy(GiftBox_Cover2, iTween.Hash("x", 30f, "time", 3f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2f);
        GiftBox_Cover2.SetActive(false);
        foreach (Animator anime in PictureGroupAnime_2)
        {
            anime.Play("Open");
        }
        yield return new WaitForSeconds(1.0f);
        DontQuitCloseUp = false;
        boxstate = BoxState.Open_2;
        UpdateSmallGiftBoxState();
        StartCoroutine(BoxOpen2Handle());
    }
    /// <summary>
    /// Arms stage Open_2 with the group-2 picture hotspots and the Cover3 event. The group-1
    /// subscriptions from BoxOpen1Handle are not removed, so both groups respond at this stage.
    /// </summary>
    IEnumerator BoxOpen2Handle()
    {
        MyEventManager.StartListening("Picture21", OnPicture21);
        MyEventManager.StartListening("Picture22", OnPicture22);
        MyEventManager.StartListening("Picture23", OnPicture23);
        MyEventManager.StartListening("Picture24", OnPicture24);
        MyEventManager.StartListening("Picture25", OnPicture25);
        MyEventManager.StartListening("Picture26", OnPicture26);
        MyEventManager.StartListening("Cover3", OnCover3Open);
        yield return null;
    }

    void OnCover2Open()
    {
        StartCoroutine(GiftBoxOpen1to2());
    }
    void OnCover3Open()
    {
        StartCoroutine(GiftBoxOpen2to3());
    }

    /// <summary>
    /// With the necklace currently selected in the item bar, the final lighting sequence runs.
    /// Otherwise a failure talk plays.
    /// </summary>
    void OnShelf()
    {
        if (GameController._instance.Itemlist_IsSelecting(MyItem.ItemIdType.Necklace))
        {
            StartCoroutine(GiftBoxOpen3toLight());
        }
        else
        {
            StartCoroutine(ShelfFailHandle());
        }
    }
    /// <summary>
    /// Runs Shelf_false and holds IsWaitingTalk until TalkDone, which keeps the other hotspots and
    /// backdrop closing locked during the line.
    /// </summary>
    IEnumerator ShelfFailHandle()
    {
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Shelf_false");
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Reveals Content at full white under Cover3, then sets the message text straight to black
    /// after stopping its tweens, because the white snap can reach children. Cover3 scales and
    /// slides like the earlier covers. No picture group opens at this stage.
    /// </summary>
    IEnumerator GiftBoxOpen2to3()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenGiftBox);
        DontQuitCloseUp = true;
        GiftBox_Content.SetActive(true);
        iTween.Stop(GiftBox_Content, true);
        yield return new WaitForEndOfFrame();
        iTween.ColorUpdate(GiftBox_Content, Color.white, 0);
        iTween.Stop(GiftBox_MessageText.gameObject);
        GiftBox_MessageText.color = Color.black;
        yield return new WaitForEndOfFrame();
        iTween.ScaleTo(GiftBox_Cover3, iTween.Hash("scale", new Vector3(GiftBox_Cover3.transform.localScale.x * 1.1f, GiftBox_Cover3.transform.localScale.y * 1.1f, 1), "time", 3f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2.2f);
        iTween.MoveBy(GiftBox_Cover3, iTween.Hash("x", 30f, "time", 3f, "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2f);
        GiftBox_Cover3.SetActive(false);
        DontQuitCloseUp = false;
        boxstate = BoxState.Open_3;
        UpdateSmallGiftBoxState();
        StartCoroutine(BoxOpen3Handle());
    }
    /// <summary>
    /// Arms stage Open_3. The message text is forced black again because this handler is also
    /// entered straight from GiftBoxOpenHandle. It then subscribes the Shelf hotspot.
    /// </summary>
    IEnumerator BoxOpen3Handle()
    {
        iTween.Stop(GiftBox_MessageText.gameObject);
        GiftBox_MessageText.color = Color.black;
        MyEventManager.StartListening("Shelf", OnShelf);
        yield return null;
    }
    /// <summary>
    /// The ending sequence. The backdrop collider is turned off so the close-up cannot be closed,
    /// and all twelve picture listeners are removed. After the Shelf_true talk, the necklace is
    /// consumed and faded in, the light snaps on and the stage becomes Lighted. The close-up closes
    /// about 4.3 s later, and End1 plays 2 s after that. The state stays GiftBox throughout, so
    /// Explore-only hotspots stay locked.
    /// </summary>
    IEnumerator GiftBoxOpen3toLight()
    {
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
        MyEventManager.StopListening("Picture11", OnPicture11);
        MyEventManager.StopListening("Picture12", OnPicture12);
        MyEventManager.StopListening("Picture13", OnPicture13);
        MyEventManager.StopListening("Picture14", OnPicture14);
        MyEventManager.StopListening("Picture15", OnPicture15);
        MyEventManager.StopListening("Picture16", OnPicture16);
        MyEventManager.StopListening("Picture21", OnPicture21);
        MyEventManager.StopListening("Picture22", OnPicture22);
        MyEventManager.StopListening("Picture23", OnPicture23);
        MyEventManager.StopListening("Picture24", OnPicture24);
        MyEventManager.StopListening("Picture25", OnPicture25);
        MyEventManager.StopListening("Picture26", OnPicture26);
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Shelf_true");
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // Play Anime
        UseItem(MyItem.ItemIdType.Necklace);
        GiftBox_Necklace.SetActive(true);
        iTween.Stop(GiftBox_Necklace);
        MyColorFadeIn(GiftBox_Necklace, 1.0f);
        yield return new WaitForSeconds(2.0f);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_LightOn);
        GiftBox_CloseUpLight.SetActive(true);
        iTween.Stop(GiftBox_CloseUpLight);
        iTween.ColorUpdate(GiftBox_CloseUpLight, new Color(1, 1, 1, 1), 0);
        boxstate = BoxState.Lighted;
        UpdateSmallGiftBoxState();
        yield return new WaitForSeconds(2.0f);
        MyColorFadeOut(GiftBox_CloseUp, 0.2f);
        MyColorFadeOut(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        GiftBox_CloseUp.SetActive(false);
        BlackBg.SetActive(false);
        yield return new WaitForSeconds(2.0f);
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("End1");
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // AllBlack fades in over 1.5 s and the code waits 2 s, so the screen is fully black before
        // End2 starts.
        MyColorFadeIn(AllBlack, 1.5f);
        yield return new WaitForSeconds(2f);
        mainflow.ExecuteBlock("End2");
    }

    /// <summary>
    /// Mirrors the stage on the small in-room sprite. Exactly one of Closed and Opened1 to Opened3
    /// is active. Lighted reuses Opened3 and adds the Light overlay.
    /// </summary>
    void UpdateSmallGiftBoxState()
    {
        switch(boxstate)
        {
            case BoxState.NotOpen:
                GiftBox_Closed.SetActive(true);
                GiftBox_Opened1.SetActive(false);
                GiftBox_Opened2.SetActive(false);
                GiftBox_Opened3.SetActive(false);
                GiftBox_Light.SetActive(false);
                break;
            case BoxState.Open_1:
                GiftBox_Closed.SetActive(false);
                GiftBox_Opened1.SetActive(true);
                GiftBox_Opened2.SetActive(false);
                GiftBox_Opened3.SetActive(false);
                GiftBox_Light.SetActive(false);
                break;
            case BoxState.Open_2:
                GiftBox_Closed.SetActive(false);
                GiftBox_Opened1.SetActive(false);
                GiftBox_Opened2.SetActive(true);
                GiftBox_Opened3.SetActive(false);
                GiftBox_Light.SetActive(false);
                break;
            case BoxState.Open_3:
                GiftBox_Closed.SetActive(false);
                GiftBox_Opened1.SetActive(false);
                GiftBox_Opened2.SetActive(false);
                GiftBox_Opened3.SetActive(true);
                GiftBox_Light.SetActive(false);
                break;
            case BoxState.Lighted:
                GiftBox_Closed.SetActive(false);
                GiftBox_Opened1.SetActive(false);
                GiftBox_Opened2.SetActive(false);
                GiftBox_Opened3.SetActive(true);
                GiftBox_Light.SetActive(true);
                break;
        }
    }
    /// <summary>
    /// Works only inside the refrigerator close-up. IsWaitingCake covers the animation gaps between
    /// the two talks, when IsWaitingTalk is false but the sequence is not finished.
    /// </summary>
    void OnCakeClicked()
    {
        if (state != GameState.ReFrige) return;
        if (IsWaitingTalk == true) return;
        if (IsWaitingCake == true) return;
        StartCoroutine(CakeHandle());
    }
    /// <summary>
    /// Turns off the backdrop collider so the close-up cannot be left. Cake1 plays, then Cake_Idle
    /// crossfades to Cake_Eaten over 1 s. Cake2 plays, and Cake_Eaten fades out over 1 s. Both
    /// sprites end up hidden, the eaten flag is saved, and Plate and Key are granted before the
    /// cake lock is released.
    /// </summary>
    IEnumerator CakeHandle()
    {
        IsWaitingCake = true;
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Cake1");
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // Animation
        MyColorFadeOut(Cake_Idle, 1.0f);
        Cake_Eaten.SetActive(true);
        MyColorFadeIn(Cake_Eaten, 1.0f);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_CakeEaten);
        yield return new WaitForSeconds(1.5f);
        Cake_Idle.SetActive(false);
        // Show Talk
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Cake2");
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // Animation
        MyColorFadeOut(Cake_Eaten, 1.0f);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_CakeEaten);
        yield return new WaitForSeconds(1.5f);
        Cake_Eaten.SetActive(false);
        Cake_Idle.SetActive(false);

        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
        GameController._instance.IsCakeEaten = true;
        GetItem(MyItem.ItemIdType.Plate);
        GetItem(MyItem.ItemIdType.Key);
        IsWaitingCake = false;
    }

    /// <summary>
    /// The note hotspot belongs to the refrigerator close-up, so it checks ReFrige rather than
    /// Explore.
    /// </summary>
    void OnNoteClicked()
    {
        if (state != GameState.ReFrige) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Note");
    }
    /// <summary>
    /// The item bar is shown when the GameController reports a first item. The new item is then
    /// added to the shared list, and the UI controller is told to show it.
    /// </summary>
    void GetItem(MyItem.ItemIdType id)
    {
        if (GameController._instance.IsFirstItem)
        {
            ItemUI.SetActive(true);
        }
        GameController._instance.Itemlist_Add(new MyItem(id, true, false));
        ItemUIController._instance.OnAddNewItem();
    }
    /// <summary>
    /// Same guard-and-lock pattern as the other room hotspots.
    /// </summary>
    void OnSofaEvent()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Sofa");
    }

    void OnTravelPictureEvent()
    {
        if (state != GameState.Explore) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("TravelPicture");
    }


    /// <summary>
    /// Group-1 picture hotspot. It answers only inside the gift-box close-up at stages Open_1 to
    /// Open_3, with no talk running, and runs the block named after the event. The other eleven
    /// handlers follow the same pattern.
    /// </summary>
    void OnPicture11()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture11");
    }
    void OnPicture12()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture12");
    }
    void OnPicture13()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture13");
    }
    void OnPicture14()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture14");
    }
    void OnPicture15()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture15");
    }
    void OnPicture16()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture16");
    }
    /// <summary>
    /// Group-2 handlers share the same checks, but are subscribed only from BoxOpen2Handle, so they
    /// never fire before stage Open_2.
    /// </summary>
    void OnPicture21()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture21");
    }
    void OnPicture22()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture22");
    }
    void OnPicture23()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture23");
    }
    void OnPicture24()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture24");
    }
    void OnPicture25()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture25");
    }
    void OnPicture26()
    {
        if (state != GameState.GiftBox) return;
        if (boxstate == BoxState.NotOpen || boxstate == BoxState.Lighted) return;
        if (IsWaitingTalk == true) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Picture26");
    }

    //  For Fungus
    public void TalkDone()
    {
        IsWaitingTalk = false;
    }

    //  Gadget
    void MyColorFadeIn(GameObject obj, float t = 1.0f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }
    /// <summary>
    /// The mirror of MyColorFadeIn, tweening alpha to 0 while the tint stays white.
    /// </summary>
    void MyColorFadeOut(GameObject obj, float t = 1.0f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }
    /// <summary>
    /// A zero-time ColorUpdate that makes the object transparent at once, without an animated
    /// tween.
    /// </summary>
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0);
    }
    /// <summary>
    /// Tweens to any color with linear easing. With time 0, as in ItemCloseUpHandle, it acts as an
    /// immediate snap.
    /// </summary>
    void MyColorTo(GameObject obj, Color c, float time = 1.0f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.linear));
    }
    /// <summary>
    /// Removes the item from the shared GameController inventory.
    /// </summary>
    void UseItem(MyItem.ItemIdType id)
    {
        GameController._instance.Itemlist_Lost(id);
    }

    //  Localization
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }


    // ------------------------ //
    // -- Data for The Level -- //
    // ------------------------ //
    public GameObject ItemUI;
    /// <summary>
    /// A full-screen cover. MainHandle fades it out when play begins, and it fades back in before
    /// End2.
    /// </summary>
    public GameObject AllBlack;
    /// <summary>
    /// The shared talk lock. It is set before a block runs and cleared only by TalkDone.
    /// </summary>
    private bool IsWaitingTalk;
    public GameObject Refrige_CloseUp;
    public GameObject GiftBox_CloseUp;
    public GameObject GiftBox_Cover1;
    public GameObject GiftBox_Cover2;
    public GameObject GiftBox_Cover3;
    public GameObject GiftBox_Content;
    public GameObject GiftBox_Necklace;
    public GameObject GiftBox_CloseUpLight;
    public GameObject GiftBox_Under;
    public GameObject GiftBox_Closed;
    public GameObject GiftBox_Opened1;
    public GameObject GiftBox_Opened2;
    public GameObject GiftBox_Opened3;
    public GameObject GiftBox_Light;
    public Text GiftBox_MessageText;
    /// <summary>
    /// The dim backdrop behind every close-up. Its BoxCollider2D is enabled when a close-up may be
    /// closed and disabled during scripted sequences.
    /// </summary>
    public GameObject BlackBg;
    public GameObject PictureContainer1;
    public GameObject PictureContainer2;
    /// <summary>
    /// Filled in Start from the picture containers, inactive children included. Transitions play
    /// Open on them, and InitGiftBoxState plays Idle2.
    /// </summary>
    private Animator[] PictureGroupAnime_1;
    private Animator[] PictureGroupAnime_2;
    public GameObject Cake_Idle;
    public GameObject Cake_Eaten;
    public DialMainController dialcontrol;
    public CoverStickControll CoverStickControl;
    /// <summary>
    /// True while a cover animation runs. OnBlackBg refuses to close the close-up while it is set.
    /// </summary>
    public bool DontQuitCloseUp;
    /// <summary>
    /// Guards CakeHandle from a second start during its animation gaps.
    /// </summary>
    private bool IsWaitingCake;
    /// <summary>
    /// The target string passed to dialcontrol.IsMatchNum.
    /// </summary>
    private const string PassWord = "584201314";
    public GameState state;
    /// <summary>
    /// Its int value is what gets saved to GameController.GiftBoxStateNight.
    /// </summary>
    public BoxState boxstate;

    /// <summary>
    /// Which view has input. Room hotspots need Explore, refrigerator items need ReFrige, and box
    /// pictures need GiftBox.
    /// </summary>
    public enum GameState
    {
        Explore,
        SelectItemCloseUp,
        ReFrige,
        GiftBox
    }
    /// <summary>
    /// The declaration order matters, because stages are saved and loaded as ints. Reordering these
    /// members would change how saved values are read.
    /// </summary>
    public enum BoxState
    {
        NotOpen,
        Open_1,
        Open_2,
        Open_3,
        Lighted
    }
}

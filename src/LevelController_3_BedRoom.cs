/*
 * Runs the bedroom scene: Start hides the close-up panels and dimming backdrop and rebuilds the
 * cloth, box and item-bar visuals from the GameController singleton's saved flags. Once
 * OnForeSayDone is called, named MyEventManager events are routed to handlers. Each handler checks
 * the GameState and the IsWaitingTalk gate, then either runs a Fungus Flowchart block or starts a
 * close-up coroutine. A handler sets IsWaitingTalk before starting a block, and only TalkDone (the
 * "ItemTextDone" event) clears it, so coroutines poll it to learn when dialogue has ended.
 * Clicking BlackBg closes the open close-up, and OnGamePause/OnGameStart freeze and resume
 * dialogue around the option panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using Fungus;

public class LevelController_3_BedRoom : MonoBehaviour
{
    /// <summary>
    /// Flowchart on this same GameObject; it runs the named blocks and holds the "Language"
    /// variable.
    /// </summary>
    private Flowchart mainflow;
    private GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;
    private GameObject menudialog, saydialog;
    /// <summary>
    /// Menu dialog's active flag saved by OnGamePause, so OnGameStart restores it instead of
    /// forcing the menu on.
    /// </summary>
    private bool m_MenuDialogState;
    public GameObject ItemUI;
    public GameObject AllBlack;
    public enum GameState
    {
        Explore,
        SelectItemCloseUp,
        Container,
        Closet,
    }
    [SerializeField]
    bool IsWaitingTalk;
    public GameObject BlackBg;
    public GameObject DirtyCloth;
    public GameObject Box_CloseUp, Closet_CloseUp;
    public GameObject Box_Open, Box_Close, Box_Lock, CleanCloth;
    /// <summary>
    /// Kept only on this instance and not in GameController, so it restarts at zero whenever the
    /// scene is loaded again.
    /// </summary>
    int ClickedTrashCount;
    /// <summary>
    /// Explore allows hotspots; Container and Closet mean that close-up is open; SelectItemCloseUp
    /// covers the item close-up.
    /// </summary>
    public GameState state;
    /// <summary>
    /// Must run before any pause, resume or dialog code; Start calls it first.
    /// </summary>
    private void DeafualtStartHandle()
    {
        mainflow = GetComponent<Flowchart>();
        // The panel that is toggled is the first child of OptionUIObj, not OptionUIObj itself.
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        // GameObject.Find returns only active objects, so this can be null; the pause and resume
        // paths check it.
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }
    bool IsOptionUICanControl = true;     //  預防誤觸
    /// <summary>
    /// Sets the global pause flag, refreshes the sliders before showing the panel, freezes the
    /// typing Writer and disables DialogInput so clicks cannot advance text, then hides the menu.
    /// </summary>
    public void OnGamePause()
    {
        if (IsOptionUICanControl == false)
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
        if (menudialog != null)
        {
            m_MenuDialogState = menudialog.activeSelf;
            menudialog.SetActive(false);
        }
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
    /// Undoes OnGamePause in reverse, restoring the menu to the state saved in m_MenuDialogState.
    /// </summary>
    public void OnGameStart()
    {
        if (IsOptionUICanControl == false)
        {
            return;
        }
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Writer>().Paused = false;
            saydialog.GetComponent<DialogInput>().enabled = true;
        }
        GameController._instance.IsGamePaused = false;
        if (menudialog != null)
        {
            menudialog.SetActive(m_MenuDialogState);
        }
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }
    public void BackToTitle()
    {
        // Cleared before the load so the paused flag on the singleton does not carry into the
        // title scene.
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    void Start()
    {
        DeafualtStartHandle();
        SetNoColor(BlackBg);
        BlackBg.SetActive(false);
        // Runs before the close-up panels are hidden because it may reparent CleanCloth under
        // Closet_CloseUp.
        SetUpItemState();
        // The item bar is shown only when the inventory already holds something.
        if (GameController._instance.Itemlist.Count != 0)
        {
            ItemUI.SetActive(true);
            ItemUIController._instance.UpdateUIContent();
        }
        SetNoColor(Box_CloseUp);
        SetNoColor(Closet_CloseUp);
        SetNoColor(BlackBg);
        Box_CloseUp.SetActive(false);
        Closet_CloseUp.SetActive(false);
        // Runs on every Start, so it repeats each time the scene is entered.
        GameController._instance.UnLockAlbum(3, 2);
    }
    /// <summary>
    /// An opened box shows only Box_Open; otherwise the closed box and its lock are shown.
    /// </summary>
    void SetUpBox()
    {
        if (GameController._instance.IsBoxOpened)
        {
            Box_Open.SetActive(true);
            Box_Close.SetActive(false);
            Box_Lock.SetActive(false);
        }
        else
        {
            Box_Open.SetActive(false);
            Box_Close.SetActive(true);
            Box_Lock.SetActive(true);
        }
    }
    private void SetUpItemState()
    {
        // The floor cloth stays hidden once Itemlist_IsHaveOnce reports the dirty cloth.
        DirtyCloth.SetActive(!GameController._instance.Itemlist_IsHaveOnce(MyItem.ItemIdType.DirtyCloth));
        if (GameController._instance.IsCleanClothInCloset == false)
        {
            SetNoColor(CleanCloth);
        }
        else
        {
            // Parenting it under the closet close-up makes it appear and hide with that panel.
            CleanCloth.transform.SetParent(Closet_CloseUp.transform);
        }
        SetUpBox();
    }
    void Update()
    {
    }
    public void LoadDataFromGameControl()
    {

    }
    public void SaveDataFromGameControl()
    {

    }
    public void NextLevel()
    {

    }
    /// <summary>
    /// Listeners are registered only here, so no hotspot or backdrop click is handled before this
    /// is called.
    /// </summary>
    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }
    IEnumerator MainHandle()
    {
        // Fades the full-screen AllBlack cover to transparent over one second.
        MyColorFadeOut(AllBlack, 1f);

        MyEventManager.StartListening("blackbg", OnBlackBg);
        MyEventManager.StartListening("SelectedItemClicked", OnSelectedItemClicked);
        // This mapping is what clears IsWaitingTalk when a dialogue reports it is done.
        MyEventManager.StartListening("ItemTextDone", TalkDone);
        MyEventManager.StartListening("WeddingPicture", OnWeddingPictureEvent);
        MyEventManager.StartListening("TrashBox", OnTrashBoxEvent);
        MyEventManager.StartListening("DirtyCloth", OnDirtyClothEvent);
        MyEventManager.StartListening("Container", OnContainerEvent);
        MyEventManager.StartListening("Lock", OnLockClicked);
        MyEventManager.StartListening("Closet", OnClosetEvent);
        MyEventManager.StartListening("GiftBag", OnGiftBagEvent);
        MyEventManager.StartListening("Cat", OnCatEvent);
        MyEventManager.StartListening("ToiletDoor", OnToiletDoorEvent);
        MyEventManager.StartListening("ToLivingRoom", OnToLivingRoomEvent);
        MyEventManager.StartListening("ToBalcony", OnToBalconyEvent);
        MyEventManager.StartListening("MakeUp", OnMakeUpEvent);

        yield return null;
    }
    /// <summary>
    /// Backdrop click closes the current close-up; it is ignored in Explore and while dialogue
    /// runs.
    /// </summary>
    void OnBlackBg()
    {
        if (state == GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        // Disabled first so extra clicks during the 0.3 s fade-out cannot start a second close;
        // the Show coroutines turn it back on.
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
        switch (state)
        {
            case GameState.Container:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Drawer);
                StartCoroutine(EndCloseUpHandle(Box_CloseUp));
                break;
            case GameState.Closet:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_ClosetClose);
                StartCoroutine(EndCloseUpHandle(Closet_CloseUp));
                break;
        }
    }
    void OnSelectedItemClicked()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        StartCoroutine(ItemCloseUpHandle());
    }
    /// <summary>
    /// Dims the room, waits 0.3 s for the 0.2 s fade, then polls each frame until TalkDone clears
    /// the gate before returning to Explore.
    /// </summary>
    IEnumerator ItemCloseUpHandle()
    {
        IsWaitingTalk = true;
        state = GameState.SelectItemCloseUp;
        ItemUI.GetComponent<ItemUIController>().OnItemCloseUpStart();

        BlackBg.SetActive(true);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        while (IsWaitingTalk)
        {
            yield return new WaitForEndOfFrame();
        }
        // The two end-of-frame waits give this zero-time tween to transparent a chance to run
        // before the object is deactivated, so the next close-up fades it in.
        MyColorTo(BlackBg, new Color(1, 1, 1, 0), 0f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();


        BlackBg.SetActive(false);
        state = GameState.Explore;
    }

    /// <summary>
    /// Fades the panel and backdrop over 0.2 s and waits 0.3 s so both finish before being
    /// deactivated.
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
    private void GetItem(MyItem.ItemIdType id)
    {
        // Shows the item bar when this is the first item picked up.
        if (GameController._instance.IsFirstItem)
        {
            ItemUI.SetActive(true);
        }
        GameController._instance.Itemlist_Add(new MyItem(id, true, false));
    }
    /// <summary>
    /// Hotspot handlers follow one pattern: only in Explore with no dialogue running, set the gate,
    /// then run the block of that name. The scene change itself happens in ToLivingRoom.
    /// </summary>
    void OnToLivingRoomEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        IsWaitingTalk = true;
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor);
        mainflow.ExecuteBlock("ToLivingRoom");
    }
    void OnToBalconyEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        IsWaitingTalk = true;
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor);
        mainflow.ExecuteBlock("ToBalcony");
    }
    /// <summary>
    /// Public so a Flowchart block can call it after its dialogue.
    /// </summary>
    public void ToLivingRoom()
    {
        SceneManager.LoadScene("level3-Day-LivingRoom");
    }
    public void ToBalcony()
    {
        SceneManager.LoadScene("level3-Day-Balcony");
    }

   
    void OnToiletDoorEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("ToiletDoor");
    }
    void OnCatEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Meow);
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Cat");
    }

    void OnMakeUpEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("MakeUp");
    }
    void OnWeddingPictureEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("WeddingPicture");
    }
    void OnDirtyClothEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        // The flag is set before the block runs, so a second click does nothing even before the
        // dialogue ends; the item itself is added by OnGetDirtyCloth.
        if (GameController._instance.IsGetDirtyCloth)
        {
            return;
        }
        GameController._instance.IsGetDirtyCloth = true;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("DirtyCloth");
    }
    /// <summary>
    /// Click 1 runs TrashBox1, click 2 runs TrashBox2, and click 3 plays the sound, unlocks the
    /// album, sets IsGetPlanPaper and runs TrashBox3. Any later click, or any click after a reload
    /// once the flag is set, runs TrashBox4.
    /// </summary>
    void OnTrashBoxEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        IsWaitingTalk = true;
        if (GameController._instance.IsGetPlanPaper == true)
        {
            mainflow.ExecuteBlock("TrashBox4");
            return;
        }
        ClickedTrashCount++;
        switch (ClickedTrashCount)
        {
            case 1:
                mainflow.ExecuteBlock("TrashBox1");
                break;
            case 2:
                mainflow.ExecuteBlock("TrashBox2");
                break;
            case 3:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_TrashBox);
                GameController._instance.UnLockAlbum(3, 7);
                GameController._instance.IsGetPlanPaper = true;
                mainflow.ExecuteBlock("TrashBox3");
                break;
        }
    }
    void OnClosetEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        // Set before the fade-in so other Explore handlers are already blocked while the panel
        // appears.
        state = GameState.Closet;
        StartCoroutine(ShowClosetHanlde());
    }
    void OnGiftBagEvent()
    {
        // The gift bag sits inside the closet close-up, so it only responds while that close-up is
        // open.
        if (state != GameState.Closet)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("GiftBag");
    }
    /// <summary>
    /// When clean clothes are held but not yet placed, it fades the cloth in over 1 s, removes the
    /// item, runs the Closet block and waits for it. Then it stores the cloth in the closet and
    /// checks the housework.
    /// </summary>
    IEnumerator ShowClosetHanlde()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_ClosetOpen);
        Closet_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        MyColorFadeIn(Closet_CloseUp, 0.2f);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        
        if (GameController._instance.IsCleanClothInCloset == false
            && GameController._instance.Itemlist_IsHave(MyItem.ItemIdType.CleanClothes))
        {
            MyColorFadeIn(CleanCloth, 1f);
            yield return new WaitForSeconds(1f);
            GameController._instance.Itemlist_Lost(MyItem.ItemIdType.CleanClothes);
            IsWaitingTalk = true;
            mainflow.ExecuteBlock("Closet");
            while (IsWaitingTalk == true)
            {
                yield return new WaitForEndOfFrame();
            }
            // Same parenting that SetUpItemState repeats on later loads when IsCleanClothInCloset
            // is true.
            CleanCloth.transform.SetParent(Closet_CloseUp.transform);
            GameController._instance.IsCleanClothInCloset = true;
            GameController._instance.CheckAllHouseWorkDone();
        }
        // Enabled last so the close-up cannot be dismissed during the opening or the cloth
        // sequence.
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
    }
    void OnContainerEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }
        state = GameState.Container;
        StartCoroutine(ShowBoxHandle());
    }
    IEnumerator ShowBoxHandle()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Drawer);
        Box_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        MyColorFadeIn(Box_CloseUp, 0.2f);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);

        if (GameController._instance.IsContainerFirstTime)
        {
            IsWaitingTalk = true;
            mainflow.ExecuteBlock("Container");
            // Cleared right after the block starts, not after it ends, so reopening never replays
            // the introduction.
            GameController._instance.IsContainerFirstTime = false;
        }

        // When no block was started the gate is already false and this loop exits at once.
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }

        BlackBg.GetComponent<BoxCollider2D>().enabled = true;

    }
    void OnLockClicked()
    {
        if (state != GameState.Container)
        {
            return;
        }
        if (IsWaitingTalk == true)
        {
            return;
        }

        // With the key selected the lock opens; otherwise the lock plays its "Move" animation and
        // the Lock block explains.
        if (GameController._instance.Itemlist_IsSelecting(MyItem.ItemIdType.Key))
        {
            StartCoroutine(OpenLockHandle());
            return;
        }
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Lock);
        Box_Lock.GetComponent<Animator>().Play("Move");
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Lock");
    }
    /// <summary>
    /// Timeline: at 0 s the lock fades over 1 s; at 1.5 s the lock is hidden and the open box
    /// crossfades with the closed one; at 3 s the closed box is hidden and Lock_Open runs. The gate
    /// is set at the start, so input stays blocked throughout.
    /// </summary>
    IEnumerator OpenLockHandle()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenLock);
        IsWaitingTalk = true;
        MyColorFadeOut(Box_Lock, 1f);
        yield return new WaitForSeconds(1.5f);
        Box_Lock.SetActive(false);
        Box_Open.SetActive(true);
        MyColorFadeOut(Box_Close, 1f);
        MyColorFadeIn(Box_Open, 1f);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenWoodBox);
        yield return new WaitForSeconds(1.5f);
        Box_Close.SetActive(false);

        mainflow.ExecuteBlock("Lock_Open");

        while (IsWaitingTalk == true)
        { 
            yield return new WaitForEndOfFrame();
        }
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
        // Saved only after the dialogue ends; until then a reload still shows the locked box.
        GameController._instance.IsBoxOpened = true;
    }
    /// <summary>
    /// Public callbacks for Flowchart blocks; OnGetDirtyCloth also fades the floor cloth out over 1
    /// s.
    /// </summary>
    public void OnGetPlanPaper()
    {
        GetItem(MyItem.ItemIdType.PlanPaper);
    }
    public void OnGetDirtyCloth()
    {
        GetItem(MyItem.ItemIdType.DirtyCloth);
        MyColorFadeOut(DirtyCloth, 1f);
    }
    /// <summary>
    /// Sole place that clears IsWaitingTalk, releasing every waiting coroutine and handler.
    /// </summary>
    public void TalkDone()
    {
        IsWaitingTalk = false;
    }
    /// <summary>
    /// Tweens to white at full alpha; white leaves sprite colours untinted, so only transparency
    /// changes.
    /// </summary>
    void MyColorFadeIn(GameObject obj, float t = 1f)
    {
        iTween.ColorTo(obj, new Color(1f, 1f, 1f, 1f), t);
    }
    void MyColorFadeOut(GameObject obj, float t = 1f)
    {
        iTween.ColorTo(obj, new Color(1f, 1f, 1f, 0f), t);
    }

    /// <summary>
    /// ColorUpdate with time 0 sets alpha to zero at once, so objects start invisible before any
    /// fade.
    /// </summary>
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
    }
    /// <summary>
    /// Uses linear easing with an explicit colour, unlike the fade helpers' default easing.
    /// </summary>
    void MyColorTo(GameObject obj, Color c, float time = 1f)
    {
        iTween.ColorTo(obj, iTween.Hash(
            "color", c,
            "time", time,
            "easetype", iTween.EaseType.linear
            ));
    }
    /// <summary>
    /// Copies the LanguageManager language into the Flowchart's "Language" string variable for its
    /// blocks to read.
    /// </summary>
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

/*
 * Runs chapter 3's night bedroom scene: clickable objects raise named events through
 * MyEventManager, and each handler either plays a Fungus flowchart block or opens a close-up of
 * the box or closet over a black backdrop. Two fields gate the scene handlers: state says whether
 * the player is exploring or inside a close-up, and IsWaitingTalk is set before text runs and
 * cleared by TalkDone when the ItemTextDone event arrives, so clicks are ignored until the current
 * text ends. Start hides the overlays and restores the box from GameController's IsBoxOpened,
 * while the listeners are only registered once OnForeSayDone is called.
 */
using System.Collections;
using UnityEngine;
using Fungus;
using UnityEngine.SceneManagement;

public class LevelController_3_BedRoomNight : MonoBehaviour
{
    private Flowchart mainflow;
    private GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;

    private GameObject menudialog;
    private GameObject saydialog;
    /// <summary>
    /// Whether the menu dialog was visible at the moment of pausing, so OnGameStart can restore it;
    /// it stays false until the first pause.
    /// </summary>
    private bool m_MenuDialogState;

    //-----------------
    private bool IsOptionUICanControl = true;
    public GameObject ItemUI;
    public GameObject AllBlack;
    /// <summary>
    /// Raised before a flowchart block or close-up text runs and cleared only by TalkDone; while
    /// true, each scene-click handler returns early.
    /// </summary>
    private bool IsWaitingTalk;
    public GameObject BlackBg;
    public GameObject Box_CloseUp;
    public GameObject Closet_CloseUp;
    public GameObject Box_Open;
    public GameObject Box_Close;
    public GameObject Box_Lock;
    public GameObject EletricPen;
    private int ClickedTrashCount;
    //--------------
    public enum GameState { Explore, SelectItemCloseUp, Container, Closet };
    public GameState state;

    /// <summary>
    /// Finds the flowchart on this object and the option, menu and say dialogs by scene object
    /// name; Start calls it first because the pause handlers and block calls all use these
    /// references.
    /// </summary>
    void DeafualtStartHandle()
    {
        mainflow = GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    /// <summary>
    /// Freezes the say dialog's typewriter and disables its input only when that dialog is showing,
    /// then records and hides the menu dialog; OnGameStart undoes each step.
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

        // Read before hiding, otherwise the resume would always see the menu dialog as inactive.
        m_MenuDialogState = menudialog.activeSelf;
        menudialog.SetActive(false);
    }

    private void SetOptionUINotActive()
    {
        OptionUI.SetActive(false);
    }

    private void SetOptionUICanControl()
    {
        IsOptionUICanControl = true;
    }

    /// <summary>
    /// Reverses OnGamePause; calling it without an earlier pause hides the menu dialog, because
    /// m_MenuDialogState starts false.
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
        menudialog.SetActive(m_MenuDialogState);
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }

    /// <summary>
    /// Clears the shared pause flag before loading the title scene.
    /// </summary>
    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    /// <summary>
    /// The backdrop and both close-ups are made fully transparent and hidden here, so the first
    /// MyColorFadeIn on each starts from alpha 0.
    /// </summary>
    void Start()
    {
        DeafualtStartHandle();
        //--------------
        SetNoColor(BlackBg);
        BlackBg.SetActive(false);

        SetUpItemState();

        // The item bar is shown only when the player already holds items, and UpdateUIContent
        // redraws it from the list.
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
        //------------------
        GameController._instance.UnLockAlbum(3, 3);
    }

    /// <summary>
    /// The open box and the closed box with its lock are shown exclusively; once IsBoxOpened is set
    /// at the end of OpenLockHandle, the pen is hidden as well because it has already been taken.
    /// </summary>
    private void SetUpBox()
    {
        if (GameController._instance.IsBoxOpened == true)
        {
            Box_Open.SetActive(true);
            Box_Close.SetActive(false);
            Box_Lock.SetActive(false);
            EletricPen.SetActive(false);
        }
        else
        {
            Box_Open.SetActive(false);
            Box_Close.SetActive(true);
            Box_Lock.SetActive(true);
            EletricPen.SetActive(true);
        }
    }

    private void SetUpItemState()
    {
        SetUpBox();
    }

    void Update()
    {

    }

    public void LoadDataFromGameControl()
    {
        mainflow.SetBooleanVariable("IsDoubtBefore", GameController._instance.IsDoubtBefore);
    }

    public void SaveDataFromGameControl()
    {

    }

    public void NextLevel()
    {

    }

    /// <summary>
    /// Entry point once the opening text ends; the listeners are added here rather than in Start,
    /// so earlier clicks are not handled by this class.
    /// </summary>
    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }

    IEnumerator MainHandle()
    {
        // Reveals the room by fading the full-screen black cover out over one second.
        MyColorFadeOut(AllBlack, 1.0f);

        MyEventManager.StartListening("blackbg", OnBlackBg);
        MyEventManager.StartListening("SelectedItemClicked", OnSelectedItemClicked);
        MyEventManager.StartListening("ItemTextDone", TalkDone);

        MyEventManager.StartListening("Container", OnContainerEvent);
        MyEventManager.StartListening("Lock", OnLockClicked);
        MyEventManager.StartListening("Closet", OnClosetEvent);

        MyEventManager.StartListening("Cat", OnCatEvent);
        MyEventManager.StartListening("ToiletDoor", OnToiletDoorEvent);
        MyEventManager.StartListening("MakeUp", OnMakeUpEvent);

        MyEventManager.StartListening("NoteCloset", OnNoteClosetEvent);
        MyEventManager.StartListening("NoteBox", OnNoteBoxEvent);
        MyEventManager.StartListening("ToLivingRoom", OnToLivingRoomEvent);
        MyEventManager.StartListening("ToBalcony", OnToBalconyEvent);
        yield return null;
    }

    /// <summary>
    /// Clicking the backdrop closes an open container or closet close-up. It does nothing in
    /// Explore or while text runs; SelectItemCloseUp has no case, because that close-up is ended by
    /// ItemCloseUpHandle itself.
    /// </summary>
    void OnBlackBg()
    {
        if (state == GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        // The collider goes off first so further clicks during the 0.3 s closing cannot start a
        // second close; ShowBoxHandle and ShowClosetHanlde enable it again.
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
        switch (state)
        {
            case GameState.Container:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Drawer, false);
                StartCoroutine(EndCloseUpHandle(Box_CloseUp));
                break;
            case GameState.Closet:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_ClosetClose, false);
                StartCoroutine(EndCloseUpHandle(Closet_CloseUp));
                break;
        }
    }

    /// <summary>
    /// Acts only from Explore with no text running; ItemCloseUpHandle then holds the state until
    /// the item's text ends.
    /// </summary>
    void OnSelectedItemClicked()//选中道具的特写
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        StartCoroutine(ItemCloseUpHandle());
    }

    /// <summary>
    /// Dims the scene behind the selected item while ItemUIController shows its text, then returns
    /// to Explore. IsWaitingTalk is raised here and lowered by the ItemTextDone event, which ends
    /// the wait loop below.
    /// </summary>
    IEnumerator ItemCloseUpHandle()
    {
        IsWaitingTalk = true;
        state = GameState.SelectItemCloseUp;
        ItemUI.GetComponent<ItemUIController>().OnItemCloseUpStart();
        //放大镜
        BlackBg.SetActive(true);
        MyColorFadeIn(BlackBg, 0.2f);
        // 0.3 s outlasts the 0.2 s fade, so the backdrop is fully shown before polling starts.
        yield return new WaitForSeconds(0.3f);
        //等Techt消失
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }
        // Snaps to transparent with a zero-time tween. The two frame waits let that tween run
        // before the object is deactivated, so the next close-up fades it in.
        MyColorTo(BlackBg, new Color(1f, 1f, 1f, 0f), 0f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        BlackBg.SetActive(false);
        state = GameState.Explore;
    }

    /// <summary>
    /// Shared closing step for both close-ups: overlay and backdrop fade out together over 0.2 s,
    /// and only after 0.3 s are they deactivated and Explore restored, so handlers that need
    /// Explore ignore clicks during the fade.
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
    /// Adds the item to GameController's list, activating the item bar first when GameController
    /// reports that this is the first item.
    /// </summary>
    void GetItem(MyItem.ItemIdType id)
    {
        if (GameController._instance.IsFirstItem == true)
        {
            ItemUI.SetActive(true);
        }
        GameController._instance.Itemlist_Add(new MyItem(id, true, false));
    }

    /// <summary>
    /// After the guard, IsWaitingTalk is raised so no other click starts while the "ToLivingRoom"
    /// block plays; nothing here clears it.
    /// </summary>
    void OnToLivingRoomEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;

        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor, false);
        mainflow.ExecuteBlock("ToLivingRoom");
    }

    void OnToBalconyEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;

        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor, false);
        mainflow.ExecuteBlock("ToBalcony");
    }

    /// <summary>
    /// Public scene loaders for the living room and the balcony; no handler in this class calls
    /// them.
    /// </summary>
    public void ToLivingRoom()
    {
        SceneManager.LoadScene("level3-Night-LivingRoom");
    }

    public void ToBalcony()
    {
        SceneManager.LoadScene("level3-Night-Balcony");
    }

    /// <summary>
    /// Same guard as the door events, but it plays the lock sound and the "ToiletDoor" block
    /// without changing scene.
    /// </summary>
    void OnToiletDoorEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Lock, false);
        IsWaitingTalk = true;

        mainflow.ExecuteBlock("ToiletDoor");
    }

    void OnCatEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;

        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Meow, false);
        mainflow.ExecuteBlock("Cat");
    }

    void OnWeddingPictureEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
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
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;
        if (GameController._instance.IsGetDirtyCloth == true)
        {
            return;
        }
        GameController._instance.IsGetDirtyCloth = true;
        mainflow.ExecuteBlock("DirtyCloth");
    }

    void OnTrashBoxEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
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
                GameController._instance.IsGetPlanPaper = true;
                mainflow.ExecuteBlock("TrashBox3");
                break;
        }
    }

    /// <summary>
    /// State switches to Closet before the coroutine starts, so handlers that need Explore reject
    /// clicks during the fade-in and the closet note becomes clickable; IsWaitingTalk is left
    /// unchanged.
    /// </summary>
    void OnClosetEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }

        state = GameState.Closet;
        StartCoroutine(ShowClosetHanlde());
    }

    void OnGiftBagEvent()
    {
        if (state != GameState.Closet)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;

        mainflow.ExecuteBlock("GiftBag");
    }

    void OnMakeUpEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;

        mainflow.ExecuteBlock("MakeUp");
    }

    /// <summary>
    /// Responds only while the closet close-up is open.
    /// </summary>
    void OnNoteClosetEvent()
    {
        if (state != GameState.Closet)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;

        mainflow.ExecuteBlock("NoteCloset");
    }

    /// <summary>
    /// Responds only while the box close-up is open.
    /// </summary>
    void OnNoteBoxEvent()
    {
        if (state != GameState.Container)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        IsWaitingTalk = true;

        mainflow.ExecuteBlock("NoteBox");
    }

    /// <summary>
    /// Fades the closet close-up and backdrop in over 0.2 s; the backdrop collider is enabled after
    /// 0.3 s, so a click can close it only once the fade is done.
    /// </summary>
    IEnumerator ShowClosetHanlde()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_ClosetOpen, false);
        Closet_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        MyColorFadeIn(Closet_CloseUp, 0.2f);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
    }

    /// <summary>
    /// Sets Container before the coroutine starts, so Explore-only handlers ignore clicks during
    /// the fade and the lock and box note become clickable.
    /// </summary>
    void OnContainerEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        state = GameState.Container;
        StartCoroutine(ShowBoxHandle());
    }

    /// <summary>
    /// On the first visit, as reported by GameController's IsContainerFirstTime, the "Container"
    /// block runs and the flag is cleared so it plays only once. The backdrop collider is enabled
    /// only after that text ends, so the box cannot be closed mid-text; on later visits
    /// IsWaitingTalk is false and the loop exits at once.
    /// </summary>
    IEnumerator ShowBoxHandle()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Drawer, false);
        Box_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        MyColorFadeIn(Box_CloseUp, 0.2f);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);

        if (GameController._instance.IsContainerFirstTime == true)
        {
            IsWaitingTalk = true;
            mainflow.ExecuteBlock("Container");
            GameController._instance.IsContainerFirstTime = false;
        }
        while (IsWaitingTalk)
        {
            yield return new WaitForEndOfFrame();
        }
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
    }

    /// <summary>
    /// With the key selected in the item bar the box opens; otherwise the lock rattles through its
    /// "Move" animation and the "Lock" block runs.
    /// </summary>
    void OnLockClicked()
    {
        if (state != GameState.Container)
        {
            return;
        }

        if (IsWaitingTalk)
        {
            return;
        }

        if (GameController._instance.Itemlist_IsSelecting(MyItem.ItemIdType.Key) == true)
        {
            StartCoroutine(OpenLockHandle());
            return;
        }
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Lock, false);
        IsWaitingTalk = true;
        Box_Lock.GetComponent<Animator>().Play("Move");
        mainflow.ExecuteBlock("Lock");
    }

    /// <summary>
    /// Opens the box in timed steps, each 1.5 s wait outlasting the 1 s fade before it: the lock
    /// fades out, the closed box crossfades into the open one, the "BoxOpen" text plays, then the
    /// pen fades out and is added to the items, about 4.5 s of animation in all.
    /// </summary>
    IEnumerator OpenLockHandle()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenLock, false);
        IsWaitingTalk = true;
        // The backdrop's click stays off until the pen is granted, past the BoxOpen text.
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
        MyColorFadeOut(Box_Lock, 1f);
        yield return new WaitForSeconds(1.5f);
        Box_Lock.SetActive(false);
        Box_Open.SetActive(true);
        MyColorFadeOut(Box_Close, 1f);
        MyColorFadeIn(Box_Open, 1f);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenWoodBox, false);
        yield return new WaitForSeconds(1.5f);
        Box_Close.SetActive(false);

        // The pen is taken only after this text ends and TalkDone clears IsWaitingTalk.
        mainflow.ExecuteBlock("BoxOpen");
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame();
        }

        MyColorFadeOut(EletricPen, 1f);
        yield return new WaitForSeconds(1.5f);
        GetItem(MyItem.ItemIdType.ElectricPen);
        EletricPen.SetActive(false);
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;

        // Stored last, so SetUpBox shows the open box without the pen the next time the scene
        // starts.
        GameController._instance.IsBoxOpened = true;
    }

    /// <summary>
    /// Called through the ItemTextDone event registered in MainHandle; being public, it can also be
    /// called directly.
    /// </summary>
    public void TalkDone()
    {
        IsWaitingTalk = false;
    }

    /// <summary>
    /// Tweens the object's colour to opaque white over t seconds with iTween; the default is 1 s.
    /// </summary>
    void MyColorFadeIn(GameObject obj, float t = 1.0f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }

    void MyColorFadeOut(GameObject obj, float t = 1.0f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }

    /// <summary>
    /// Applies the transparent colour at once, with zero time instead of a tween.
    /// </summary>
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0f);
    }

    /// <summary>
    /// Unlike the fade helpers, moves to any colour with linear easing; ItemCloseUpHandle passes a
    /// time of 0 to snap.
    /// </summary>
    void MyColorTo(GameObject obj, Color c, float time = 1.0f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Copies the current language code into the flowchart's "Language" string variable for its
    /// blocks to read.
    /// </summary>
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

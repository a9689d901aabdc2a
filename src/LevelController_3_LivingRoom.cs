/*
 * Runs the daytime living-room scene. Once OnForeSayDone runs, named events raised by clicked
 * objects (such as Level3ClickableItem, which raises its GameObject's name) reach handlers here.
 * Each handler either runs a Fungus flowchart block or starts a close-up coroutine. Two fields
 * gate every click: state must be Explore (ReFrige for the plate), and IsWaitingTalk must be
 * false. IsWaitingTalk is set while a block runs and cleared only by TalkDone. Close-ups fade in
 * the BlackBg backdrop, and clicking the backdrop closes them. The gift box runs a chain of
 * stages: dial code, cover stick, "Cover3" event, then blocks End1 and End2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fungus;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController_3_LivingRoom : MonoBehaviour
{

    /// <summary>
    /// The Flowchart on this same GameObject, fetched in DeafualtStartHandle. Start must run before
    /// any block or variable call.
    /// </summary>
    private Flowchart mainflow;

    /// <summary>
    /// Only ever set to true in this class. While it is false, OnGamePause and OnGameStart do
    /// nothing.
    /// </summary>
    private bool IsOptionUICanControl = true;
    private GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;

    private GameObject menudialog;
    private GameObject saydialog;

    /// <summary>
    /// Whether the menu dialog was visible at pause time, so OnGameStart can restore it rather than
    /// always showing it.
    /// </summary>
    private bool m_MenuDialogState;



    //物品使用显示
    public GameObject ItemUI;
    //过渡黑幕
    public GameObject AllBlack;

    /// <summary>
    /// True while a flowchart block or item text is running. Click handlers return early while it
    /// is set, and coroutines poll it every frame. Only TalkDone clears it.
    /// </summary>
    private bool IsWaitingTalk;

    //冰箱特写
    public GameObject Refrige_CloseUp;
    //礼物盒特写
    public GameObject GiftBox_CloseUp;
    public GameObject GiftBox_Cover1;
    public GameObject GiftBox_Cover2;
    public GameObject GiftBox_Cover3;

    //礼品的两种状态
    public GameObject GiftBox_Opened;
    public GameObject GiftBox_Closed;

    public Text GiftBox_MessageText;

    //黑色背景
    public GameObject BlackBg;

    //图片容器
    public GameObject PictureContainer1;
    public GameObject PictureContainer2;

    //猫厕所
    public GameObject CatToilet_Poop;
    public GameObject CatToilet_Clean;
    private Animator[] PictureGroupAnime_1;
    private Animator[] PictureGroupAnime_2;

    //盘子
    public GameObject Plate;

    //转盘快递锁
    public DialMainController dialcontrol;
    public CoverStickControll CoverStickControl;

    private bool IsChangeScene;

    /// <summary>
    /// Defaults to Explore, the first enum value, unless it is set in the Inspector.
    /// </summary>
    public GameState state;

    //指定的锁密码为584201314
    private const string PassWord = "584201314";

    /// <summary>
    /// GameObject.Find searches only active objects. If OptionUIObj is not found, the GetChild
    /// chain throws. A missing MenuDialog just leaves null, which the pause code checks for.
    /// </summary>
    private void DeafualtStartHandle() {
        // do not change
        mainflow = GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    /// <summary>
    /// Freezes the Fungus writer and input on the say dialog, and hides the menu dialog after
    /// recording whether it was visible.
    /// </summary>
    public void OnGamePause() {
        if (!IsOptionUICanControl) {
            return;
        }
        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);
        if (saydialog.activeSelf) {
            saydialog.GetComponent<Fungus.Writer>().Paused = true;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = false;
        }
        if (menudialog != null) {
            m_MenuDialogState = menudialog.activeSelf;
            menudialog.SetActive(false);
        }
    }

    private void SetOptionUINotActive() {
        OptionUI.SetActive(false);
    }

    private void SetOptionUICanControl() {
        IsOptionUICanControl = true;
    }

    /// <summary>
    /// Undoes OnGamePause: resumes the writer and input, restores the menu dialog's saved
    /// visibility, and enables the flowchart.
    /// </summary>
    public void OnGameStart() {
        if (!IsOptionUICanControl) {
            return;
        }
        if (saydialog.activeSelf) {
            saydialog.GetComponent<Fungus.Writer>().Paused = false;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = true;
        }
        GameController._instance.IsGamePaused = false;
        if (menudialog != null) {
            menudialog.SetActive(m_MenuDialogState);
        }
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }

    public void BackToTitle() {
        // Clears the shared pause flag before leaving, so Title does not load with it still set.
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }


    // Use this for initialization
    void Start () {
        DeafualtStartHandle();

        // A zero-time ColorUpdate makes these objects fully transparent before they are disabled,
        // so their first fade-in starts from alpha 0.
        SetNoColor(Refrige_CloseUp);
        SetNoColor(GiftBox_CloseUp);
        SetNoColor(BlackBg);

        Refrige_CloseUp.SetActive(false);
        GiftBox_CloseUp.SetActive(false);
        BlackBg.SetActive(false);

        // Restores plate and cat-toilet visibility from GameController flags before the dials are
        // set up.
        SetUpItemState();
        InitThePassWord();

        // Collected once here; GiftBoxOpenHandle2 and GiftBoxOpenHandle3 play "Open" on every
        // Animator in each group.
        PictureGroupAnime_1 = PictureContainer1.GetComponentsInChildren<Animator>();
        PictureGroupAnime_2 = PictureContainer2.GetComponentsInChildren<Animator>();

        // The item bar appears only if the inventory already holds something. Otherwise GetItem
        // shows it when the first item arrives.
        if (GameController._instance.Itemlist.Count != 0) {
            ItemUI.SetActive(true);
            ItemUIController._instance.UpdateUIContent();
        }

        GameController._instance.SetChapter3MaxLevel(2);
        GameController._instance.UnLockAlbum(3, 0);

    }

    private void InitThePassWord() {
        dialcontrol.InitAllDials(GameController._instance.PassWordNow);
    }

    /// <summary>
    /// The plate is hidden if it has ever been collected. After the first cat-toilet visit, the
    /// clean sprite replaces the dirty one; on a first visit the scene's own setup is left as is.
    /// </summary>
    private void SetUpItemState() {
        Plate.SetActive(!GameController._instance.Itemlist_IsHaveOnce(MyItem.ItemIdType.Plate));
        if (!GameController._instance.IsCatToiletFirstTime) {
            CatToilet_Clean.SetActive(true);
            CatToilet_Poop.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update () {

	}

    //读取数据
    public void LoadDataFromGameControl() {
        // Copies GameController flags into flowchart variables. The names must match the
        // flowchart's, including the spelling "IsFristTime".
        mainflow.SetBooleanVariable("IsAsked", GameController._instance.IsLevel31Asked);
        mainflow.SetBooleanVariable("IsFristTime", GameController._instance.IsLivingRoomFirstTime);
        // Cleared after copying, so only the first load of the scene passes true to the flowchart.
        GameController._instance.IsLivingRoomFirstTime = false;
    }

    //保存数据
    public void SaveDataFromGameControl() {

    }

    public void NextLevel() {
        // Resets level-3 data before the night version of the room loads.
        GameController._instance.InitLevel3Data();

        SceneManager.LoadScene("level3-Night-LivingRoom");
    }

    public void OnForeSayDone() {
        // Called when the opening narration ends. No click handler is registered before this, so
        // earlier clicks do nothing.
        StartCoroutine(MainHandle());
    }

    IEnumerator MainHandle() {
        // Fades the AllBlack cover out over the default 1 s while the listeners are being
        // registered.
        MyColorFadeOut(AllBlack);
        MyEventManager.StartListening("blackbg",OnBlackBg);
        MyEventManager.StartListening("SelectedItemClicked", OnSelectedItemClicked);
        // Item text finishing ends the wait the same way a direct TalkDone call does.
        MyEventManager.StartListening("ItemTextDone", TalkDone);
        MyEventManager.StartListening("Sofa", OnSofaEvent);
        MyEventManager.StartListening("TravelPicture",OnTravelPictureEvent);
        MyEventManager.StartListening("Refrige", OnRefrigeEvent);
        MyEventManager.StartListening("GiftBox", OnGiftBoxEvent);
        MyEventManager.StartListening("ExpressBox", OnExpressBoxEvent);
        MyEventManager.StartListening("Console", OnConsoleEvent);
        MyEventManager.StartListening("Kitchen", OnKitchenEvent);
        MyEventManager.StartListening("Cat_toilet", OnCattoiletEvent);
        MyEventManager.StartListening("Plate", OnPlateClicked);
        MyEventManager.StartListening("ToBedRoom",OnToBedRoomClicked);
        yield return null;
    }

    //选择物品的特写处理
    private void OnSelectedItemClicked() {
        // Selecting an inventory item opens its close-up, but only while exploring with no talk
        // running.
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        StartCoroutine(ItemCloseUpHandle());
    }

    IEnumerator ItemCloseUpHandle() {
        // Sets the flag before the backdrop fades in, so other clicks are blocked from this frame
        // on. The 0.3 s wait covers the 0.2 s fade.
        IsWaitingTalk = true;
        state = GameState.SelectItemCloseUp;
        ItemUI.GetComponent<ItemUIController>().OnItemCloseUpStart();
        BlackBg.SetActive(true);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        while (IsWaitingTalk) {
            yield return new WaitForEndOfFrame();
        }
        // Snaps the backdrop transparent and waits two frames so the zero-time tween can apply
        // before the object is disabled; the next close-up fades it in again.
        MyColorTo(BlackBg, new Color(1f, 1f, 1f, 0f),0f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        BlackBg.SetActive(false);
        state = GameState.Explore;
    }

    //去卧室
    private void OnToBedRoomClicked() {
        // IsWaitingTalk is left set, so no other object reacts while the "ToBedRoom" block runs.
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        IsWaitingTalk = true;
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor);
        mainflow.ExecuteBlock("ToBedRoom");
    }

    public void ToBedRoom() {
        SceneManager.LoadScene("level3-Day-BedRoom");
    }

    //猫厕所
    private void OnCattoiletEvent() {
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        IsWaitingTalk = true;
        // The first-time flag is cleared and house-work progress is checked before the first-visit
        // block starts. Later visits get Cat_toilet2.
        if (GameController._instance.IsCatToiletFirstTime) {
            GameController._instance.IsCatToiletFirstTime = false;
            GameController._instance.CheckAllHouseWorkDone();
            mainflow.ExecuteBlock("Cat_toilet1");
        } else {
            mainflow.ExecuteBlock("Cat_toilet2");
        }
    }

    //打扫猫厕所
    public void CleanPoop() {
        // Cross-fades the dirty sprite out and the clean one in over the default 1 s.
        MySEController._instance.PlaySE(MySEController.AudioKey.Level9_SaoDi);
        MyColorFadeOut(CatToilet_Poop);
        MyColorFadeIn(CatToilet_Clean);
    }

    //厨房
    private void OnKitchenEvent() {
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Kitchen");
    }
    //主机
    private void OnConsoleEvent() {
        if (state!=GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Console");
    }
    //快递箱
    private void OnExpressBoxEvent() {
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        // The mailbox sound and block "ExpressBox" play only on the first visit; later visits run
        // "ExpressBox2".
        if (GameController._instance.IsExpressBoxFirstTime) {
            GameController._instance.IsExpressBoxFirstTime = false;
            MySEController._instance.PlaySE(MySEController.AudioKey.Level31_MailBox);
            IsWaitingTalk = true;
            mainflow.ExecuteBlock("ExpressBox");
        } else {
            IsWaitingTalk = true;
            mainflow.ExecuteBlock("ExpressBox2");
        }
    }

    /// <summary>
    /// Public wrappers so GetItem can be reached with a fixed item id.
    /// </summary>
    public void GetPen() {
        GetItem(MyItem.ItemIdType.ElectricPen);
    }

    public void GetKey() {
        GetItem(MyItem.ItemIdType.Key);
    }


    //冰箱
    private void OnRefrigeEvent() {
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        // State changes before the coroutine starts, so a second click in the same frame fails the
        // Explore check.
        state = GameState.ReFrige;
        StartCoroutine(ReFrigeOpenHandle());
    }

    IEnumerator ReFrigeOpenHandle() {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_RefrigeOpen);
        Refrige_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        MyColorFadeIn(Refrige_CloseUp,0.2f);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        // Dialogue runs only on the first opening. On later openings IsWaitingTalk is still false,
        // so the wait loop ends at once.
        if (GameController._instance.IsRefrigeFirstTime) {
            mainflow.ExecuteBlock("Refrige");
            GameController._instance.IsRefrigeFirstTime = false;
            IsWaitingTalk = true;
        }
        while (IsWaitingTalk) {
            yield return new WaitForEndOfFrame();
        }
        // The backdrop collider comes on only after the talk, so the close-up cannot be dismissed
        // mid-dialogue.
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;
    }

    //点击黑色幕布
    private void OnBlackBg() {
        // Acts only in a close-up state. In SelectItemCloseUp no case matches, so only the
        // collider is turned off; that close-up ends through ItemCloseUpHandle.
        if (state == GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }  
        // Turned off first, so a second click during the 0.3 s fade-out cannot start another
        // close.
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
        switch (state) {
            case GameState.ReFrige:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_RefrigeClose);
                StartCoroutine(EndCloseUpHandle(Refrige_CloseUp));
                break;
            case GameState.GiftBox:
                MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenGiftBox);
                StartCoroutine(EndCloseUpHandle(GiftBox_CloseUp));
                dialcontrol.SetDialsCanMove(false);
                break;
        }
    }

    /// <summary>
    /// Fades both objects for 0.2 s, waits 0.3 s so the tweens finish, then disables them and
    /// returns to Explore. GiftBoxOpenHandle4 also waits on this.
    /// </summary>
    IEnumerator EndCloseUpHandle(GameObject obj) {
        MyColorFadeOut(obj,0.2f);
        MyColorFadeOut(BlackBg,0.2f);
        yield return new WaitForSeconds(0.3f);
        obj.SetActive(false);
        BlackBg.SetActive(false);
        state = GameState.Explore;
    }


    //礼物盒
    private void OnGiftBoxEvent() {
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        // State is set before the coroutine, the same as for the fridge, to reject repeat clicks.
        state = GameState.GiftBox;
        StartCoroutine(GiftBoxOpenHandle());
    }

    IEnumerator GiftBoxOpenHandle() {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenGiftBox);
        GiftBox_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        // Only Cover1 is faded in, while the whole close-up is made active.
        MyColorFadeIn(GiftBox_Cover1, 0.2f);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        if (GameController._instance.IsGiftBoxFirstTime) {
            mainflow.ExecuteBlock("GiftBox");
            GameController._instance.IsGiftBoxFirstTime = false;
            IsWaitingTalk = true;
        }
        while (IsWaitingTalk) {
            yield return new WaitForEndOfFrame();
        }

        dialcontrol.SetDialsCanMove(true);
        BlackBg.GetComponent<BoxCollider2D>().enabled = true;

        // Polls once per frame. Clicking the backdrop changes state and ends the loop; a dial
        // match disables both the backdrop and the dials before the cover animation starts.
        while (true) {
            if (state != GameState.GiftBox) {
                break;
            }
            if (dialcontrol.IsMatchNum(PassWord)) {
                BlackBg.GetComponent<BoxCollider2D>().enabled = false;
                dialcontrol.SetDialsCanMove(false);
                StartCoroutine(GiftBoxOpenHandle2());
                break;
            }
            // In the editor only, holding Space opens the box as if the code matched.
            if (Application.isEditor&&Input.GetKey(KeyCode.Space)) {
                BlackBg.GetComponent<BoxCollider2D>().enabled = false;
                dialcontrol.SetDialsCanMove(false);
                StartCoroutine(GiftBoxOpenHandle2());
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator GiftBoxOpenHandle2() {
        // Sets the whole close-up to opaque white at once.
        iTween.ColorUpdate(GiftBox_CloseUp, Color.white, 0f);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Click);
        yield return new WaitForSeconds(1f);
        // Timing: a 1 s pause, then a 3 s scale-up to 110% of width and height with z fixed at 1.
        // At 2.2 s the cover starts moving 30 units along x over 3 s. The cover is hidden 2 s into
        // that move, 5.2 s after the pause.
        iTween.ScaleTo(GiftBox_Cover1,iTween.Hash(
            "scale",new Vector3(GiftBox_Cover1.transform.localScale.x*1.1f, GiftBox_Cover1.transform.localScale.y * 1.1f,1f),
            "time", 3f,
            "easetype",iTween.EaseType.linear));
        yield return new WaitForSeconds(2.2f);
        iTween.MoveBy(GiftBox_Cover1, iTween.Hash(
            "x", 30f,
            "time", 3f,
            "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2f);
        GiftBox_Cover1.SetActive(false);
        //图片打开
        foreach (var item in PictureGroupAnime_1) {
            item.Play("Open");
        }
        // The next stage waits for a "Cover2Open" event after the stick drag starts.
        MyEventManager.StartListening("Cover2Open", OnCover2Open);
        CoverStickControl.StartDrag();
    }

    IEnumerator GiftBoxOpenHandle3() {
        // Stops listening first, so a repeated "Cover2Open" cannot restart this stage.
        MyEventManager.StopListening("Cover2Open", OnCover2Open);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Click);
        yield return new WaitForSeconds(1f);
        iTween.ScaleTo(GiftBox_Cover2, iTween.Hash(
            "scale", new Vector3(GiftBox_Cover2.transform.localScale.x * 1.1f, GiftBox_Cover2.transform.localScale.y * 1.1f, 1f),
            "time", 3f,
            "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2.2f);
        iTween.MoveBy(GiftBox_Cover2, iTween.Hash(
            "x", 30f,
            "time", 3f,
            "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2f);
        GiftBox_Cover2.SetActive(false);
        //图片打开
        foreach (var item in PictureGroupAnime_2) {
            item.Play("Open");
        }
        // The last stage waits for a "Cover3" event.
        MyEventManager.StartListening("Cover3",OnCover3Open);
    }

    IEnumerator GiftBoxOpenHandle4() {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenGiftBox);
        MyEventManager.StopListening("Cover3", OnCover3Open);
        // Turning the text black reveals the message as the last cover slides off.
        GiftBox_MessageText.color = Color.black;
        iTween.ScaleTo(GiftBox_Cover3, iTween.Hash(
            "scale", new Vector3(GiftBox_Cover3.transform.localScale.x * 1.1f, GiftBox_Cover3.transform.localScale.y * 1.1f, 1f),
            "time", 3f,
            "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2.2f);
        iTween.MoveBy(GiftBox_Cover3, iTween.Hash(
            "x", 30f,
            "time", 3f,
            "easetype", iTween.EaseType.linear));
        yield return new WaitForSeconds(2f);
        GiftBox_Cover3.SetActive(false);
        yield return new WaitForSeconds(2f);
        // Waits for block End1 to finish, then sets the flag again. It stays set into End2, so
        // clicks are blocked until TalkDone.
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("End1");
        while (IsWaitingTalk) {
            yield return new WaitForEndOfFrame();
        }
        IsWaitingTalk = true;
        // Switches the room sprite to the opened box before the close-up fades out.
        GiftBox_Opened.SetActive(true);
        GiftBox_Closed.SetActive(false);
        // Waiting on this means End2 starts only after state is back to Explore and the close-up
        // is hidden.
        yield return StartCoroutine(EndCloseUpHandle(GiftBox_CloseUp));
        dialcontrol.SetDialsCanMove(false);
        yield return new WaitForSeconds(1f);
        mainflow.ExecuteBlock("End2");
      }

    private void OnCover2Open() {
        StartCoroutine(GiftBoxOpenHandle3());
    }

    private void OnCover3Open() {
        StartCoroutine(GiftBoxOpenHandle4());
    }

    //盘子
    private void OnPlateClicked() {
        // The plate can only be taken in the fridge close-up, so this checks for ReFrige rather
        // than Explore.
        if (state != GameState.ReFrige) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        StartCoroutine(PlateHandle());
    }

    IEnumerator PlateHandle() {
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Plate");
        while (IsWaitingTalk) {
            yield return new WaitForEndOfFrame();
        }
        // Fades out over 1 s, then disables and stores the plate. Once stored, SetUpItemState
        // hides it on later loads.
        MyColorFadeOut(Plate);
        yield return new WaitForSeconds(1f);
        Plate.SetActive(false);
        GetItem(MyItem.ItemIdType.Plate);
    }

    //获得物品
    private void GetItem(MyItem.ItemIdType id) {
        // IsFirstItem is read before the new item is added.
        if (GameController._instance.IsFirstItem) {
            ItemUI.SetActive(true);
        }
        GameController._instance.Itemlist_Add(new MyItem(id, true, false));
        ItemUIController._instance.OnAddNewItem();
    }

    //沙发
    private void OnSofaEvent() {
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Sofa");
    }

    //旅游图片
    private void OnTravelPictureEvent() {
        if (state != GameState.Explore) {
            return;
        }
        if (IsWaitingTalk) {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("TravelPicture");
    }

    //叙述完成
    public void TalkDone() {
        // The only place IsWaitingTalk is cleared. It is public, and the "ItemTextDone" event also
        // reaches it.
        IsWaitingTalk = false;
    }

    /// <summary>
    /// A white tint keeps the sprite's own colours, and only alpha changes, to 1 here and to 0 in
    /// MyColorFadeOut. Both default to 1 s.
    /// </summary>
    private void MyColorFadeIn(GameObject obj,float t = 1f) {
        iTween.ColorTo(obj,new Color(1f,1f,1f,1f),t);
    }
    private void MyColorFadeOut(GameObject obj, float t = 1f) {
        iTween.ColorTo(obj, new Color(1f, 1f, 1f, 0f), t);
    }
    private void SetNoColor(GameObject obj) {
        // ColorUpdate with time 0 applies the colour at once instead of starting a tween.
        iTween.ColorUpdate(obj, new Color(1f, 1f, 1f, 0f), 0f);
    }
    private void MyColorTo(GameObject obj, Color c, float time = 1f) {
        // Linear easing, unlike the two fade helpers, which take iTween's default easing.
        iTween.ColorTo(obj, iTween.Hash(
            "color",c,
            "time",time,
            "easetype",iTween.EaseType.linear));
    }

    //本地化处理
    public void LocalazationHandle() {
        // Passes the current language code to the flowchart's "Language" variable.
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }

    /// <summary>
    /// Explore allows object clicks. The other three values mark which close-up is open and decide
    /// how a backdrop click closes it.
    /// </summary>
    public enum GameState {
        Explore,
        SelectItemCloseUp,
        ReFrige,
        GiftBox
    }

}

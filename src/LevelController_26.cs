/*
 * Runs a level of four clicking rounds, with each round's clickable items gathered from one
 * container. In each round, StartWaitForClick enables the items and listens for events named after
 * them. It waits until enough items are clicked and the last item's talk has ended, then disables
 * them. Each click runs the flowchart block named after the clicked object and blocks further
 * clicks until TalkDone reopens input. Between rounds, MainHandle fades out the finished
 * container. The pause and resume handling of the option panel and dialogs matches the other level
 * controllers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Fungus;
using System.Collections;

public class LevelController_26 : MonoBehaviour {
    Flowchart mainflow;

    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    GameObject menudialog;
    GameObject saydialog;

    bool m_MenuDialogState;
    bool IsOptionUICanControl = true;

    bool IsWaitingPlayerInput;

    /// <summary>
    /// Progress for the current round, reset on each call to StartWaitForClick.
    /// </summary>
    int ClickedItemNum;
    int ItemNeedToClickNum;

    public GameObject ObjContainer1;
    public GameObject ObjContainer2;
    public GameObject ObjContainer3;
    public GameObject ObjContainer4;

    /// <summary>
    /// Group members are disabled together, so clicking one object named Calender1, Calender2,
    /// phone1 or phone2 takes its whole group out of the round.
    /// </summary>
    public ItemClickTrigger_26[] Calendar1_Objs;
    public ItemClickTrigger_26[] Calendar2_Objs;

    public ItemClickTrigger_26[] Phone1_Objs;
    public ItemClickTrigger_26[] Phone2_Objs;

    public GameObject AllBlack;

    /// <summary>
    /// Filled in Start from the four containers. GetComponentsInChildren also searches inactive
    /// children only when asked, so it finds only the active items here.
    /// </summary>
    ItemClickTrigger_26[] Items_1;
    ItemClickTrigger_26[] Items_2;
    ItemClickTrigger_26[] Items_3;
    ItemClickTrigger_26[] Items_4;

    void DeafualtStartHandle() {
        mainflow = this.GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    public void OnGamePause() {
        if (!IsOptionUICanControl) return;
        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);
        if (saydialog.activeSelf) {
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }
        m_MenuDialogState = menudialog.activeSelf;
        menudialog.SetActive(false);
    }

    void SetOptionUINotActive() {
        OptionUI.SetActive(false);
    }

    void SetOptionUICanControl() {
        IsOptionUICanControl = true;
    }

    public void OnGameStart() {
        if (!IsOptionUICanControl) return;

        if (saydialog.activeSelf) {
            saydialog.GetComponent<Writer>().Paused = false;
            saydialog.GetComponent<DialogInput>().enabled = true;
        }
        GameController._instance.IsGamePaused = false;

        menudialog.SetActive(m_MenuDialogState);
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }

    public void BackToTitle() {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    void Start() {
        DeafualtStartHandle();
        Items_1 = ObjContainer1.GetComponentsInChildren<ItemClickTrigger_26>();
        Items_2 = ObjContainer2.GetComponentsInChildren<ItemClickTrigger_26>();
        Items_3 = ObjContainer3.GetComponentsInChildren<ItemClickTrigger_26>();
        Items_4 = ObjContainer4.GetComponentsInChildren<ItemClickTrigger_26>();

        GameController._instance.SetChapter2MaxLevel(6);
    }

    /// <summary>
    /// Branches on the flowchart's IsSuccess flag. When it is false, the level records 6 as the
    /// chapter's end level and loads the ending scene.
    /// </summary>
    public void NextLevel() {
        if (mainflow.GetBooleanVariable("IsSuccess")) {
            SceneManager.LoadScene("level2-7");
        } else {
            GameController._instance.Chapter2EndLevel = 6;

            SceneManager.LoadScene("Level2_Ending1");
        }
    }

    public void OnForeSayDone() {
        StartCoroutine(MainHandle());
    }

    public void LoadDataFromGameControl() {
        // Restarts the Fungus music source if it has stopped, and leaves it alone if it is already
        // playing.
        if (!Fungus.FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying) {
            Fungus.FungusManager.Instance.MusicManager.GetComponent<AudioSource>().Play();
        }
    }

    public void SaveDataFromGameControl() {

    }

    /// <summary>
    /// Tweens every sprite under the container, the container's own sprite included, to opaque
    /// white over time seconds.
    /// </summary>
    void MyColorFadeIn(GameObject Container,float time) {
        SpriteRenderer[] items = Container.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer item in items) {
            iTween.ColorTo(item.gameObject, Color.white, time);
        }
    }

    void MyColorFadeOut(GameObject Container, float time) {
        SpriteRenderer[] items = Container.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer item in items) {
            iTween.ColorTo(item.gameObject, new Color(1, 1, 1, 0), time);
        }
    }

    /// <summary>
    /// Sets the colour at once, because iTween's update time is 0.
    /// </summary>
    void MyColorUpdate(GameObject Container, Color c) {
        SpriteRenderer[] items = Container.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer item in items) {
            iTween.ColorUpdate(item.gameObject, c, 0);
        }
    }

    /// <summary>
    /// The first three rounds need 3, 4 and 5 clicks. The last needs every item. Each four-second
    /// wait matches the fade-out, so the next round starts only after the previous items have
    /// vanished.
    /// </summary>
    IEnumerator MainHandle() {
        yield return StartCoroutine(StartWaitForClick(Items_1,3));
        menudialog.GetComponent<MenuDialog>().Clear();
        MyColorFadeOut(ObjContainer1, 4);
        yield return new WaitForSeconds(4);

        yield return StartCoroutine(StartWaitForClick(Items_2, 4));
        menudialog.GetComponent<MenuDialog>().Clear();
        MyColorFadeOut(ObjContainer2, 4);
        yield return new WaitForSeconds(4);

        yield return StartCoroutine(StartWaitForClick(Items_3, 5));
        menudialog.GetComponent<MenuDialog>().Clear();
        MyColorFadeOut(ObjContainer3, 4);
        yield return new WaitForSeconds(4);

        yield return StartCoroutine(StartWaitForClick(Items_4));
        menudialog.GetComponent<MenuDialog>().Clear();
        mainflow.ExecuteBlock("SucessBlock");
    }

    /// <summary>
    /// A count of 0 means every item in the array. For example, Items_4 with 6 items needs 6
    /// clicks.
    /// </summary>
    IEnumerator StartWaitForClick(ItemClickTrigger_26[] items,int NewItemNeedToClickNum = 0) {
        ClickedItemNum = 0;
        ItemNeedToClickNum = items.Length;
        if (NewItemNeedToClickNum != 0) {
            ItemNeedToClickNum = NewItemNeedToClickNum;
        }
        IsWaitingPlayerInput = true;

        mainflow.ExecuteBlock("MenuBlcok");
        foreach (ItemClickTrigger_26 item in items) {
            item.SetCanClick(true);
            MyEventManager.StartListening(item.gameObject.name, OnItemClicked);
        }
        while (true) {
            // The exit also requires IsWaitingPlayerInput, which a click clears and TalkDone sets
            // again. So the round ends only after the last clicked item's talk has reached
            // TalkDone.
            if (ClickedItemNum >= ItemNeedToClickNum && IsWaitingPlayerInput){
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        // The items left unclicked leave the round with it.
        foreach (ItemClickTrigger_26 item in items)
            item.SetCanClick(false);
    }

    /// <summary>
    /// Clears the choice menu on every click. It then ignores clicks that arrive while a talk is
    /// running.
    /// </summary>
    public void OnItemClicked(string blockname) {
        menudialog.GetComponent<MenuDialog>().Clear();
        if (!IsWaitingPlayerInput) return;
        if (blockname == "Calender1") {
            foreach (ItemClickTrigger_26 item in Calendar1_Objs)
                item.SetCanClick(false);
        } else if (blockname == "Calender2") {
            foreach (ItemClickTrigger_26 item in Calendar2_Objs)
                item.SetCanClick(false);
        } else if (blockname == "phone1") {
            foreach (ItemClickTrigger_26 item in Phone1_Objs)
                item.SetCanClick(false);
        } else if (blockname == "phone2") {
            foreach (ItemClickTrigger_26 item in Phone2_Objs)
                item.SetCanClick(false);
        } else
            GameObject.Find(blockname).GetComponent<ItemClickTrigger_26>().SetCanClick(false);

        // The event argument is the clicked object's name, which doubles as the name of the block
        // that runs.
        mainflow.ExecuteBlock(blockname);
        ClickedItemNum ++;
        IsWaitingPlayerInput = false;
    }

    /// <summary>
    /// Reopens input and shows the choice menu again, which lets the next item be clicked or the
    /// round's wait loop finish.
    /// </summary>
    public void TalkDone() {
        IsWaitingPlayerInput = true;
        mainflow.ExecuteBlock("MenuBlcok");
    }

    /// <summary>
    /// Fades the AllBlack cover to transparent over one second. AllBlackFadeIn brings it back to
    /// opaque.
    /// </summary>
    public void AllBlackFade() {
        iTween.ColorTo(AllBlack, new Color(1, 1, 1, 0),1);
    }

    public void AllBlackFadeIn() {
        iTween.ColorTo(AllBlack, new Color(1, 1, 1, 1), 1);
    }

    public void LocalazationHandle() {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

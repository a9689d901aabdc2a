/*
 * Runs the night balcony scene. Start copies saved flags from GameController into the Fungus
 * flowchart and the lights, shows the item bar when items exist, and subscribes handlers to
 * MyEventManager events for the clickable objects. Each room click handler acts only in Explore
 * state with no talk pending; it sets IsWaitingTalk and runs a flowchart block, and TalkDone
 * clears the flag again. The controller puzzle coroutine switches to Controller state, enables
 * MyDrawLine, waits for "LineConected", then lights the room and stores that in GameController.
 * OnGamePause and OnGameStart show or hide the option panel and freeze or resume the say and menu
 * dialogs.
 */
using Fungus;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class LevelController_3_BalconyNight : MonoBehaviour
{
    /// <summary>
    /// Fungus flowchart on this object. It holds the blocks the handlers run and the variables
    /// IsLightOn, IsDoubtBefore, IsSelectPen and Language.
    /// </summary>
    Flowchart mainflow;
    /// <summary>
    /// First child of "OptionUIObj", found in DeafualtStartHandle; its starting position is
    /// recorded there too.
    /// </summary>
    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    GameObject menudialog;
    GameObject saydialog;
    /// <summary>
    /// Whether the menu dialog was visible when the game was paused, so that OnGameStart can
    /// restore it.
    /// </summary>
    bool m_MenuDialogState = false;
    /// <summary>
    /// While false, OnGamePause and OnGameStart return at once; SetOptionUICanControl sets it back
    /// to true.
    /// </summary>
    bool IsOptionUICanControl = true;
    public GameObject ItemUI;

    public GameObject AllBlack;

    /// <summary>
    /// Gate for clicks. Handlers set it before running a block or close-up, and TalkDone or
    /// NeckLaceHandler clear it, so a second click cannot start a block while one is still running.
    /// </summary>
    bool IsWaitingTalk = false;

    /// <summary>
    /// Explore is the only state that accepts room and item clicks; the other two cover the item
    /// close-up and the drawing puzzle.
    /// </summary>
    public enum GameState
    {
        Explore,
        SelectItemCloseUp,
        Controller
    }


    /// <summary>
    /// Must run first in Start, because the pause methods and SetUpItemState use the references
    /// found here. GameObject.Find returns only active objects, so MenuDialog and SayDialog must be
    /// active when the scene starts.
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
    /// Refreshes the sliders before the panel shows. It pauses the say writer and disables its
    /// input so text stops typing and clicks do not advance it.
    /// </summary>
    public void OnGamePause()
    {
        if (!IsOptionUICanControl)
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
        // Visibility is read before hiding; if the order were reversed, OnGameStart would always
        // restore the dialog as hidden.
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
    /// Undoes OnGamePause step for step, and it also re-enables the flowchart.
    /// </summary>
    public void OnGameStart()
    {
        if (!IsOptionUICanControl)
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

    public void BackToTitle()
    {
        // Clears the shared pause flag before leaving the scene.
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    public GameObject BlackBg;
    public GameObject Darkness;
    public GameObject GiftLight;
    public GameObject RoomLight;
    public GameObject ControllerLight;
    public GameObject LoveLight;
    public GameObject SquareLight;
    public MyDrawLine DrawLineController;
    public GameObject Controller_CloseUp;
    public GameObject Controller_CloseUp_Light;
    public GameObject Necklace;
    public GameObject whiteBg;
    public GameObject KeroseneLamp;
    /// <summary>
    /// whiteBg starts at the 0.4 alpha set in Start and fades to transparent over 3 seconds, giving
    /// a flash as the lights come on.
    /// </summary>
    void Whitelighteffect()
    {
        whiteBg.SetActive(true);
        iTween.ColorTo(whiteBg, new Color(1f, 1f, 1f, 0f), 3);
    }

    private void Start()
    {
        DeafualtStartHandle();
        // Starts the backdrop transparent so the later MyColorFadeIn calls fade it in from
        // nothing.
        SetNoColor(BlackBg);
        iTween.ColorUpdate(whiteBg, new Color(1f, 1f, 1f, 0.4f), 0);
        whiteBg.SetActive(false);
        BlackBg.SetActive(false);
        SetUpItemState();
        // With an empty item list the bar stays hidden until GetItem shows it for the first item.
        if (GameController._instance.Itemlist.Count != 0)
        {
            ItemUI.SetActive(true);
            ItemUIController._instance.UpdateUIContent();
        }
        MyEventManager.StartListening("Controller", OnControllerEvent);
        MyEventManager.StartListening("WashingMachine", OnWashingMachineEvent);
        MyEventManager.StartListening("ToBedRoom", OnToBedRoomEvent);
        MyEventManager.StartListening("Necklace", OnNecklaceEvent);
        MyEventManager.StartListening("Plant", OnPlantEvent);
        MyEventManager.StartListening("Window", OnWindowEvent);

        SetNoColor(Controller_CloseUp);
        Controller_CloseUp.SetActive(false);
        GameController._instance.UnLockAlbum(3, 5);
    }

    /// <summary>
    /// Makes the scene and flowchart match the saved state: the lights follow IsBalconyLightOn, and
    /// the necklace is hidden once it has been taken.
    /// </summary>
    void SetUpItemState()
    {
        mainflow.SetBooleanVariable("IsLightOn", GameController._instance.IsBalconyLightOn);
        mainflow.SetBooleanVariable("IsDoubtBefore", GameController._instance.IsDoubtBefore);
        SetAllLight(GameController._instance.IsBalconyLightOn);
        Necklace.SetActive(!GameController._instance.IsGotNecklace);
    }

    /// <summary>
    /// Darkness is the inverse of the lights. For true, objects are activated before their "on"
    /// animation plays; for false, the "off" animation plays before they are deactivated.
    /// </summary>
    void SetAllLight(bool state)
    {
        if (state)
        {
            Darkness.SetActive(false);
            GiftLight.SetActive(true);
            GiftLight.GetComponent<Animator>().Play("on");
            RoomLight.SetActive(true);
            ControllerLight.GetComponent<Animator>().Play("on");
            LoveLight.SetActive(true);
            LoveLight.GetComponent<Animator>().Play("on");
            SquareLight.SetActive(true);
            SquareLight.GetComponent<Animator>().Play("on");
            KeroseneLamp.SetActive(true);
            KeroseneLamp.GetComponent<Animator>().Play("on");
        }
        else
        {
            Darkness.SetActive(true);
            GiftLight.GetComponent<Animator>().Play("off");
            GiftLight.SetActive(false);
            RoomLight.SetActive(false);
            ControllerLight.GetComponent<Animator>().Play("off");
            LoveLight.GetComponent<Animator>().Play("off");
            LoveLight.SetActive(false);
            SquareLight.GetComponent<Animator>().Play("off");
            SquareLight.SetActive(false);
            KeroseneLamp.GetComponent<Animator>().Play("off");
            KeroseneLamp.SetActive(false);
        }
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
    /// Starts MainHandle. Until it runs, TalkDone is not subscribed to "ItemTextDone", and the item
    /// and backdrop clicks are not subscribed either.
    /// </summary>
    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }

    /// <summary>
    /// Fades the AllBlack cover out over 1 second and subscribes the remaining handlers.
    /// </summary>
    IEnumerator MainHandle()
    {

        MyColorFadeOut(AllBlack, 1);
        MyEventManager.StartListening("blackbg", OnBlackBg);
        MyEventManager.StartListening("SelectedItemClicked", OnSelectedItemClicked);
        MyEventManager.StartListening("ItemTextDone", TalkDone);
        yield return null;
    }

    void OnControllerEvent()
    {
        if(state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        // The controller stops responding once the lights are on.
        if(GameController._instance.IsBalconyLightOn)
        {
            return;
        }
        IsWaitingTalk = true;
        // Tells the flowchart whether the ElectricPen item is the selected one, so "Controller1"
        // can branch on it.
        mainflow.SetBooleanVariable("IsSelectPen", GameController._instance.Itemlist_IsSelecting(MyItem.ItemIdType.ElectricPen));
        mainflow.ExecuteBlock("Controller1");
    }
    /// <summary>
    /// Public entry point for the drawing puzzle; it starts ShowControlllerHandle.
    /// </summary>
    public void OnDrawingStart()
    {
        StartCoroutine(ShowControlllerHandle());
    }

    void OnLineConnected()
    {
        IsWaitingLine = false;
    }

    /// <summary>
    /// Set just before drawing is enabled; OnLineConnected clears it when MyDrawLine raises
    /// "LineConected".
    /// </summary>
    bool IsWaitingLine = false;

    IEnumerator ShowControlllerHandle()
    {
        // Controller state blocks every room click and the item close-up while the puzzle runs.
        state = GameState.Controller;
        Controller_CloseUp.SetActive(true);
        BlackBg.SetActive(true);
        MyColorFadeIn(Controller_CloseUp, 0.2f);
        MyColorFadeIn(BlackBg, 0.2f); 
        // The 0.3-second wait lets the 0.2-second fades finish before the close-up light appears.
        yield return new WaitForSeconds(0.3f);
        Controller_CloseUp_Light.SetActive(true);
        mainflow.ExecuteBlock("Controller2");
        // IsWaitingTalk is still set from OnControllerEvent, so this loop waits until the
        // "Controller2" talk calls TalkDone.
        while (IsWaitingTalk)
        {
            yield return new WaitForEndOfFrame();
        }
        // The listener is added and drawing enabled only after the talk ends, so the player cannot
        // draw during it.
        MyEventManager.StartListening("LineConected", OnLineConnected);
        DrawLineController.SetDrawing(true);
        IsWaitingLine = true;
        while (IsWaitingLine)
        {
            yield return new WaitForEndOfFrame();
        }
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Click, false);
        // Drawing is switched off first, so further strokes stop raising the event.
        DrawLineController.SetDrawing(false);
        Controller_CloseUp_Light.GetComponent<Animator>().Play("on");
        ControllerLight.GetComponent<Animator>().Play("on");
        yield return new WaitForSeconds(2);
        // The lit state is stored here, so SetUpItemState turns the lights on when the scene is
        // loaded again.
        GameController._instance.IsBalconyLightOn = true;
        Controller_CloseUp_Light.SetActive(false);
        // Room clicks wait from here, though EndCloseUpHandle returns to Explore before the lights.
        IsWaitingTalk = true;
        // Yielding the nested coroutine waits until the close-up has faded and been hidden.
        yield return StartCoroutine(EndCloseUpHandle(Controller_CloseUp));
        yield return new WaitForSeconds(2);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_LightOn, false);
        Whitelighteffect();
        SetAllLight(true);
        yield return new WaitForSeconds(1);
        // Keeps clicks waiting for "Controller3". State returns to Explore, but clicks still wait
        // until TalkDone.
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Controller3");
        state = GameState.Explore;
        // Later blocks read IsLightOn, so they see the room as lit.
        mainflow.SetBooleanVariable("IsLightOn", true);
    }

    void OnWashingMachineEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }

        if (IsWaitingTalk)
        {
            return;
        }

        // Ignored once the paper has been collected.
        if (GameController._instance.IsGotBalconyPaper)
        {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("WashingMachine");
    }

    /// <summary>
    /// Adds the paper and records it, so from then on OnWashingMachineEvent ignores clicks.
    /// </summary>
    public void GetPassWordPaper()
    {
        GetItem(MyItem.ItemIdType.PassWordPaper);
        GameController._instance.IsGotBalconyPaper = true;
    }

    void OnNecklaceEvent()
    {
        if (state != GameState.Explore)
        {
            return;
        }

        if (IsWaitingTalk)
        {
            return;
        }

        // Ignored once the necklace has been collected.
        if (GameController._instance.IsGotNecklace)
        {
            return;
        }
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Necklace");
    }
    public GameObject WashMachine;

    public void GetNecklace()
    {
        StartCoroutine(NeckLaceHandler());
    }

    /// <summary>
    /// The necklace fades out over 1 second; after 2 seconds it goes into the item list and is
    /// recorded as taken. IsWaitingTalk is cleared last, so clicks resume only after the item is
    /// added.
    /// </summary>
    IEnumerator NeckLaceHandler()
    {
        MyColorFadeOut(Necklace, 1f);
        yield return new WaitForSeconds(2f);
        GetItem(MyItem.ItemIdType.Necklace);
        GameController._instance.IsGotNecklace = true;
        IsWaitingTalk = false;
    }

    /// <summary>
    /// Plant and Window have no item condition, so their blocks can run again each time the talk
    /// has ended.
    /// </summary>
    void OnPlantEvent()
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
        mainflow.ExecuteBlock("Plant");
    }
    void OnWindowEvent()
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
        mainflow.ExecuteBlock("Window");
    }

    void OnToBedRoomEvent()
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
        // The door sound plays before the block starts.
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor, false);
        mainflow.ExecuteBlock("ToBedRoom");
    }

    /// <summary>
    /// Loads the night bedroom scene.
    /// </summary>
    public void ToBedRoom()
    {
        SceneManager.LoadScene("level3-Night-BedRoom");
    }
    /// <summary>
    /// Disables the backdrop's BoxCollider2D when it is clicked outside Explore state with no talk
    /// pending.
    /// </summary>
    void OnBlackBg()
    {
        if(state == GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
    }

    void OnSelectedItemClicked()
    {
        if (state != GameState.Explore)
        {
            return;
        }
        if (IsWaitingTalk)
        {
            return;
        }
        // Item clicks use the same gate as room clicks.
        StartCoroutine(ItemCloseUpHandle());
    }

    IEnumerator ItemCloseUpHandle()
    {
        // The flag is set before anything else, so repeated clicks are ignored while the close-up
        // opens.
        IsWaitingTalk = true;
        state = GameState.SelectItemCloseUp;
        ItemUI.GetComponent<ItemUIController>().OnItemCloseUpStart();
        BlackBg.SetActive(true);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f);
        // Waits for TalkDone, which "ItemTextDone" triggers.
        while (IsWaitingTalk)
        {
            yield return new WaitForEndOfFrame();
        }
        // Snaps the backdrop back to transparent white. The two frames let the tween apply before
        // the object is hidden, so the next close-up fades it in.
        MyColorTo(BlackBg, new Color(1, 1, 1, 0), 0);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        BlackBg.SetActive(false);
        // Explore is restored last, so clicks resume only once the backdrop is gone.
        state = GameState.Explore;
    }

    /// <summary>
    /// Fades obj and the backdrop over 0.2 seconds and waits 0.3 seconds for the tweens to finish.
    /// It then hides both and returns to Explore.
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

    void GetItem(MyItem.ItemIdType id)
    {
        // The item bar is shown for the first item collected.
        if (GameController._instance.IsFirstItem)
        {
            ItemUI.SetActive(true);
        }
        GameController._instance.Itemlist_Add(new MyItem(id, true, false));
    }

    void UseItem(MyItem.ItemIdType id)
    {
        GameController._instance.Itemlist_Lost(id);
    }

    /// <summary>
    /// Public so that other objects can read the current state; the scene starts in Explore.
    /// </summary>
    public GameState state = GameState.Explore;

    /// <summary>
    /// Public and also subscribed to "ItemTextDone" in MainHandle; it releases every wait on
    /// IsWaitingTalk.
    /// </summary>
    public void TalkDone()
    {
        IsWaitingTalk = false;
    }

    /// <summary>
    /// The tweens move toward white at full or zero alpha. White leaves the sprite's own colours
    /// unchanged, so only the opacity changes.
    /// </summary>
    void MyColorFadeIn(GameObject obj, float t = 1)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }

    void MyColorFadeOut(GameObject obj, float t = 1)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }

    /// <summary>
    /// A time of 0 applies the transparent colour at once, without a tween.
    /// </summary>
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0);
    }

    /// <summary>
    /// Uses linear easing; called with a time of 0 it snaps the colour.
    /// </summary>
    void MyColorTo(GameObject obj, Color c, float time = 1)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Copies the current language into the flowchart's "Language" variable.
    /// </summary>
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }

}

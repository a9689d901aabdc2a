/*
 * Runs a balcony exploration scene on a Fungus flowchart. Clickable objects raise named
 * MyEventManager events that run flowchart blocks. The IsWaitingTalk flag and a two-value state
 * keep to one interaction at a time, until TalkDone clears the flag. At Start the scene's look is
 * rebuilt from GameController flags for the washing machine, the hanging clothes and the wet
 * plant. Public handlers such as PlantGetWet, GetCleanCloth and OnWashMachineOn update those flags
 * and the inventory. Selecting an inventory item opens a close-up over a dimming background until
 * the talk ends. Pause and resume freeze the say dialog and hide the menu dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController_3_Balcony : MonoBehaviour {

    Fungus.Flowchart mainflow;
    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    GameObject menudialog;
    GameObject saydialog;
    bool IsOptionUICanControl = true;

    bool m_MenuDialogState;

    public GameObject ItemUI;
    public GameObject AllBlack;
    /// <summary>
    /// Set when any interaction starts and cleared only by TalkDone; every event handler returns
    /// early while it is set.
    /// </summary>
    private bool IsWaitingTalk;
    public GameObject BlackBg;

    public AudioSource WashMachineSE;
    public GameObject WashMachine;
    public GameObject ClothHanging;

    public GameObject PlantWet;

    /// <summary>
    /// Explore accepts object clicks; SelectItemCloseUp blocks them while a selected item is shown
    /// close up.
    /// </summary>
    public enum GameState
    {
        Explore,
        SelectItemCloseUp
    }


    public GameState state;

    // deafult handle

    void DeafualtStartHandle()
    {
        mainflow = GetComponent<Fungus.Flowchart>();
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
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Fungus.Writer>().Paused = true;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = false;
        }
        // The menu dialog may be absent here, so it is saved and hidden only when found.
        if(menudialog != null)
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

    public void OnGameStart()
    {
        if (IsOptionUICanControl == false) return;
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Fungus.Writer>().Paused = false;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = true;
        }
        GameController._instance.IsGamePaused = false;
        if(menudialog != null)
        {
            menudialog.SetActive(m_MenuDialogState);
        }
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }

    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }




    // Unity functions

    void Start()
    {
        DeafualtStartHandle();
        // The dim background starts transparent and inactive; ItemCloseUpHandle activates it and
        // fades it in.
        SetNoColor(BlackBg);
        BlackBg.SetActive(false);
        SetUpItemState();
        // The item bar is shown at load only when the inventory already holds something; otherwise
        // GetItem shows it on the first pickup.
        if(GameController._instance.Itemlist.Count != 0)
        {
            ItemUI.SetActive(true);
            ItemUIController._instance.UpdateUIContent();
        }

        // Event
        MyEventManager.StartListening("WashingMachine", OnWashingMachineEvent);
        MyEventManager.StartListening("ToBedRoom", OnToBedRoomEvent);
        MyEventManager.StartListening("ClothHanging", OnClothHangingEvent);
        MyEventManager.StartListening("Plant", OnPlantEvent);



        // mark level cleared
        GameController._instance.UnLockAlbum(3, 4);
    }

    void SetUpItemState()
    {
        // Turning the machine on here also clears IsWashMachineFirst, through SetWashMachineState.
        SetWashMachineState(GameController._instance.IsWashMachineWorking);
        // Clothes stay hidden once Itemlist_IsHaveOnce reports CleanClothes, so reloading the
        // scene does not offer them again.
        if (GameController._instance.Itemlist_IsHaveOnce(MyItem.ItemIdType.CleanClothes))
        {
            ClothHanging.SetActive(false);
        }
        // The wet-plant sprite stays invisible until watered, when PlantGetWet fades it in.
        if (!GameController._instance.IsPlantWet)
        {
            SetNoColor(PlantWet);
        }
    }

    void Update()
    {
        
    }

    public void LoadDataFromGameControl()
    {
        // Copies GameController flags into flowchart variables so that blocks branch on the saved
        // state.
        mainflow.SetBooleanVariable("IsWashMachineOn", GameController._instance.IsWashMachineWorking);
        mainflow.SetBooleanVariable("IsWashMachineFirst", GameController._instance.IsWashMachineFirst);
        mainflow.SetBooleanVariable("IsPlantWet", GameController._instance.IsPlantWet);
    }
    public void SaveDataFromGameControl()
    {
        // you dont need to save data except save data when exiting game and saving data when checkpoint
    }

    public void NextLevel()
    {
    
    }

    public void OnForeSayDone()
    {
        // start game control logic
        StartCoroutine(MainHandle());
    }

    IEnumerator MainHandle()
    {
        // Reveals the scene by fading out the black cover over 1 s, registers the close-up related
        // listeners, then ends after one frame.
        MyColorFadeOut(AllBlack, 1f);
        MyEventManager.StartListening("blackbg", OnBlackBg); // to turnoff raycast of blackbg
        MyEventManager.StartListening("SelectedItemClicked", OnSelectedItemClicked); // select item to close up
        MyEventManager.StartListening("ItemTextDone", TalkDone); // if talkdone => surpress selection of item
        yield return null;
    }

    private void OnPlantEvent()
    {
        if (state != GameState.Explore) return; // if is closeup state  => surpress control
        if (IsWaitingTalk) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("Plant");
    }

    public void PlantGetWet()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_Water);
        MyColorFadeIn(PlantWet, 1f);
        GameController._instance.IsPlantWet = true;
        // The flag is set before CheckAllHouseWorkDone so that the check sees the plant as done.
        GameController._instance.CheckAllHouseWorkDone();
        mainflow.SetBooleanVariable("IsPlantWet", GameController._instance.IsPlantWet);
    }

    private void OnClothHangingEvent()
    {
        if (state != GameState.Explore) return; // if is closeup state  => surpress control
        if (IsWaitingTalk) return;
        // Once clean clothes have been obtained, clicks on the hanging clothes are ignored.
        if (GameController._instance.Itemlist_IsHaveOnce(MyItem.ItemIdType.CleanClothes)) return;
        IsWaitingTalk = true;
        mainflow.ExecuteBlock("ClothHanging");
    }

    public void GetCleanCloth()
    {
        MyColorFadeOut(ClothHanging, 1f);
        GetItem(MyItem.ItemIdType.CleanClothes);
    }

    private void OnWashingMachineEvent()
    {
        if (state != GameState.Explore) return; // if is closeup state  => surpress control
        if (IsWaitingTalk) return;
        IsWaitingTalk = true;
        // The variables are refreshed right before the block runs, so it sees the current machine
        // state and whether DirtyCloth is the selected item.
        mainflow.SetBooleanVariable("IsWashMachineOn", GameController._instance.IsWashMachineWorking);
        mainflow.SetBooleanVariable("IsWashMachineFirst", GameController._instance.IsWashMachineFirst);
        mainflow.SetBooleanVariable("IsDirtyCloth", GameController._instance.Itemlist_IsSelecting(MyItem.ItemIdType.DirtyCloth));
        mainflow.ExecuteBlock("WashingMachine");
    }

    public void GetPassWordPaper()
    {
        GetItem(MyItem.ItemIdType.PassWordPaper);
    }

    public void OnWashMachineOn()
    {
        // Consumes the dirty clothes, marks the machine as working and re-checks chores before
        // starting its sound and animation.
        UseItem(MyItem.ItemIdType.DirtyCloth);
        GameController._instance.IsWashMachineWorking = true;
        GameController._instance.CheckAllHouseWorkDone();
        SetWashMachineState(true);
    }

    private void SetWashMachineState(bool IsOn)
    {
        if (IsOn)
        {
            WashMachineSE.Play();
            WashMachine.GetComponent<Animator>().Play("Work");
            // Any switch-on, including the restore at Start, marks that the first use is past.
            GameController._instance.IsWashMachineFirst = false;
        }
        else
        {
            WashMachineSE.Stop();
            WashMachine.GetComponent<Animator>().Play("Idle");
        }
    }

    private void OnToBedRoomEvent()
    {
        if (state != GameState.Explore) return; // if is closeup state  => surpress control
        if (IsWaitingTalk) return;
        IsWaitingTalk = true;
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_OpenDoor);
        mainflow.ExecuteBlock("ToBedRoom");
    }

    public void ToBedRoom()
    {
        SceneManager.LoadScene("level3-Day-BedRoom");
    }

    private void OnBlackBg()
    {
        // Acts only in close-up after the talk has ended, i.e. in the frames before
        // ItemCloseUpHandle switches back to Explore.
        if (state == GameState.Explore) return; // if is explore state  => surpress control
        if (IsWaitingTalk) return; // if is in talk => state will change, dont need to do it here
        BlackBg.GetComponent<BoxCollider2D>().enabled = false;
    }

    private void OnSelectedItemClicked()
    {
        if (state != GameState.Explore) return; // if is closeup state  => surpress control
        if (IsWaitingTalk) return;
        StartCoroutine(ItemCloseUpHandle());
    }

    IEnumerator ItemCloseUpHandle()
    {
        // Setting IsWaitingTalk and the close-up state first blocks all other handlers for the
        // whole close-up.
        IsWaitingTalk = true;
        state = GameState.SelectItemCloseUp;
        ItemUI.GetComponent<ItemUIController>().OnItemCloseUpStart();
        BlackBg.SetActive(true);
        MyColorFadeIn(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f); // wait for fade in
        // Waits until TalkDone clears the flag.
        while (IsWaitingTalk == true)
        {
            yield return new WaitForEndOfFrame(); // wait for talk done
        }
        MyColorTo(BlackBg, new Color(1.0f, 1.0f, 1.0f, 0.0f), 0);
        // Two frames let the zero-time tween apply before the object is deactivated, so the next
        // close-up fades it in from transparent.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        BlackBg.SetActive(false);
        state = GameState.Explore;
    }

    IEnumerator EndCloseUpHandle(GameObject obj)
    {
        MyColorFadeOut(obj, 0.2f);
        MyColorFadeOut(BlackBg, 0.2f);
        yield return new WaitForSeconds(0.3f); // wait for fade out
        obj.SetActive(false);
        BlackBg.SetActive(false);
        state = GameState.Explore;
    }

    void GetItem(MyItem.ItemIdType id)
    {
        // The first pickup makes the item bar visible before the item is added.
        if(GameController._instance.IsFirstItem)
        {
            ItemUI.SetActive(true);
        }
        GameController._instance.Itemlist_Add(new MyItem(id, true));
    }

    void UseItem(MyItem.ItemIdType id)
    {
        GameController._instance.Itemlist_Lost(id);
    }

    public void TalkDone()
    {
        // Ends the current interaction; this also releases the wait loop in ItemCloseUpHandle.
        IsWaitingTalk = false;
    }


    void MyColorFadeIn(GameObject obj, float t = 1.0f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }
    void MyColorFadeOut(GameObject obj, float t = 1.0f)
    {
        iTween.ColorTo(obj, new Color(1.0f, 1.0f, 1.0f, 0), t);
    }

    void SetNoColor(GameObject obj)
    {
        // Zero-time update, so the object becomes transparent at once rather than fading.
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0f);
    }

    void MyColorTo(GameObject obj, Color c, float time = 1.0f)
    {
        // Unlike the fade helpers, this uses linear easing; with time 0 the colour is applied in a
        // single step.
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.linear));
    }

    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

/*
 * Drives a scripted phone scene: after OnForeSayDone it animates the phones, waits for the small
 * phone to be clicked, then listens for the yes, no and hidden buttons. Yes or No runs the Advice
 * flowchart block and ignores further presses until TalkDone; the hidden button plays a fade
 * sequence, saves an ending and returns to Title. Pause and resume go through the option panel,
 * which freezes the say dialog when shown and hides the menu dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class LevelController_Redo : MonoBehaviour {

    Fungus.Flowchart mainflow;

    GameObject OptionUI;
    GameObject menudialog;
    GameObject saydialog;

    Vector3 OptionUIOriginalPos;

    bool m_MenuDialogState;

    /// <summary>
    /// While false, OnGamePause and OnGameStart return at once; SetOptionUICanControl sets it back.
    /// </summary>
    bool IsOptionUICanControl = true;

    public GameObject allBlack;
    public GameObject allBlack2;
    public GameObject IphoneXSmall;
    public GameObject Iphone7Big;
    public GameObject Iphone7Small;
    public GameObject CamDownPos;
    public GameObject Ip7Pos;

    public GameObject EndTitle;
   
    /// <summary>
    /// Looks up the flowchart and UI objects by scene name; OptionUI is the first child of
    /// OptionUIObj. Start runs this first, since pause and resume use these fields.
    /// </summary>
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
        if(!IsOptionUICanControl)
        {
            return;
        }
         
        GameController._instance.IsGamePaused = true;
        // The sliders are refreshed from GameController before the panel is shown.
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Fungus.Writer>().Paused = true;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = false;
        }
        // Remembered so OnGameStart restores the menu dialog to how it was.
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
        if(!IsOptionUICanControl)
        {
            return;
        }  
     
        if (saydialog.activeSelf)
        {
            saydialog.GetComponent<Fungus.Writer>().Paused = false;
            saydialog.GetComponent<Fungus.DialogInput>().enabled = true;
        }
        GameController._instance.IsGamePaused = false;

        menudialog.SetActive(m_MenuDialogState);
        // Resuming also re-enables the flowchart component.
        mainflow.enabled = true;

        OptionUI.SetActive(false);

    }

    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    // Use this for initialization
    void Start () {
        DeafualtStartHandle();
        // Both start transparent so MyColorFadeIn can fade them in later.
        SetNoColor(IphoneXSmall);
        SetNoColor(EndTitle);

    }
	
	// Update is called once per frame
	void Update () {

		
	}

    public void LoadDataFromGameControl()
    {

    }


    public void SaveDataFromGameControl()
    {

    }
    public void OnForeSayDone()
    {

        StartCoroutine(MainHandle());
    }


    IEnumerator MainHandle()
    {
        Camera.main.transform.position = CamDownPos.transform.position;
        Iphone7Small.GetComponent<PhoneMoveInCircle>().StartMove();
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_PhoneVibration, true);

        iTween.ColorTo(allBlack, new Color(1, 1, 1, 0), 5);

        // Registered before the wait so the click event can clear IsWaitingClick.
        MyEventManager.StartListening("Iphone7s_small", OnPlayerClick);

        yield return StartCoroutine(WaitForClick());

        // Ends the looping vibration started with PlaySE(..., true).
        MySEController._instance.StopSE();// PhoneVibrationHandle
        Iphone7Small.GetComponent<PhoneMoveInCircle>().StopMove();
        MyColorFadeIn(IphoneXSmall);
        MyColorFadeOut(Iphone7Small);
        
        yield return new WaitForSeconds(1);
        // Starts after the one-second cross-fade and slides the big phone to Ip7Pos in one second
        // at constant speed.
        iTween.MoveTo(Iphone7Big, iTween.Hash("position", Ip7Pos.transform.position, "time", 1f, "easetype", iTween.EaseType.linear));

        // These listeners exist only from here on, so the buttons do nothing earlier in the scene.
        MyEventManager.StartListening("YesButton", OnYesOrNoButtonPressed);
        MyEventManager.StartListening("NoButton", OnYesOrNoButtonPressed);

        MyEventManager.StartListening("HiddenButton", OnHiddenButton);
      

    }

    void OnHiddenButton()
    {
        // Ignored while the click wait or an Advice talk is pending.
        if (IsWaitingClick || IsWaitingTalk)
        {
            return;
        }

        StartCoroutine(HiddenButtonHandler());
    }

    /// <summary>
    /// Timeline: black cover at 0 s, title fades in at 3 s and out at 6 s, ending saved at 10 s,
    /// then Title loads.
    /// </summary>
    IEnumerator HiddenButtonHandler()
    {
        MySEController._instance.PlaySE(MySEController.AudioKey.Level31_LockMobile, false);

        allBlack2.SetActive(true);
        yield return new WaitForSeconds(3);
        MyColorFadeIn(EndTitle);


        yield return new WaitForSeconds(3);

        MyColorFadeOut(EndTitle);

        yield return new WaitForSeconds(4);

        GameController._instance.Chapter3_Ending[0] = true;
        GameController._instance.SaveEndingData();
        GameController._instance.SaveDataToDisk();

        GameController._instance.UnLockAlbum(3, 8);
        GameController._instance.UnLockAlbum(3, 9);

        SceneManager.LoadScene("Title");
    }

  

    void OnYesOrNoButtonPressed()
    {
        // Dropped while a talk is pending, so repeated presses do not run Advice twice.
        if(IsWaitingClick || IsWaitingTalk)
        {
            return;
        }

        StartCoroutine(ButtonPressedHandler());

    }
    /// <summary>
    /// IsWaitingTalk stays true until TalkDone clears it, which keeps both button handlers and the
    /// hidden button inert meanwhile.
    /// </summary>
    IEnumerator ButtonPressedHandler()
    {
        IsWaitingTalk = true;

        mainflow.ExecuteBlock("Advice");

        while(IsWaitingTalk)
        {
            yield return new WaitForEndOfFrame();
        }
    }


    void MyColorFadeIn(GameObject obj,float t = 1)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }

    void MyColorFadeOut(GameObject obj, float t = 1)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }

    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0);
    }

    bool IsWaitingClick = false;
    /// <summary>
    /// Handler for the Iphone7s_small event; clearing the flag ends WaitForClick at its next frame
    /// check.
    /// </summary>
    void OnPlayerClick()
    {
        IsWaitingClick = false;

    }

    /// <summary>
    /// Sets the flag and polls it once per frame until OnPlayerClick clears it.
    /// </summary>
    IEnumerator WaitForClick()
    {
        IsWaitingClick = true;

        while (true)
        {
            if (!IsWaitingClick)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

    }

    bool IsWaitingTalk = false;
    IEnumerator WaitForTalk()
    {
        IsWaitingTalk=true;

        while (true)
        {
            if(!IsWaitingTalk)
            {
                break;
            }

            yield return new WaitForEndOfFrame();
        }

    }
    /// <summary>
    /// Releases the wait in ButtonPressedHandler and lets the button handlers respond again.
    /// </summary>
    public void TalkDone()
    {
        IsWaitingTalk=false;
    }
    void MyColorTo(GameObject obj,Color c,float time=1)
    {
        iTween.ColorTo(obj, iTween.Hash("color",c,"time",time,"easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Copies LanguageManager's current language into the flowchart's Language string variable.
    /// </summary>
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);

    }
}

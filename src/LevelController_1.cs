/*
 * Runs one level scene from a Fungus Flowchart on the same GameObject, which calls the public
 * methods here as the story advances; scene buttons call the rest. A hidden-object click counts
 * only after the flowchart has called IsReadyBeClicked and before any click has been taken. A
 * counted click runs the "Success" block and cross-fades two girl sprites. Pause and resume share
 * m_MenuDialogState, so the choice menu is hidden while the option panel is open and restored
 * afterward. Both read and write the pause flag on the GameController singleton.
 */
using UnityEngine;
using Fungus;
using UnityEngine.SceneManagement;

public class LevelController_1 : MonoBehaviour
{

    private Flowchart mainflow;

    /// <summary>
    /// IsCanBeClicked opens the hidden-object click once the flowchart signals readiness.
    /// IsAlreadyBeClicked closes it for the rest of the scene, whether the click itself sets it or
    /// OnMenuBeClicked does.
    /// </summary>
    private bool IsCanBeClicked;
    private bool IsAlreadyBeClicked;

    public GameObject OptionUI;
    public GameObject Teammate;
    public GameObject GirlPainting;
    public GameObject GirlSmiling;
    private Vector3 OptionUIOriginalPos;


    public GameObject menudialog;
    public GameObject saydialog;
    private bool m_MenuDialogState;
    private bool IsOptionUICanControl = true;
    // Use this for initialization
    void Awake()
    {
        // Zero duration makes the smiling sprite transparent at once, so only the painting pose
        // shows until a counted click fades it in.
        iTween.ColorUpdate(GirlSmiling, new Color(1, 1, 1, 0), 0);
    }
    void Start()
    {
        mainflow = GetComponent<Flowchart>();
        OptionUIOriginalPos = OptionUI.transform.position;
    }


    /*Flow chart Funcion*/
    //IsReadyClicked
    public void IsReadyBeClicked()
    {
        IsCanBeClicked = true;
    }

    //MenuBeClicked
    public void OnMenuBeClicked()
    {
        IsAlreadyBeClicked = true;
    }


    /*Button about function*/
    public void OnHidenObjClicked()
    {
        // Because the click sets IsAlreadyBeClicked, the success block and the fades run at most
        // once per scene load. Choosing the menu first blocks the hidden click in the same way.
        if (IsAlreadyBeClicked || GameController._instance.IsGamePaused)
        {
            return;
        }
        if (IsCanBeClicked )
        {
            Debug.Log("IsReadyBeClicked");
            IsAlreadyBeClicked = true;
            mainflow.ExecuteBlock("Success");
          
            // Both fades take one second and run together, so the painting pose fades out while
            // the smiling pose fades in.
            iTween.ColorTo(GirlPainting, new Color(1, 1, 1, 0), 1f);
            iTween.ColorTo(GirlSmiling, new Color(1, 1, 1, 1), 1f);



        }

    }
    /*Data handling function*/
    public void LoadDataFromGameControl()
    {

    }

    public void SaveDataFromGameControl()
    {
        // Copies the flowchart's "IsSuccess" boolean into the shared GameController so that later
        // scenes can read this chapter's result.
        GameController._instance.IsChapter1_Success = mainflow.GetBooleanVariable("IsSuccess");

    }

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
        // Records whether the choice menu was showing, so OnGameStart restores that exact state
        // instead of always showing it.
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
        // Restores the menu visibility that OnGamePause saved.
        menudialog.SetActive(m_MenuDialogState);
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }


    /*GirlTeammates Function*/
    public void GirlsTeammatesLeave()
    {
        iTween.ColorTo(Teammate, new Color(1, 1, 1, 0), 1);
        MySEController._instance.PlaySE(MySEController.AudioKey.Level1_Step, false);
    }
    /*For some skipping function in fungus*/
    public void BackToTitle()
    {
        // Clears the shared pause flag before leaving, so a paused state set through the option
        // panel is not left on the controller.
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    public void NextLevel()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("level2");
    }

    public void LocalazationHandle()
    {
        // Passes the current language into the flowchart's "Language" string variable so its
        // blocks can branch on it.
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
       
    }
}

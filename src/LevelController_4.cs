/*
 * Runs a level scene whose subtitle block scrolls upward during unpaused frames and whose girl
 * sprites cross-fade when the flowchart calls for it. Awake hides two sprites, shows the title
 * object that matches chapter 2's movie result, and derives a constant scroll speed. Update moves
 * the subtitle toward its end position at that speed. LoadDataFromGameControl feeds earlier
 * chapter results into the flowchart. SaveDataFromGameControl reads this chapter's result back and
 * unlocks an album entry when both this chapter and chapter 2 succeeded.
 */
using UnityEngine;
using Fungus;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class LevelController_4 : MonoBehaviour {


    private Flowchart mainflow;
 
    private bool IsCanBeClicked;
    private bool IsAlreadyBeClicked;

    public GameObject OptionUI;
    private bool IsOptionUICanControl = true;

    public GameObject GirlBack;
    public GameObject GirlSide;
    public GameObject GirlSmile;

    private Vector3 OptionUIOriginalPos;


    public GameObject menudialog;
    public GameObject saydialog;
    private bool m_MenuDialogState;

    public GameObject subtitleContent;
    /// <summary>
    /// Target local Y for the subtitle block. Together with SubTitleMoveTime in seconds, the block
    /// reaches it after about 60 seconds of unpaused play.
    /// </summary>
    private float SubTitleContentFinalPos = 1118F;
    private float SubTitleMoveTime = 60F;
    private float SubTitleMoveSpeed;

    public GameObject Title_RightMovie;
    public GameObject Title_WrongMovie;

    /// <summary>
    /// Declared but not read anywhere in this class.
    /// </summary>
    private int GirlHappyLevel;
    // Use this for initialization
    private void Awake()
    {
        iTween.ColorUpdate(GirlSide, new Color(1, 1, 1, 0), 0);
        iTween.ColorUpdate(GirlSmile, new Color(1, 1, 1, 0), 0);
        // Speed is distance over time, measured from the block's starting local Y. For example, a
        // start of -682 gives (1118 - (-682)) / 60 = 30 units per second. This runs in Awake, so
        // subtitleContent must already be assigned in the inspector.
        SubTitleMoveSpeed = (SubTitleContentFinalPos - subtitleContent.transform.localPosition.y) / SubTitleMoveTime;

        // Exactly one of the two title objects stays active, chosen by whether chapter 2's movie
        // choice succeeded.
        if (GameController._instance.IsChapter2_Movie_Success)
        {
            Title_RightMovie.SetActive(true);
            Title_WrongMovie.SetActive(false);
        } else
        {
            Title_RightMovie.SetActive(false);
            Title_WrongMovie.SetActive(true);
        }

    }
    void Start()
    {
        mainflow = GetComponent<Flowchart>();
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    private void Update()
    {
        // Skipping the move while paused freezes the scroll under the option panel. Multiplying by
        // deltaTime keeps the speed independent of frame rate.
        if (!GameController._instance.IsGamePaused)
        {
            // MoveTowards never passes SubTitleContentFinalPos, so once the block arrives it stays
            // there.
            float y = Mathf.MoveTowards(subtitleContent.transform.localPosition.y, SubTitleContentFinalPos, Time.deltaTime * SubTitleMoveSpeed);
            // Vector3 is a struct, so the position is copied, changed and assigned back;
            // localPosition.y cannot be set directly.
            Vector3 transformpos = subtitleContent.transform.localPosition;
            transformpos.y = y;
            subtitleContent.transform.localPosition = transformpos;
        }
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

   
    /*Data handling function*/
    public void LoadDataFromGameControl()
    {
        // Passes the chapter 3 count and the chapter 2 movie result into flowchart variables so
        // its blocks can branch on them.
        mainflow.SetIntegerVariable("Int_Resturant_Num", GameController._instance.Int_Chapter3_Resturant_Found);
        mainflow.SetBooleanVariable("Is_Movie_Right", GameController._instance.IsChapter2_Movie_Success);

    }

    public void SaveDataFromGameControl()
    {
        // Writes this chapter's result from the flowchart's "Is_Resturant_Right" variable into the
        // shared controller.
        GameController._instance.IsChapter4_Food_Success = mainflow.GetBooleanVariable("Is_Resturant_Right");

        // Reads the flag written just above, so the unlock depends on this play's result together
        // with the stored chapter 2 result.
        if (GameController._instance.IsChapter2_Movie_Success  && GameController._instance.IsChapter4_Food_Success )
        {
            GameController._instance.UnLockAlbum(1, 4);//awake
        }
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
        // Saved so OnGameStart can restore the menu as it was.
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
        menudialog.SetActive(m_MenuDialogState);
        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }


    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    public void NextLevel()
    {
        SceneManager.LoadScene("level5");
    }


   /// <summary>
   /// Fades the back pose out and the side pose in over one second, and snaps the smile invisible
   /// at once in case it was showing.
   /// </summary>
   public void SetGirlTurn()
    {
        iTween.ColorTo(GirlBack, new Color(1, 1, 1, 0), 1);
        iTween.ColorTo(GirlSide, new Color(1, 1, 1, 1), 1);
        iTween.ColorUpdate(GirlSmile, new Color(1, 1, 1, 0), 0);
    }

    /// <summary>
    /// Snaps the back pose invisible, then fades the side pose out while the smile fades in over
    /// one second.
    /// </summary>
    public void SetGirlSmile()
    {
        iTween.ColorUpdate(GirlBack, new Color(1, 1, 1, 0), 0);
        iTween.ColorTo(GirlSide, new Color(1, 1, 1, 0), 1);
        iTween.ColorTo(GirlSmile, new Color(1, 1, 1, 1), 1);
    }

    public void LocalazationHandle()
    {
        // Passes the current language into the flowchart's "Language" variable.
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);

    }
}

/*
 * Decides and presents the game's ending from chapter results held on the GameController
 * singleton, then records it. SetFlowChartData scores the chapters through JudgeEnding and copies
 * each chapter flag into the flowchart. It then sets the IsPE and IsGE variables and picks the
 * letter background sprite. The Ending field it leaves set is read again by SaveData, so NextLevel
 * must run after SetFlowChartData. NextLevel unlocks album entries for that ending, saves ending
 * and general data to disk, and returns to the title scene.
 */
using UnityEngine;
using Fungus;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelController_10 : MonoBehaviour {
    private Flowchart mainflow;


    public GameObject OptionUI;
    private bool IsOptionUICanControl = true;
    private Vector3 OptionUIOriginalPos;


    public GameObject menudialog;
    public GameObject saydialog;
    private bool m_MenuDialogState;
    /// <summary>
    /// Only the bad ending uses LetterBG_BE; the good and perfect endings both show LetterBG_GE.
    /// </summary>
    public Sprite LetterBG_BE;
    public Sprite LetterBG_GE;
    public Image LetterBG;
    public enum EndingType
    {
        BE, GE, PE
    }

    /// <summary>
    /// Set only by JudgeEnding. Until then it holds the enum default, BE.
    /// </summary>
    private EndingType Ending;

    void Start () {
        mainflow = GetComponent<Flowchart>();
    }
	
    /// <summary>
    /// Must be called before NextLevel, because this is where Ending gets its value through
    /// JudgeEnding.
    /// </summary>
    public void SetFlowChartData()
    {
        JudgeEnding();

        // Fetches the Flowchart here as well, since this can be called while mainflow is still
        // null, before Start has assigned it.
        if (mainflow == null)
        {
            mainflow = GetComponent<Flowchart>();
        }
        mainflow.SetBooleanVariable("IsMovie_Success", GameController._instance.IsChapter2_Movie_Success);
        mainflow.SetBooleanVariable("IsHoldHand_Success", GameController._instance.IsChapter5_HoldHand_Success);
        mainflow.SetBooleanVariable("IsChapter1_Success", GameController._instance.IsChapter1_Success);
        mainflow.SetBooleanVariable("IsArgue_Success", GameController._instance.IsChapter7_Argue_Success);
        mainflow.SetBooleanVariable("IsBalance_Success", GameController._instance.IsChapter9_Contain_Success);
        mainflow.SetBooleanVariable("IsResturant_Success", GameController._instance.IsChapter4_Food_Success);
        mainflow.SetBooleanVariable("IsCommon_Success", GameController._instance.IsChapter6_Common_Success);
        mainflow.SetBooleanVariable("IsListen_Success", GameController._instance.IsChapter8_Listen_Success);

        // Both IsPE and IsGE are written in every case, so at most one of them is true and earlier
        // values are never left behind.
        switch (Ending)
        {
            case EndingType.BE:
                mainflow.SetBooleanVariable("IsPE", false);
                mainflow.SetBooleanVariable("IsGE", false);
                LetterBG.sprite = LetterBG_BE;
                break;
            case EndingType.GE:
                mainflow.SetBooleanVariable("IsPE", false);
                mainflow.SetBooleanVariable("IsGE", true);
                LetterBG.sprite = LetterBG_GE;
                break;
            case EndingType.PE:
                mainflow.SetBooleanVariable("IsPE", true);
                mainflow.SetBooleanVariable("IsGE", false);
                LetterBG.sprite = LetterBG_GE;
                break;
            default:
                break;
        }

    }

    /*Data handling function*/
    public void LoadDataFromGameControl()
    {
        
    }

    /// <summary>
    /// Weights the chapters: chapters 1, 2 and 4 add 1 each, chapters 5, 6 and 8 add 2, and
    /// chapters 7 and 9 add 3, for a maximum of 15. For example, success in chapters 1, 2, 4 and 6
    /// gives 1+1+1+2 = 5, which is BE. Adding chapter 7 gives 8, which is GE. Every chapter
    /// succeeding gives 15, which is PE.
    /// </summary>
    private void JudgeEnding()
    {
        int score = 0;
        int GoodEndingTotalScore = 8;
        int PerfectEndingTotalScore = 15;
        score = 0;
        if (GameController._instance.IsChapter1_Success)
        {
            score += 1;
        }
        if (GameController._instance.IsChapter2_Movie_Success)
        {
            score += 1;
        }
        if (GameController._instance.IsChapter4_Food_Success)
        {
            score += 1;
        }
        if (GameController._instance.IsChapter5_HoldHand_Success)
        {
            score += 2;
        }
        if (GameController._instance.IsChapter6_Common_Success)
        {
            score += 2;
        }
        if (GameController._instance.IsChapter7_Argue_Success)
        {
            score += 3;
        }
        if (GameController._instance.IsChapter8_Listen_Success)
        {
            score += 2;
        }
        if (GameController._instance.IsChapter9_Contain_Success)
        {
            score += 3;
        }

        // The perfect threshold is tested first, because any score of 15 would also pass the
        // 8-point test.
        if (score >= PerfectEndingTotalScore)
        {
            Ending = EndingType.PE;
        }
        else if (score >= GoodEndingTotalScore)
        {
            Ending = EndingType.GE;
        } else
        {
            Ending = EndingType.BE;
        }
    }

    private void SaveData()
    {
        // Runs for every ending. The switch below adds the entries specific to the ending that
        // JudgeEnding chose.
        GameController._instance.UnLockAlbum(1, 14);//CG22 lock


        switch (Ending)
        {
            case EndingType.BE:
                GameController._instance.IsBE = true;
                // Slots 0, 1 and 2 of Chapter1_Ending stand for BE, GE and PE in this switch, so
                // each ending reached stays marked alongside earlier ones.
                GameController._instance.Chapter1_Ending[0] = true;
                GameController._instance.UnLockAlbum(1, 15);//CG23 lock
                break;
            case EndingType.GE:
                GameController._instance.IsGE = true;
                GameController._instance.Chapter1_Ending[1] = true;
                GameController._instance.UnLockAlbum(1, 16);//CG24 lock
                break;
            case EndingType.PE:
                GameController._instance.IsPE = true;
                GameController._instance.Chapter1_Ending[2] = true;
                GameController._instance.UnLockAlbum(1, 17);//CG25 lock
                GameController._instance.UnLockAlbum(1, 18);//CG26 lock
                break;
            default:
                break;
        }

        // Ending data is stored first, then everything is written to disk, and both happen before
        // NextLevel changes the scene.
        GameController._instance.SaveEndingData();

        GameController._instance.SaveDataToDisk();

    }
    public void NextLevel()
    {
        // Saves before loading the title scene. SaveData relies on the Ending that
        // SetFlowChartData computed earlier.
        SaveData();

        SceneManager.LoadScene("Title");
    }

    /*For optionUI*/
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
        // Saved so OnGameStart can restore the menu exactly as it was.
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

    /*For some skipping function in fungus*/
    public void BackToTitle()
    {
        // Unlike NextLevel, this leaves without calling SaveData, so the ending is not recorded.
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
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

    public void LocalazationHandle()
    {
        // Passes the current language into the flowchart's "Language" variable for block
        // branching.
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);

    }
}

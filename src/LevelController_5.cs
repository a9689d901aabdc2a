/*
 * Runs one level scene: while the pointer is over a hidden object the boy's hand tilts toward -2
 * degrees and eases back to 0 when it leaves. Once IsReadyBeClicked has been called, a click on
 * the hidden object runs the Flowchart's "Success" block and starts a timed sequence that ends in
 * "EndBlock". IsAlreadyBeClicked is shared by the menu and hidden-object paths, so either one
 * freezes the hand and blocks later success. Pause and resume open and close the option UI, pause
 * the writer and restore the menu dialog's visibility. Saving copies the flowchart's result into
 * GameController and unlocks album entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fungus;

public class LevelController_5: MonoBehaviour
{
    Flowchart mainflow;

    bool IsCanBeClicked;
    bool IsAlreadyBeClicked;


    public GameObject OptionUI;
    Vector3 OptionUIOriginalPos;

    public GameObject menudialog;
    public GameObject saydialog;

    public GameObject HandBackGround, Hand, Boy_Hand;

    void Awake()
    {
        // A duration of zero makes both objects fully transparent at once, so the ColorTo white
        // calls in EndLevelHandle fade them in from nothing.
        iTween.ColorUpdate(HandBackGround, new Color(1, 1, 1, 0), 0);
        iTween.ColorUpdate(Hand, new Color(1, 1, 1, 0), 0);
    }


    // Start is called before the first frame update
    void Start()
    {
        mainflow = GetComponent<Flowchart>();
        this.OptionUIOriginalPos = OptionUI.transform.position;
        // Album entry (1, 5) is unlocked every time this level starts, whatever the outcome.
        GameController._instance.UnLockAlbum(1, 5);
    }

    bool IsMouseOnHidden;
    // Update is called once per frame
    void Update()
    {
        // After a menu choice or a successful click the hand stays at whatever rotation it had
        // reached.
        if (IsAlreadyBeClicked)
        {
            return;
        }


       
        float speed = 4.0f;

        float EndValue;

        if (IsMouseOnHidden)
        {
            EndValue = -2.0f;
        }
        else
        {
            EndValue = 0;
        }


        // RotateTowards turns at most deltaTime*4 degrees per frame, which is 4 degrees per
        // second, so going from 0 to -2 takes about half a second.
        Boy_Hand.transform.localRotation = Quaternion.RotateTowards(Boy_Hand.transform.localRotation, Quaternion.Euler(0.0f, 0.0f, EndValue), Time.deltaTime * speed);

    }

    public void OnMenuBeClicked()
    {
        // The same flag also makes later hidden-object clicks return early.
        IsAlreadyBeClicked = true;
    }

    public void IsReadyBeClicked()
    {
        IsCanBeClicked = true;
    }


    /// <summary>
    /// Clicks that arrive before IsReadyBeClicked are dropped, not queued.
    /// </summary>
    public void OnHidenObjClicked()
    {
        if (IsAlreadyBeClicked)
        {
            return;
        }
        if (IsCanBeClicked)
        {
            mainflow.ExecuteBlock("Success");
            // The flag is set before the coroutine starts, so further clicks during the sequence
            // cannot start it again.
            IsAlreadyBeClicked = true;
                StartCoroutine(EndLevelHandle());
        }
    }


    /// <summary>
    /// Timeline: both images fade in over 1s, at 3.5s the hand starts sliding 2 units left over 4s,
    /// and at 5s EndBlock runs while the slide still has 2.5s to go.
    /// </summary>
    IEnumerator EndLevelHandle()
    {
        HandBackGround.SetActive(true);
        Hand.SetActive(true);

        iTween.ColorTo(HandBackGround, Color.white, 1.0f);
        iTween.ColorTo(Hand, Color.white, 1.0f);

        yield return new WaitForSeconds(3.5f);

        iTween.MoveBy(Hand, Vector3.left * 2.0f, 4.0f);


        yield return new WaitForSeconds(1.5f);

        mainflow.ExecuteBlock("EndBlock");


        yield return null;
    }


    public void LoadDataFromGameControl()
    {
    }
    public void SaveDataFromGameControl()
    {
        // Album entry (1, 6) is unlocked only when the flowchart's "IsSucess" variable is true.
        GameController._instance.IsChapter5_HoldHand_Success = mainflow.GetBooleanVariable("IsSucess");
        if (GameController._instance.IsChapter5_HoldHand_Success) {
            GameController._instance.UnLockAlbum(1, 6);
        }
    }

    public void BackToTitle()
    {
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }
    public void NextLevel()
    {
        SceneManager.LoadScene("level6");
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
        // The menu's visibility is saved before hiding it so OnGameStart can restore it exactly.
        m_MenuDialogState = menudialog.activeSelf;
        menudialog.SetActive(false);
    }
    bool IsOptionUICanControl = true;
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
        // The Flowchart component is re-enabled on resume.
        mainflow.enabled = true;

        OptionUI.SetActive(false);
    }

    bool m_MenuDialogState;

    public void MouseEnterHidden()
    {
        IsMouseOnHidden = true;
    }

    public void MouseExitHidden()
    {
        IsMouseOnHidden = false;
    }

    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

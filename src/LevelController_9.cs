/*
 * Runs a level in which the Crashes objects become clickable once IsReadyBeClicked enables their
 * colliders. The second accepted click swaps the sitting girl for the standing one, disables every
 * collider and runs the Flowchart's "Success" block. AllCrashDisappear fades the crashes out and
 * plays a sound effect. Pause, resume and save follow the same pattern as the other level
 * controllers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Fungus;

public class LevelController_9 : MonoBehaviour
{
    Flowchart mainflow;

    bool IsCanBeClicked;
    bool IsAlreadyBeClicked;

    public GameObject OptionUI;
    Vector3 OptionUIOriginalPos;

    public GameObject menudialog;
    public GameObject saydialog;
    public GameObject[] Crashes;
    int CrashBeTakenCount;


    public GameObject standgirl, sitgirl;

    void Start()
    {
        // The standing girl starts fully transparent, so the later ColorTo calls fade her in.
        iTween.ColorUpdate(standgirl ,new Color(1, 1, 1, 0), 0);
        mainflow = GetComponent<Flowchart>();
    }


    public void OnMenuBeClicked()
    {
        IsAlreadyBeClicked = true;
    }

    public void IsReadyBeClicked()
    {

        IsCanBeClicked = true;
        // Colliders stay off until this point, so the crashes cannot be clicked earlier.
        foreach (var item in Crashes)
        {
            item.GetComponent<BoxCollider2D>().enabled = true;
        }
    }   

    public void OnHidenObjClicked()
    {
        if (IsAlreadyBeClicked)
        {
            return;
        }
        if (IsCanBeClicked)
        {
            // Every accepted click counts toward the total. The code does not record which crash
            // was clicked, so two clicks on the same object also reach 2.
            CrashBeTakenCount++;
            if (CrashBeTakenCount >= 2)
            {
                IsAlreadyBeClicked = true;
                // The sitting girl fades out while the standing girl is activated and faded in
                // over the same 1s, which makes a crossfade.
                iTween.ColorTo(sitgirl, new Color(1, 1, 1, 0), 1.0f);
                standgirl.SetActive(true);
                iTween.ColorTo(standgirl, new Color(1, 1, 1, 1), 1.0f);
                foreach (var item in Crashes)
                {
                    // Disabling the colliders stops any further clicks after success.
                    item.GetComponent<BoxCollider2D>().enabled = false;
                }
                mainflow.ExecuteBlock("Success");
            }
        }
    }

    public void AllCrashDisappear()
    {
        // The fade to opaque repeats the success fade, so the standing girl ends fully visible
        // even if this runs first.
        iTween.ColorTo(standgirl, new Color(1, 1, 1, 1), 2.0f);
        foreach (var item in Crashes)
        {
            iTween.ColorTo(item, Color.clear, 2.0f);
        }
        MySEController._instance.PlaySE(MySEController.AudioKey.Level9_SaoDi, false);
    }


    public void LoadDataFromGameControl()
    {
    }
    public void SaveDataFromGameControl()
    {
        // Album entry (1, 13) is unlocked only when "IsSucess" is true.
        GameController._instance.IsChapter9_Contain_Success = mainflow.GetBooleanVariable("IsSucess");
        if (GameController._instance.IsChapter9_Contain_Success) {
            GameController._instance.UnLockAlbum(1, 13);
        }
    }
    public void NextLevel()
    {
        SceneManager.LoadScene("level10");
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
        // The menu dialog's visibility is kept so that resuming restores it.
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

    public void BackToTitle()
    {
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
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }

    bool m_MenuDialogState;
}

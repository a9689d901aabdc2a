/*
 * Plays chapter 3's ending: the ending song starts with a three-second fade, the localized credits
 * scroll, lyric lines and pictures fade in on a timetable measured from MusicStartTime, and near
 * the song's end a poem and end screen appear before progress is saved and the title scene loads.
 * Update advances the timetable each frame through SongLineHandle and PictureHandle, whose
 * counters only move forward, until LastProcess sets IsEndGame. Start must run LocalizationHandle
 * before StaffContent or PoemContent are used, since those two fields are only chosen there.
 */
using System.Collections;
using UnityEngine;
using Fungus;
using UnityEngine.SceneManagement;

public class LevelController_3_ED : MonoBehaviour
{
    private Flowchart mainflow;
    private GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;

    private GameObject menudialog;
    private GameObject saydialog;
    private bool m_MenuDialogState;

    //-----------------
    private bool IsOptionUICanControl = true;
    public GameObject AllBlack;
    private bool IsWaitingTalk;
    /// <summary>
    /// SongLines[i] fades in at SongLineTiming[i] seconds after MusicStartTime.
    /// </summary>
    public GameObject[] SongLines;
    public GameObject[] PictureContent;
    private GameObject StaffContent;
    public GameObject StaffContent_sch;
    public GameObject StaffContent_tch;
    public GameObject StaffContent_jp;
    public GameObject StaffContent_en;
    public GameObject PoemContent_sch;
    public GameObject PoemContent_tch;
    public GameObject PoemContent_jp;
    public GameObject PoemContent_en;
    private GameObject PoemContent;
    public GameObject EndContent;
    public AudioClip EndingSong;
    private int SoneLineNum;
    private int PictureNum;
    public Material Material_FadeIn;
    public Material Material_FadeOut;
    /// <summary>
    /// Indices into SongLineTiming, not seconds: picture n appears with lyric line
    /// PictureChangeTiming[n], so picture 0 comes at SongLineTiming[2] = 28 s and picture 1 at
    /// SongLineTiming[4] = 48.5 s.
    /// </summary>
    private int[] PictureChangeTiming = new int[] { 2, 4, 5, 7, 9, 12, 15, 17, 20, 23, 26, 28, 31, 34 };
    /// <summary>
    /// Seconds after MusicStartTime at which each lyric line fades in, in ascending order.
    /// </summary>
    private float[] SongLineTiming = new float[] { 20f, 24f, 28f, 37.5f, 48.5f, 56f, 60f, 65f, 69f, 74f, 79f, 84f, 93f, 98f, 102f, 110f, 121.5f, 129f, 133f, 138f, 147f, 152f, 158f, 166f, 171f, 175f, 184f, 194f, 202f, 206.5f, 211f, 221f, 225f, 230f, 239f, 243.5f, 248f, 252.5f, 261f };
    private float MusicStartTime;
    /// <summary>
    /// Set when LastProcess starts; Update then stops, so the ending sequence is started only once.
    /// </summary>
    private bool IsEndGame;

    void DeafualtStartHandle()
    {
        mainflow = GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    /// <summary>
    /// Shows the option UI, pausing the say dialog only if it is visible, and records then hides
    /// the menu dialog for OnGameStart to restore.
    /// </summary>
    public void OnGamePause()
    {
        if (IsOptionUICanControl == false)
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
    /// Restores what OnGamePause changed; without an earlier pause the menu dialog is hidden,
    /// because m_MenuDialogState starts false.
    /// </summary>
    public void OnGameStart()
    {
        if (IsOptionUICanControl == false)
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

    void Start()
    {
        float m_FadeTime = 3f;
        DeafualtStartHandle();
        LocalizationHandle();
        //---------------------
        Fungus.FungusManager.Instance.MusicManager.PlayMusic(EndingSong, false, m_FadeTime, 0f);
        // The credits scroll linearly to y = 65 over the song length minus 10 s, timed from Start
        // rather than from MusicStartTime.
        iTween.MoveTo(StaffContent, iTween.Hash("y", 65f, "time", EndingSong.length - 10f, "easetype", iTween.EaseType.linear));
        // The timetable clock: with Start at Time.time = 1 s, MusicStartTime = 1 + 3 - 0.5 = 3.5
        // s, so the first lyric cue at 20 s shows at 23.5 s.
        MusicStartTime = Time.time + m_FadeTime - 0.5f;
        MyColorFadeOut(AllBlack, 0.3f);

        foreach (GameObject g in SongLines)
        {
            SetNoColor(g);
        }
        foreach (GameObject g in PictureContent)
        {
            SetNoColor(g);
        }
        SetNoColor(EndContent);
        // PoemContent is set only because LocalizationHandle ran above.
        SetNoColor(PoemContent);
        //---------------------
        GameController._instance.SetChapter3MaxLevel(4);
    }

    /// <summary>
    /// Picks the poem and credits for the current language code: "zh-CN", "zh-TW" and "ja" have
    /// their own objects, and any other code uses the _en ones. Only the chosen pair is activated;
    /// the others are left as they are.
    /// </summary>
    private void LocalizationHandle()
    {
        switch (LanguageManager.Instance.language)
        {
            case "zh-CN":
                PoemContent = PoemContent_sch;
                StaffContent = StaffContent_sch;
                PoemContent_sch.SetActive(true);
                StaffContent_sch.SetActive(true);
                break;
            case "zh-TW":
                PoemContent = PoemContent_tch;
                StaffContent = StaffContent_tch;
                PoemContent_tch.SetActive(true);
                StaffContent_tch.SetActive(true);
                break;
            case "ja":
                PoemContent = PoemContent_jp;
                StaffContent = StaffContent_jp;
                PoemContent_jp.SetActive(true);
                StaffContent_jp.SetActive(true);
                break;
            default:
                PoemContent = PoemContent_en;
                StaffContent = StaffContent_en;
                PoemContent_en.SetActive(true);
                StaffContent_en.SetActive(true);
                break;
        }
    }

    void Update()
    {
        if (IsEndGame == true)
        {
            return;
        }
        SongLineHandle();
        PictureHandle();

        // Starts the ending once the clock is within 5 s of the song's length; LastProcess sets
        // IsEndGame before its first yield, so this fires only once.
        if (Time.time - MusicStartTime > EndingSong.length - 5f)
        {
            StartCoroutine(LastProcess());
        }
    }

    /// <summary>
    /// Runs about 31 s: the poem fades in over 2 s, the end content follows after 20 s, full black
    /// after another 8 s, then progress is recorded and saved and the title loads 3 s later.
    /// </summary>
    IEnumerator LastProcess()
    {
        IsEndGame = true;
        MyColorFadeIn(PoemContent, 2f);
        yield return new WaitForSeconds(20f);
        MyColorFadeIn(EndContent, 2f);
        yield return new WaitForSeconds(8f);
        MyColorFadeIn(AllBlack, 2f);
        // The album unlock and ending flag are set before the two save calls.
        GameController._instance.UnLockAlbum(3, 11);
        GameController._instance.Chapter3_Ending[1] = true;
        GameController._instance.SaveEndingData();
        GameController._instance.SaveDataToDisk();

        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("Title");

    }

    /// <summary>
    /// Shows at most one picture per frame once the clock passes its cue; the first fades in alone,
    /// and later ones go through FadeInFadeOutHandle so the previous picture leaves first. It stops
    /// once PictureNum reaches PictureContent.Length.
    /// </summary>
    private void PictureHandle()
    {
        if (PictureNum >= PictureContent.Length)
        {
            return;
        }
        float m_CurrentTime = Time.time - MusicStartTime;
        float m_PictureChangeTime = SongLineTiming[PictureChangeTiming[PictureNum]];
        if (m_CurrentTime > m_PictureChangeTime)
        {
            if (PictureNum < PictureContent.Length)
            {
                if (PictureNum == 0)
                {
                    MyColorSpriteFadeIn(PictureContent[PictureNum], 2f);
                }
                else
                {
                    StartCoroutine(FadeInFadeOutHandle(PictureNum));
                }
            }
            PictureNum++;
        }
    }

    /// <summary>
    /// Fades the previous picture out over 2 s and only then fades the new one in; m_picturenum
    /// must be at least 1.
    /// </summary>
    IEnumerator FadeInFadeOutHandle(int m_picturenum)
    {
        MyColorSpriteFadeOut(PictureContent[m_picturenum - 1], 2f);
        yield return new WaitForSeconds(2f);
        MyColorSpriteFadeIn(PictureContent[m_picturenum], 2f);
    }

    /// <summary>
    /// The counter runs from 0 to SongLines.Length + 1: each cue shows line n and hides line n-1,
    /// and at Length the last line stays 10 s past its cue, so a last cue at 261 s fades at 271 s;
    /// at Length + 1 the method stops.
    /// </summary>
    private void SongLineHandle()
    {
        if (SoneLineNum >= SongLines.Length + 1)
        {
            return;
        }
        float m_CurrentTime = Time.time - MusicStartTime;

        if (SoneLineNum == SongLines.Length)
        {
            if (m_CurrentTime > SongLineTiming[SoneLineNum - 1] + 10f)
            {
                MyColorFadeOut(SongLines[SoneLineNum - 1], 0.3f);
                SoneLineNum++;
            }
            return;
        }

        if (m_CurrentTime > SongLineTiming[SoneLineNum])
        {
            if (SoneLineNum < SongLines.Length)
            {
                MyColorFadeIn(SongLines[SoneLineNum], 0.3f);
                if (SoneLineNum > 0)
                {
                    MyColorFadeOut(SongLines[SoneLineNum - 1], 0.3f);
                }
            }
            SoneLineNum++;
        }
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

    public void OnForeSayDone()
    {
        StartCoroutine(MainHandle());
    }

    /// <summary>
    /// Fades the black cover in over 5 s, passes IsDoubtBefore to the flowchart and runs its "Say"
    /// block after 6 s, just after the fade ends.
    /// </summary>
    IEnumerator MainHandle()
    {
        MyColorFadeIn(AllBlack, 5.0f);
        mainflow.SetBooleanVariable("IsDoubtBefore", GameController._instance.IsDoubtBefore);
        yield return new WaitForSeconds(6f);
        mainflow.ExecuteBlock("Say");
    }

    public void ToTitle()
    {
        SceneManager.LoadScene("Title");
    }

    public void TalkDone()
    {
        IsWaitingTalk = false;
    }

    void MyColorFadeIn(GameObject obj, float t = 0.3f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }

    void MyColorFadeOut(GameObject obj, float t = 0.3f)
    {
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }

    /// <summary>
    /// Gives the sprite its own copy of Material_FadeIn before tweening, so the material change
    /// affects neither the other pictures nor the shared asset; MyColorSpriteFadeOut does the same
    /// with Material_FadeOut.
    /// </summary>
    void MyColorSpriteFadeIn(GameObject obj, float t = 0.3f)
    {
        obj.GetComponent<SpriteRenderer>().material = new Material(Material_FadeIn);
        iTween.ColorTo(obj, new Color(1, 1, 1, 1), t);
    }

    void MyColorSpriteFadeOut(GameObject obj, float t = 0.3f)
    {
        obj.GetComponent<SpriteRenderer>().material = new Material(Material_FadeOut);
        iTween.ColorTo(obj, new Color(1, 1, 1, 0), t);
    }

    /// <summary>
    /// Applies the transparent colour at once, with zero time instead of a tween.
    /// </summary>
    void SetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0f);
    }

    void MyColorTo(GameObject obj, Color c, float time = 1.0f)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Copies the current language code into the flowchart's "Language" string variable for its
    /// blocks to read.
    /// </summary>
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

/*
 * Runs a rhythm level in which the player clicks within a short window around each time in
 * PushButtonTime, counted from when the music starts. Update drives a small state machine:
 * MusicStart arms it, the first click starts the music, and PlayingMusicHandle checks each beat in
 * turn. A miss stops the music and runs a failure talk. Every third miss raises EducationTime,
 * which turns on more help: an auto-play demo with flashes, a guided flashing frame and countdown
 * bubbles. Hitting the last beat plays the kiss, cross-fades the music and runs the success block.
 * A second part pauses and resumes the option menu and the Fungus dialogs.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine;
using Fungus;
using UnityEngine.UI;

public class LevelController_25 : MonoBehaviour {
    Flowchart mainflow;

    GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    GameObject menudialog;
    GameObject saydialog;

    bool m_MenuDialogState;

    bool IsOptionUICanControl = true;

    /// <summary>
    /// Finds the scene's UI by object name. The option panel is the first child of OptionUIObj.
    /// This has to run before OnGamePause or OnGameStart use these fields.
    /// </summary>
    void DeafualtStartHandle() {
        mainflow = this.GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    /// <summary>
    /// Stores whether the menu dialog was showing, so that OnGameStart can restore it. The say
    /// dialog's writer and input are paused only while that dialog is active.
    /// </summary>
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

    /// <summary>
    /// Undoes OnGamePause: it resumes the say dialog if active, restores the saved menu dialog
    /// visibility, re-enables the flowchart and hides the option panel.
    /// </summary>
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
        // Passes this level's number and album arguments to GameController when the scene starts.
        GameController._instance.SetChapter2MaxLevel(5);
        GameController._instance.UnLockAlbum(2, 3);
    }

    public void NextLevel() {
        SceneManager.LoadScene("level2-6");
    }

    public void OnForeSayDone() {
        mainflow.ExecuteBlock("Talk1");
    }

    public void LoadDataFromGameControl() {
        
    }

    public void SaveDataFromGameControl() {
        
    }

    /// <summary>
    /// Update acts only in WaittingPlayerStart, where a click starts the music, and in
    /// PlayingMusic, where beats are checked. Talking leaves all control to the flowchart.
    /// </summary>
    public enum LevelState : int { Talking, WaittingPlayerStart,PlayingMusic }
    LevelState State;

    /// <summary>
    /// Seconds after MusicStartTime at which each press is due, consumed in index order through
    /// PushTimeId.
    /// </summary>
    public float[] PushButtonTime;
    /// <summary>
    /// Half-width of each press window. With MusicStartTime 10 and a beat at 5, the window is open
    /// from 14.6 to 15.4.
    /// </summary>
    float PushTimeGap = 0.4f;
    public AudioSource BgMusic;
    public AudioSource PlayerMusic;
    public AudioSource OriginMusic;
    public GameObject Girl;
    public GameObject Boy;
    public GameObject IndicationFrame;

    public GameObject TeachBubbleCanvas;
    public GameObject TeachBubbleObj;

    bool IsPlayerPlaying;
    bool IsWaitingPlayerInput;
    bool IsAlreadyInput;

    float MusicStartTime;
    int PushTimeId;
    /// <summary>
    /// FailTime counts misses up to three and then resets, and each reset raises EducationTime,
    /// which only grows.
    /// </summary>
    int FailTime;
    int EducationTime;

    /// <summary>
    /// One flag per countdown bubble, so each bubble appears once per beat. They reset when the
    /// next beat is reached or the music restarts.
    /// </summary>
    bool IsTeachDone1;
    bool IsTeachDone2;
    bool IsTeachDone3;

    public void MusicStart() {
        State = LevelState.WaittingPlayerStart;
        Girl.GetComponent<Animator>().Play("PianoReady");
        Boy.GetComponent<Animator>().Play("PianoReady");
    }

    void Update() {
        switch (State) {
            case LevelState.WaittingPlayerStart:
                if (Input.GetMouseButtonDown(0)) {
                    OnPlayerStartMusic();
                }
                break;
            case LevelState.PlayingMusic:
                PlayingMusicHandle();
                break;
            default:
                break;
        }
    }

    void AddTeachBubble(string text) {
        // Passing false to SetParent keeps the bubble's local layout relative to the canvas
        // instead of its world position.
        GameObject bubble = GameObject.Instantiate(TeachBubbleObj);
        bubble.transform.SetParent(TeachBubbleCanvas.transform, false);
        bubble.transform.GetChild(0).GetComponent<Text>().text = text;
    }

    void PlayingMusicHandle() {
        // All five times are derived from the current beat. For a beat due at 15, the window spans
        // 14.6 to 15.4 and the bubbles "3", "2" and "1" appear after 12, 13 and 14.
        float mTimeToBegin = (MusicStartTime + PushButtonTime[PushTimeId]) - PushTimeGap;
        float mTimeToEnd = (MusicStartTime + PushButtonTime[PushTimeId]) + PushTimeGap;

        float mTimeToCount3 = (MusicStartTime + PushButtonTime[PushTimeId]) - 3;
        float mTimeToCount2 = (MusicStartTime + PushButtonTime[PushTimeId]) - 2;
        float mTimeToCount1 = (MusicStartTime + PushButtonTime[PushTimeId]) - 1;

        // The countdown bubbles appear only after five rounds of three misses.
        if (EducationTime >= 5) {
            if (!IsTeachDone1 && Time.time > mTimeToCount3) {
                AddTeachBubble("3");
                IsTeachDone1 = true;
            }
            if (!IsTeachDone2 && Time.time > mTimeToCount2) {
                AddTeachBubble("2");
                IsTeachDone2 = true;
            }
            if (!IsTeachDone3 && Time.time > mTimeToCount1) {
                AddTeachBubble("1");
                IsTeachDone3 = true;
            }
        }

        // The window works in two phases: first wait for it to open, then wait for it to close.
        // Closing without a press counts as a miss. Closing after a press moves to the next beat.
        if (!IsWaitingPlayerInput) {
            if (Time.time > mTimeToBegin) {
                Debug.Log(PushTimeId.ToString() + "start");
                IsWaitingPlayerInput = true;
                IsAlreadyInput = false;
            }
        } else {
            if (Time.time > mTimeToEnd) {
                Debug.Log(PushTimeId.ToString() + "end");

                IsWaitingPlayerInput = false;
                if (!IsAlreadyInput) {
                    InputMissHandle();
                } else {
                    // On the last beat the index is not advanced, because a press on that beat
                    // already switches State to Talking and this handler stops running.
                    if (PushTimeId < PushButtonTime.Length-1) {
                        PushTimeId++;

                        IsTeachDone1 = false;
                        IsTeachDone2 = false;
                        IsTeachDone3 = false;
                    }
                }
            }
        }

        // Every click plays the player's note. A click while no window is open, or a second click
        // in the same window, counts as a miss.
        if (Input.GetMouseButtonDown(0)) {
            PlayerMusic.Play();
            Boy.GetComponent<Animator>().Play("Piano");
            if (IsWaitingPlayerInput && !IsAlreadyInput) {
                IsAlreadyInput = true;
                // A hit on the final beat ends the round as a success, and OnKiss follows two
                // seconds later.
                if (PushTimeId == PushButtonTime.Length - 1) {
                    State = LevelState.Talking;
                    Girl.GetComponent<Animator>().Play("Kiss");
                    Boy.GetComponent<Animator>().SetBool("IsKissed", true);
                    Boy.GetComponent<Animator>().Play("Piano");
                    Invoke("OnKiss", 2);
                }
            } else {
                InputMissHandle();
            }
        }
    }

    /// <summary>
    /// Starts the four-second music cross-fade and the success dialog at the same moment.
    /// </summary>
    void OnKiss() {
        StartCoroutine(MusicVolume(4));
        mainflow.ExecuteBlock("SucessBlock");
    }

    /// <summary>
    /// Linear cross-fade from BgMusic to OriginMusic. With duringtime 4, at t = 1 the volumes are
    /// 0.25 and 0.75. Once t passes 4 they are set to exactly 1 and 0.
    /// </summary>
    IEnumerator MusicVolume(float duringtime) {
        float starttime = Time.time;

        while (true) {
            float t = Time.time - starttime;
            if (t > duringtime) {
                OriginMusic.volume = 1;
                BgMusic.volume = 0;
                break;
            } else {
                OriginMusic.volume = t / duringtime;
                BgMusic.volume = 1 - (t / duringtime);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Stops the backing tracks and hands control back to the flowchart. The first and second
    /// misses run FailTalk1. The third resets the count, adds one to EducationTime and runs
    /// FailTalk2.
    /// </summary>
    void InputMissHandle() {
        BgMusic.Stop();
        OriginMusic.Stop();
        State = LevelState.Talking;
        FailTime++;

        Girl.GetComponent<Animator>().Play("Talk");
        Boy.GetComponent<Animator>().Play("Talk");
        if (FailTime < 3) {
            mainflow.ExecuteBlock("FailTalk1");
        } else {
            FailTime = 0;
            EducationTime++;
            mainflow.ExecuteBlock("FailTalk2");
        }

        StopCoroutine(PlayWhiteFrame());
    }

    public void AutoPlay() {
        StartCoroutine(AutoPlayOnce());
    }

    /// <summary>
    /// Demo that plays the player note at every beat without waiting for input and then runs
    /// FailTalk3. It shares PushTimeId with the live handler, which OnPlayerStartMusic resets to 0.
    /// From EducationTime 2 on, the indication frame is dimly shown and flashes on each beat.
    /// </summary>
    IEnumerator AutoPlayOnce() {
        Girl.GetComponent<Animator>().Play("Piano");
        
        BgMusic.Play();
        PlayerMusic.Play();
        MusicStartTime = Time.time;
        PushTimeId = 0;

        bool IsUseWhiteWhiteFrame = false;

        if (EducationTime >= 2) {
            IsUseWhiteWhiteFrame = true;
        }

        if (IsUseWhiteWhiteFrame) {
            IndicationFrame.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.2f);
        }

        // At most one beat is taken per frame, so beats that fall within the same frame play on
        // following frames.
        while (PushTimeId < PushButtonTime.Length) {
            float mTargetTime = MusicStartTime + PushButtonTime[PushTimeId];
            if (Time.time > mTargetTime) {
                if (IsUseWhiteWhiteFrame) {
                    StartCoroutine(FlashWhiteFrame());
                }
                PlayerMusic.Play();
                PushTimeId++;
            }
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(0.2f);

        if (IsUseWhiteWhiteFrame) {
            IndicationFrame.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        }

        yield return new WaitForSeconds(2);
        Girl.GetComponent<Animator>().Play("Talk");
        Boy.GetComponent<Animator>().Play("Talk");
        mainflow.ExecuteBlock("FailTalk3");
    }

    /// <summary>
    /// Resets every per-round field so a retry starts from beat 0 with no open window and fresh
    /// countdown flags.
    /// </summary>
    void OnPlayerStartMusic() {
        State = LevelState.PlayingMusic;
        Girl.GetComponent<Animator>().Play("Piano");
        Boy.GetComponent<Animator>().Play("Piano");

        BgMusic.Play();
        OriginMusic.Play();
        PlayerMusic.Play();
        MusicStartTime = Time.time;
        PushTimeId = 0;

        IsWaitingPlayerInput = false;

        IsTeachDone1 = false;
        IsTeachDone2 = false;
        IsTeachDone3 = false;

        // From EducationTime 3 on, the frame also flashes during the player's own attempt.
        if (EducationTime >= 3) {
            StartCoroutine(PlayWhiteFrame());
        }
    }

    /// <summary>
    /// Shows the frame at alpha 0.2 and flashes it 0.2 seconds before each beat, so the flash leads
    /// the press window. It stops once State leaves PlayingMusic or the beats run out, and hides
    /// the frame 0.2 seconds later.
    /// </summary>
    IEnumerator PlayWhiteFrame() {
        IndicationFrame.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.2f);
        int mPushId = 0;

        while (State == LevelState.PlayingMusic && mPushId < PushButtonTime.Length) {
            float mTargetTime = MusicStartTime + PushButtonTime[mPushId];
            if (Time.time > mTargetTime - 0.2f) {
                StartCoroutine(FlashWhiteFrame());
                mPushId++;
            }
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.2f);
        IndicationFrame.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Sets the frame fully opaque and then fades it back to its previous alpha over 0.2 seconds.
    /// From an alpha of 0.2 the fade speed is 0.8 / 0.2 = 4 per second.
    /// </summary>
    IEnumerator FlashWhiteFrame() {
        float FadeTime = 0.2f;

        SpriteRenderer sr = IndicationFrame.GetComponent<SpriteRenderer>();
        Color OriginColor = sr.color;
        sr.color = new Color(1, 1, 1, 1);

        float Speed = (1 - OriginColor.a) / FadeTime;

        while (true) {
            float alpha = sr.color.a;
            alpha = Mathf.MoveTowards(alpha, OriginColor.a, Speed * Time.deltaTime);
            sr.color = new Color(1, 1, 1, alpha);
            // The exact comparison ends the loop because MoveTowards returns the target itself on
            // the step that reaches it.
            if (alpha == OriginColor.a) {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Copies the current language into the flowchart's Language string variable so its blocks can
    /// branch on it.
    /// </summary>
    public void LocalazationHandle() {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

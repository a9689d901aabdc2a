/*
 * Runs a level where musical notes fly out in waves and must each be clicked to fill in the girl's
 * silhouette. Start builds a closed path from PathContainer's children and hides two of the three
 * boy sprites. OnForeSayDone picks the success or fail sequence from level 22's result. Both
 * sequences spawn waves of 1, 2, 3 and 3 notes, each waiting until all its notes are clicked.
 * Update raises the outline's alpha by the share of clicked notes. The success path fades in the
 * girl, while the fail path removes her and stops the music before handing control to the
 * flowchart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fungus;

public class LevelController_23 : MonoBehaviour
{
    private Flowchart mainflow;
    private GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;
    private bool IsOptionUICanControl = true;
    private GameObject menudialog;
    private GameObject saydialog;
    private bool m_MenuDialogState;
    //音符
    public GameObject[] Melodies_Original;
    public GameObject PathContainer;
    /// <summary>
    /// The patrol loop for clicked notes, with its first point repeated at the end.
    /// </summary>
    Transform[] MelodyPath;
    /// <summary>
    /// Every note spawned so far, across all waves; it feeds the outline update and the final fade.
    /// </summary>
    List<GameObject> Melodies = new List<GameObject>();
    /// <summary>
    /// Matches the 1 + 2 + 3 + 3 notes spawned, so the outline reaches its final alpha when all are
    /// clicked.
    /// </summary>
    private int NumOfMelody = 9;
    /// <summary>
    /// Maximum change of the outline's alpha per second.
    /// </summary>
    private float GirlColorChangeSpeed = 0.04f;
    private bool IsUpdateGirlOutLine = true;
    /// <summary>
    /// Outline alpha when every note is clicked.
    /// </summary>
    private float girlOutLineFinalAlpha = 0.3f;
    public GameObject MelodiesStartPos;
    public GameObject[] MelodiesEndPoss;
    public GameObject GirlOutLine;
    public GameObject Girl;
    public GameObject Boy_Work;
    public GameObject Boy_Watch;
    public GameObject Boy_Enjoy;
    bool IsFirstTimeMelodyClick = true;

    private void DeafualtStartHandle()
    {
        mainflow = GetComponent<Flowchart>();
        OptionUI = GameObject.Find("OptionUIObj").transform.GetChild(0).gameObject;
        menudialog = GameObject.Find("MenuDialog");
        saydialog = GameObject.Find("SayDialog");
        OptionUIOriginalPos = OptionUI.transform.position;
    }

    public void OnGamePause()
    {
        if (!IsOptionUICanControl) return;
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
        if (!IsOptionUICanControl) return;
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
        GirlOutLine.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0f);
        iTween.ColorUpdate(Girl, new Color(1, 1, 1, 0), 0f);
        DeafualtStartHandle();

        // GetComponentsInChildren includes the container itself, so it is found and removed to
        // leave only the path points.
        List<Transform> pathPoints = new List<Transform>(PathContainer.transform.GetComponentsInChildren<Transform>());
        int selfIndex = 0;
        //消除自己
        for (int i = 0; i < pathPoints.Count; i++)
        {
            if (pathPoints[i].gameObject == PathContainer)
            {
                selfIndex = i;
                break;
            }
        }
        pathPoints.RemoveAt(selfIndex);
        //为了循环
        pathPoints.Add(pathPoints[0]);

        MelodyPath = pathPoints.ToArray();

        //非起始特效全部为透明,看起来就一个人
        MySetNoColor(Boy_Watch);
        // Only Boy_Work is visible at first; the other two are faded in later to switch poses.
        MySetNoColor(Boy_Enjoy);

        GameController._instance.SetChapter2MaxLevel(3);
        GameController._instance.UnLockAlbum(2, 2);

    }

    public Transform[] Getpath()
    {
        return MelodyPath;
    }

    /// <summary>
    /// Only the first clicked note swaps the watching pose for the enjoying pose.
    /// </summary>
    private void OnMelodyClikced()
    {
        if (IsFirstTimeMelodyClick)
        {
            IsFirstTimeMelodyClick = false;
            //这时候工人消失，手开始表演
            MyColorTo(Boy_Watch, new Color(1, 1, 1, 0), 1f);
            MyColorTo(Boy_Enjoy, new Color(1, 1, 1, 1f), 1f);
        }
    }
    /// <summary>
    /// Shows the watching boy, subscribes to clicks, then spawns the four waves, each waiting for
    /// its notes to be clicked. Three seconds after the last wave, the notes and outline fade out
    /// while the girl fades in, and the SucessBlock2 block runs.
    /// </summary>
    IEnumerator SuccessMainHandle()
    {
        //这时候开始显示可以交互的部分
        MyColorTo(Boy_Work, new Color(1, 1, 1, 0), 1f);
        MyColorTo(Boy_Watch, new Color(1, 1, 1, 1f), 1f);

        MyEventManager.StartListening("MelodyClicked", OnMelodyClikced);
        //产生1个
        yield return StartCoroutine(CreateMelody(1));
        yield return new WaitForSeconds(1f);
        //产生2个
        yield return StartCoroutine(CreateMelody(2));
        yield return new WaitForSeconds(1f);
        //产生3个
        yield return StartCoroutine(CreateMelody(3));
        yield return new WaitForSeconds(1f);
        //产生3个
        yield return StartCoroutine(CreateMelody(3));
        //等所有自由活动的停止后
        yield return new WaitForSeconds(3f);
        //开始各种消失
        foreach (var melody in Melodies)
        {
            iTween.ColorTo(melody, new Color(1, 1, 1, 0), 1f);
        }
        iTween.ColorTo(GirlOutLine, new Color(1, 1, 1, 0), 3f);
        iTween.ColorTo(Girl, new Color(1, 1, 1, 1), 3f);
        //完成
        yield return new WaitForSeconds(3f);

        mainflow.ExecuteBlock("SucessBlock2");
    }

    /// <summary>
    /// Same waves as the success path, but 2 s into the girl's fade-in she, her outline and all
    /// notes are deactivated. The boy returns to the watching pose and the music stops before
    /// FailBlock2 runs.
    /// </summary>
    IEnumerator FailMainHandle()
    {
        //这时候开始显示可以交互的部分
        MyColorTo(Boy_Work, new Color(1, 1, 1, 0), 1f);
        MyColorTo(Boy_Watch, new Color(1, 1, 1, 1f), 1f);
        MyEventManager.StartListening("MelodyClicked", OnMelodyClikced);
        //产生1个
        yield return StartCoroutine(CreateMelody(1));
        yield return new WaitForSeconds(1f);
        //产生2个
        yield return StartCoroutine(CreateMelody(2));
        yield return new WaitForSeconds(1f);
        //产生3个
        yield return StartCoroutine(CreateMelody(3));
        yield return new WaitForSeconds(1f);
        //产生3个
        yield return StartCoroutine(CreateMelody(3));
        //等所有自由活动的停止后
        yield return new WaitForSeconds(3f);
        //开始各种消失

        iTween.ColorTo(Girl, new Color(1, 1, 1, 1), 3f);
        //完成
        //2s后
        yield return new WaitForSeconds(2f);
        //停止girl outline
        IsUpdateGirlOutLine = false;
        iTween.Stop(Girl);
        Girl.SetActive(false);
        GirlOutLine.SetActive(false);
        //清除音符
        foreach (var melody in Melodies)
        {
            melody.SetActive(false);
        }

        iTween.ColorUpdate(Boy_Watch, new Color(1, 1, 1, 1f), 0);
        iTween.ColorUpdate(Boy_Enjoy, new Color(1, 1, 1, 0f), 0);
        //音乐停止
        Fungus.FungusManager.Instance.MusicManager.StopMusic();

        //2s后
        yield return new WaitForSeconds(2f);


        mainflow.ExecuteBlock("FailBlock2");
    }

    /// <summary>
    /// Spawns num notes from random prefabs at MelodiesStartPos and sends note i to end position i
    /// at its melodyspeed; on arrival iTween calls StartClick on the note so it becomes clickable.
    /// It then waits until every note of this wave is clicked. If num exceeds the end positions it
    /// logs an error and spawns nothing, and the wait ends at once because the new list is empty.
    /// </summary>
    IEnumerator CreateMelody(int num)
    {
        int i = 0;
        List<GameObject> newmelodyies = new List<GameObject>();
        if (num > MelodiesEndPoss.Length)
        {
            Debug.LogError("音符移动结束位置不够多");
            yield return null;
        }
        else
        {
            for (i = 0; i < num; i++)
            {
                var endpos = MelodiesEndPoss[i].transform.position;
                //产生一个
                GameObject g = Instantiate(Melodies_Original[Random.Range(0, Melodies_Original.Length)]);
                g.GetComponent<MelodyController_23>().levelcontroll = this;
                g.transform.position = MelodiesStartPos.transform.position;
                iTween.MoveTo(g, iTween.Hash("position", endpos, "speed", g.GetComponent<MelodyController_23>().melodyspeed, "easetype", iTween.EaseType.linear, "oncomplete", "StartClick", "oncompletetarget", g));
                newmelodyies.Add(g);
                Melodies.Add(g);
            }
        }
        while (true)
        {
            bool IsAllClick = true;
            foreach (var melody in newmelodyies)
            {
                if (melody.GetComponent<MelodyController_23>().IsClicked == false)
                {
                    IsAllClick = false;
                    break;
                }
            }
            if (IsAllClick)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (IsUpdateGirlOutLine)
        {
            CheckClickedMelodyNUpdateOutLine();
        }
    }

    float GirlTargetValue = 0;
    /// <summary>
    /// Target alpha is the clicked share times girlOutLineFinalAlpha, and the alpha moves toward it
    /// at GirlColorChangeSpeed per second. Example: 3 clicked gives 3 / 9 * 0.3 = 0.1, reached from
    /// 0 in 0.1 / 0.04 = 2.5 s.
    /// </summary>
    void CheckClickedMelodyNUpdateOutLine()
    {
        //累积点击的数量可以更新剪影
        int clickednum = 0;
        foreach (var melody in Melodies)
        {
            if (melody.GetComponent<MelodyController_23>().IsClicked)
            {
                clickednum++;
            }
        }
        GirlTargetValue = (float)clickednum / NumOfMelody * girlOutLineFinalAlpha;
        float currentValue = GirlOutLine.GetComponent<SpriteRenderer>().color.a;
        currentValue = Mathf.MoveTowards(currentValue, GirlTargetValue, Time.deltaTime * GirlColorChangeSpeed);
        GirlOutLine.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, currentValue);
    }

    /// <summary>
    /// Carries level 22's result into this flowchart's IsSuccess.
    /// </summary>
    public void LoadDataFromGameControl()
    {
        mainflow.SetBooleanVariable("IsSuccess", GameController._instance.IsLevel22Success);
    }

    public void SaveDataFromGameControl()
    {
    }

    /// <summary>
    /// Success continues the chapter; otherwise the chapter's ending level is recorded as 3 and the
    /// ending scene loads.
    /// </summary>
    public void NextLevel()
    {
        if (mainflow.GetBooleanVariable("IsSuccess"))
        {
            SceneManager.LoadScene("level2-4");
        } else
        {
            GameController._instance.Chapter2EndLevel = 3;
            SceneManager.LoadScene("Level2_Ending1");
        }
    }

    //=================FUNGUS============
    public void OnForeSayDone()
    {
        if (GameController._instance.IsLevel22Success)
        {
            StartCoroutine(SuccessMainHandle());
        } else
        {
            StartCoroutine(FailMainHandle());
        }
    }

    //==================FUNCTION===============
    void MySetNoColor(GameObject obj)
    {
        iTween.ColorUpdate(obj, new Color(1, 1, 1, 0), 0);
    }

    /// <summary>
    /// Fades a sprite's color with linear easing over time seconds.
    /// </summary>
    void MyColorTo(GameObject obj, Color c, float time = 1)
    {
        iTween.ColorTo(obj, iTween.Hash("color", c, "time", time, "easetype", iTween.EaseType.linear));
    }

    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);
    }
}

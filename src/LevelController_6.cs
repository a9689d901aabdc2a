/*
 * Runs a level where the player pairs points from BoyPoints with points from GirlPoints, and a
 * pair matches only when both points share an array index. A click on a point reaches
 * PointClickedHandle through an event named after that point, and the handler either moves the
 * selection or completes a match. A match locks both points, shows two speech bubbles and blocks
 * clicks for six seconds. Scrolling the mouse wheel raises zoomFactor, which fades in hidden
 * points and a dark overlay. LocalazationHandle must run before play, because it fetches the
 * flowchart, allocates the per-pair arrays and registers the click listeners.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Fungus;

public class LevelController_6 : MonoBehaviour
{

    Flowchart mainflow;

    public GameObject OptionUI;
    Vector3 OptionUIOriginalPos;
    bool IsOptionUICanControl = true; //专门处理fungus菜单的，fungus菜单每次触发都会走Escape

    public GameObject menudialog;
    public GameObject saydialog;
    bool m_MenuDialogState;

    public GameObject[] BoyPoints;
    public GameObject[] GirlPoints;
    public GameObject TalkContent;
    public GameObject TalkBubbleBoy;
    public GameObject TalkBubbleGirl;
    public GameObject BlackEffect;

    /// <summary>
    /// One flag per pair index, set when that pair is matched; LocalazationHandle sizes it to
    /// BoyPoints.Length.
    /// </summary>
    bool[] IsMatchUpDone;

    #region 对点处理
    /// <summary>
    /// The pending selection is a point, its group and its index; it is null when nothing is
    /// selected, and IsCanMatchUp checks the null before the other two fields.
    /// </summary>
    GameObject PointAlreadyBeSelected;
    bool IsBoyPointAlreadyBeSelected;
    int Int_PointAlreadyBeSelected_Id;
    #endregion


    //对话内容
    public struct MatchUpBubblContent
    {
        public string boycontent;
        public string girlcontent;
    }

    /// <summary>
    /// These are defaults: LocalazationHandle overwrites them with localized text before copying
    /// them into bubblecontents.
    /// </summary>
    string boytalkcontent_1 = "猫咪真的太可爱了...";
    string boytalkcontent_2 = "游戏是交互的艺术...";
    string boytalkcontent_3 = "音乐可以洗涤心灵...";
    string boytalkcontent_4 = "想成为一个独立游戏开发者...";
    string boytalkcontent_5 = "我要成为一个不让妻子伤心的丈夫...";
    string boytalkcontent_6 = "人应该努力让他的一生变得精彩...";

    string girltalkcontent_1 = "有喵万事足...";
    string girltalkcontent_2 = "它包含的可能性让人着迷...";
    string girltalkcontent_3 = "梦想在海滩旁弹着吉他...";
    string girltalkcontent_4 = "做出能被称为艺术品的作品...";
    string girltalkcontent_5 = "我要成为一个能支持丈夫的妻子...";
    string girltalkcontent_6 = "生命有限，应该珍惜和最爱相处的时间...";

    /// <summary>
    /// Index i holds the two lines shown when pair i is matched.
    /// </summary>
    MatchUpBubblContent[] bubblecontents;

    // Use this for initialization
    void Start()
    {
        GameController._instance.UnLockAlbum(1, 7);
        GameController._instance.UnLockAlbum(1, 8);
        GameController._instance.UnLockAlbum(1, 9);
    }

    // Update is called once per frame
    void Update()
    {
        ScrollCheckHandle();
    }

    void ScrollCheckHandle()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        float decaySpeed = 0.2f;
        float scrollSpeed = 3;

        // Below 1, any wheel movement raises zoomFactor by 3 per second and idling lowers it by
        // 0.2 per second. Starting from 0, about a third of a second of scrolling reaches 1, and
        // falling back from there to 0 takes five idle seconds.
        if (zoomFactor < 1.0f)
        {
            if (scroll != 0)
            {
                zoomFactor += scrollSpeed * Time.deltaTime;
            }
            else
            {
                zoomFactor -= decaySpeed * Time.deltaTime;
            }

            if (zoomFactor < 0)
            {
                zoomFactor = 0;
            }
        }
        else
        {
            // An overshoot such as 0.98 + 0.05 is pinned back to 1 on the next frame; only
            // scrolling down moves it below 1 again.
            zoomFactor = 1.0f;
            if (scroll < 0)
            {
                zoomFactor -= scrollSpeed * Time.deltaTime;
            };
        }

        // Overlay alpha tops out at 1 / 1.25 = 0.8, while hidden points reach full opacity.
        BlackEffect.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, zoomFactor / 1.25f);
        foreach (GameObject obj in BoyPoints)
        {
            if (obj.GetComponent<CommonPointController>().IsHiddenPoint)
            {
                iTween.ColorUpdate(obj, new Color(1, 1, 1, zoomFactor), 0.0f);

                // Equality holds only in frames after the pin to 1. This method never sets
                // IsCanClicked back to false, so a revealed point stays clickable as it fades.
                if (zoomFactor == 1)
                {
                    obj.GetComponent<CommonPointController>().IsCanClicked = true;
                }
            }
        }

        foreach (GameObject obj in GirlPoints)
        {
            if (obj.GetComponent<CommonPointController>().IsHiddenPoint)
            {
                iTween.ColorUpdate(obj, new Color(1, 1, 1, zoomFactor), 0.0f);

                if (zoomFactor == 1)
                {
                    obj.GetComponent<CommonPointController>().IsCanClicked = true;
                }
            }
        }
    }

    float zoomFactor;

    /// <summary>
    /// Id is the pair index into bubblecontents; passing false to SetParent keeps the prefab's
    /// local layout values under TalkContent.
    /// </summary>
    public void TalkBubbleHandle(int Id, bool IsBoy)
    {
        GameObject bubble = null;
        string content = null;

        if (IsBoy)
        {
            bubble = Instantiate(TalkBubbleBoy);
            content = bubblecontents[Id].boycontent;
        }
        else
        {
            bubble = Instantiate(TalkBubbleGirl); 
            content = bubblecontents[Id].girlcontent; 
        }

        bubble.GetComponentInChildren<Text>().text = content;
        bubble.transform.SetParent(TalkContent.transform, false);
    }


    private void PointClickedHandle(string Objname)
    {
        GameObject target = null;
        bool IsBoyGroup = false;
        int id = 0;


        // Boy points are searched first, so a name present in both arrays resolves to the boy
        // side; an unknown name leaves target null and the click does nothing.
        for (int i = 0; i < BoyPoints.Length; i++)
        {
            if (BoyPoints[i].name == Objname)
            {
                target = BoyPoints[i];
                IsBoyGroup = true;
                id = i;
                break;
            }
        }

        if (target == null)
        {
            for (int i = 0; i < GirlPoints.Length; i++)
            {
                if (GirlPoints[i].name == Objname)
                {
                    target = GirlPoints[i];
                    IsBoyGroup = false;
                    id = i;
                    break;
                }
            }
        }

        if (target != null)
        {
            if (!target.GetComponent<CommonPointController>().IsAlreadyTriggered)
            {
                // Clicking the current selection deselects it.
                if (target == PointAlreadyBeSelected)
                {
                    target.GetComponent<CommonPointController>().IsSelected = false;
                    PointAlreadyBeSelected = null;
                }
                else if (IsCanMatchUp(IsBoyGroup, IsBoyPointAlreadyBeSelected, id, Int_PointAlreadyBeSelected_Id) && IsReadyBeClick)
                {
                    // Reached only for the same index in the opposite group after IsReadyBeClicked
                    // has run. With boy 2 selected, clicking girl 2 matches, while clicking girl 3
                    // moves the selection to girl 3.
                    MatchUpHandle(target, PointAlreadyBeSelected);
                }
                else
                {
                    // Otherwise the selection moves: the old point is unselected and the new one
                    // is recorded with its group and index.
                    if (PointAlreadyBeSelected != null)
                    {
                        PointAlreadyBeSelected.GetComponent<CommonPointController>().IsSelected = false;
                    }

                    target.GetComponent<CommonPointController>().IsSelected = true;
                    PointAlreadyBeSelected = target;
                    IsBoyPointAlreadyBeSelected = IsBoyGroup;
                    Int_PointAlreadyBeSelected_Id = id;
                }
            }
        }
    }

    /// <summary>
    /// Until IsReadyBeClicked runs, clicks can select and deselect but never complete a match.
    /// </summary>
    bool IsReadyBeClick = false;
    public void IsReadyBeClicked()
    {
        IsReadyBeClick = true;
    }

  

    /// <summary>
    /// obj2 is the earlier selection. Both points share Int_PointAlreadyBeSelected_Id, which the
    /// bubbles and IsMatchUpDone read before it is reset at the end.
    /// </summary>
    void MatchUpHandle(GameObject obj1, GameObject obj2)
    {
        // Clicks stay blocked until the TalkBubble coroutine re-enables them six seconds later.
        GameController._instance.IsPlayerCanClick = false;
        obj1.GetComponent<CommonPointController>().IsAlreadyTriggered = true;
        obj2.GetComponent<CommonPointController>().IsAlreadyTriggered = true;
        
        StartCoroutine(TalkBubble(Int_PointAlreadyBeSelected_Id));


        IsMatchUpDone[Int_PointAlreadyBeSelected_Id] = true;

        //通关判断
        bool IsEnd = false;
        // Only pairs 3, 4 and 5 decide the end, on the match of the last of them; pairs 0 to 2 are
        // optional. At least six points per group are required.
        if (IsMatchUpDone[3] && IsMatchUpDone[4] && IsMatchUpDone[5] && Int_PointAlreadyBeSelected_Id >= 3)
        {
            IsEnd = true;
        }

        if (IsEnd)
        {
            mainflow.ExecuteBlock("Success");
        }


        // Clearing the selection makes IsCanMatchUp fail until a new point is picked, even though
        // IsBoyPointAlreadyBeSelected keeps its old value.
        PointAlreadyBeSelected = null;
        Int_PointAlreadyBeSelected_Id = 0;
    }

    /// <summary>
    /// The boy line appears at once and the girl line two seconds later; four more seconds pass
    /// before GameController allows clicks again.
    /// </summary>
    IEnumerator TalkBubble(int id)
    {
        TalkBubbleHandle(id, true);
        yield return new WaitForSeconds(2.0f);
        TalkBubbleHandle(id, false);

        yield return new WaitForSeconds(4.0f);
        GameController._instance.IsPlayerCanClick = true;
    }

    bool IsCanMatchUp(bool IsBoy_NewGroup,bool IsBoy_OldGrounp,int NewId,int OldId)
    {
        if(PointAlreadyBeSelected != null && IsBoy_NewGroup != IsBoy_OldGrounp && NewId == OldId)
        {
            return true;
        }

        return false;
    }

    #region UI控制



    public void OnMenuBeClicked()
    {

    }
    #endregion

    #region 结算画面的处理
    IEnumerator EndLevelHandle()
    {
        GameController._instance.IsPlayerCanClick = true;
        yield return new WaitForSeconds(1.5f);

        mainflow.ExecuteBlock("EndBlock");

        yield return null;
    }

    #endregion

    #region 数据读写
    public void LoadDataFromGameControl()
    {

    }

    public void SaveDataFromGameControl()
    {
        // Copies the flowchart's IsSucess Boolean into GameController's chapter-6 flag.
        GameController._instance.IsChapter6_Common_Success = mainflow.GetBooleanVariable("IsSucess");
    }

    #endregion

    #region 选项
    public void BackToTitle()
    {
        GameController._instance.IsPlayerCanClick = true;
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    public void NextLevel()
    {
        GameController._instance.IsPlayerCanClick = true;
        SceneManager.LoadScene("level7");
    }

    public void OnGamePause()
    {
        // Pausing and resuming are both ignored while IsOptionUICanControl is false.
        if (!IsOptionUICanControl)
        {
            return;
        }

        GameController._instance.IsGamePaused = true;
        OptionUI.GetComponent<OptionController>().UpdateSlider();
        OptionUI.SetActive(true);


        // A visible say dialog is frozen mid-typing and stops taking input. The menu dialog's
        // visibility is saved so OnGameStart can restore it.
        if (saydialog.activeSelf == true)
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
        if (!IsOptionUICanControl)
        {
            return;
        }

        if (saydialog.activeSelf == true)
        {
            saydialog.GetComponent<Writer>().Paused = false;
            saydialog.GetComponent<DialogInput>().enabled = true;
        }

        GameController._instance.IsGamePaused = false;
        // Restores the menu dialog only to the visibility saved by the last OnGamePause.
        menudialog.SetActive(m_MenuDialogState);

        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }
    #endregion

    //多语言化
    public void LocalazationHandle()
    {
        // The flowchart is fetched here, so every method that uses mainflow depends on this
        // running first.
        mainflow = GetComponent<Flowchart>();
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);

        // Both arrays take their size from BoyPoints, and bubblecontents is then filled for
        // indices 0 to 5 below.
        IsMatchUpDone = new bool[BoyPoints.Length];
        bubblecontents = new MatchUpBubblContent[BoyPoints.Length];

        //Ui初始化
        mainflow = GetComponent<Flowchart>();
        OptionUIOriginalPos = OptionUI.transform.position;

        //初始化点击对象
        foreach (GameObject obj in BoyPoints)
        {
            // The event name is the point's GameObject name, matching what
            // CommonPointController.OnMouseDown triggers.
            MyEventManager.StartListening(obj.name, new MyEventManager.ListenHandlerStr(PointClickedHandle));
            if (obj.GetComponent<CommonPointController>().IsHiddenPoint)
            {
                // Hidden points start transparent and unclickable; ScrollCheckHandle fades them in
                // and enables them once zoomFactor reaches 1.
                obj.GetComponent<CommonPointController>().IsCanClicked = false;//禁止触发
                iTween.ColorUpdate(obj, new Color(1, 1, 1, 0.0f), 0.0f);
            }
        }

        foreach (GameObject obj in GirlPoints)
        {
            MyEventManager.StartListening(obj.name, new MyEventManager.ListenHandlerStr(PointClickedHandle));
            if (obj.GetComponent<CommonPointController>().IsHiddenPoint)
            {
                obj.GetComponent<CommonPointController>().IsCanClicked = false;//禁止触发
                iTween.ColorUpdate(obj, new Color(1, 1, 1, 0.0f), 0.0f);
            }
        }

        //文本初始化
        boytalkcontent_1 = LanguageManager.Instance.GetTextValue("Level6.boycontent_1");
        boytalkcontent_2 = LanguageManager.Instance.GetTextValue("Level6.boycontent_2");
        boytalkcontent_3 = LanguageManager.Instance.GetTextValue("Level6.boycontent_3");
        boytalkcontent_4 = LanguageManager.Instance.GetTextValue("Level6.boycontent_4");
        boytalkcontent_5 = LanguageManager.Instance.GetTextValue("Level6.boycontent_5");
        boytalkcontent_6 = LanguageManager.Instance.GetTextValue("Level6.boycontent_6");

        girltalkcontent_1 = LanguageManager.Instance.GetTextValue("Level6.girlcontent_1");
        girltalkcontent_2 = LanguageManager.Instance.GetTextValue("Level6.girlcontent_2");
        girltalkcontent_3 = LanguageManager.Instance.GetTextValue("Level6.girlcontent_3");
        girltalkcontent_4 = LanguageManager.Instance.GetTextValue("Level6.girlcontent_4");
        girltalkcontent_5 = LanguageManager.Instance.GetTextValue("Level6.girlcontent_5");
        girltalkcontent_6 = LanguageManager.Instance.GetTextValue("Level6.girlcontent_6");

        // Pair i takes the (i + 1)th text key; for example, index 0 holds boycontent_1 and
        // girlcontent_1.
        bubblecontents[0].boycontent = boytalkcontent_1;
        bubblecontents[0].girlcontent = girltalkcontent_1;
        bubblecontents[1].boycontent = boytalkcontent_2;
        bubblecontents[1].girlcontent = girltalkcontent_2;
        bubblecontents[2].boycontent = boytalkcontent_3;
        bubblecontents[2].girlcontent = girltalkcontent_3;
        bubblecontents[3].boycontent = boytalkcontent_4;
        bubblecontents[3].girlcontent = girltalkcontent_4;
        bubblecontents[4].boycontent = boytalkcontent_5;
        bubblecontents[4].girlcontent = girltalkcontent_5;
        bubblecontents[5].boycontent = boytalkcontent_6;
        bubblecontents[5].girlcontent = girltalkcontent_6;
    }
}

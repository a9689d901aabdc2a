/*
 * Runs a chat-style level in which a girl's messages appear as bubbles on timers and the player
 * replies through a Fungus menu, with a hidden path if the boy is dragged to her. OnForeSayDone
 * enables dragging, subscribes to the "BoyStayWithGirl" event and starts MainHandle. MainHandle
 * posts messages and waits in WaitForBoyAnswer until an AnswerHandle method clears IsWaitingAnswer
 * or the event sets IsBoyStayWithGirl. Replies are split on '/' into several bubbles. Finally it
 * runs "Fail" or "Success" according to IsBoyStayWithGirl, and SaveDataFromGameControl stores the
 * result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fungus;
using UnityEngine.UI;

public class LevelController_8 : MonoBehaviour
{
    private Flowchart mainflow;

    private bool IsCanBeClicked;
    private bool IsAlreadyBeClicked;

    public GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;


    public GameObject menudialog;
    public GameObject saydialog;
    private bool m_MenuDialogState;
    private bool IsOptionUICanControl = true;

    public GameObject Boy;
    /// <summary>
    /// Set true when a menu wait begins and cleared by AnswerHandle1 through AnswerHandle4. The
    /// WaitForBoyAnswer loops poll it once per frame.
    /// </summary>
    private bool IsWaitingAnswer;

    public GameObject BoyChatBubble;
    public GameObject BoyChatBubble2;
    public GameObject GirlChatBubble;
    public GameObject TalkContent;


    /// <summary>
    /// Written by the AnswerHandle methods. The two-option WaitForBoyAnswer treats 1 as the first
    /// reply and any other value as the second. It starts at 1.
    /// </summary>
    private int Answernum = 1;

    /// <summary>
    /// Chooses which prefab AddTalkBubble instantiates.
    /// </summary>
    public enum BubbleType
    {
        BoyBubble,
        GirlBubble,
        BoyBubble2,

    }
    /// <summary>
    /// Set only by OnBoyStayWithGirls and never cleared in this class. Once the drag event fires,
    /// every later wait skips the menu and the conversation ends on the hidden branch.
    /// </summary>
    private bool IsBoyStayWithGirl;
  
    /// <summary>
    /// These defaults are used until LocalazationHandle replaces them with LanguageManager text.
    /// </summary>
    private string chatcontent_girl_1 = "今天上司冲我发火了";
    private string chatcontent_girl_2 = "但我这样做明明就是他给安排的";
    private string chatcontent_girl_3 = "现在倒怪到我头上来了，你说气不气人？";


    private string chatcontent_boy_1 = "上司的功劳下属的锅";
    private string chatcontent_boy_2 = "可能是交流上出了问题而已";
    /// <summary>
    /// The '/' separators are not shown; BoySayHandle splits on them so each piece becomes its own
    /// bubble.
    /// </summary>
    private string chatcontent_boy_3 = "其实大部分上司都是一个样的/有功劳自己先领，有锅下属先背/别太放心上啦";
    private string chatcontent_boy_4 = "可能是交流上出了问题而已喇/或许他不是有心的/你那么宽宏大量，就原谅他吧";

    private string chatcontent_boy_hidden_1 = "嗯嗯，是很气人呢";

    private string chatcontent_girl_4 = "还有呀";
    private string chatcontent_girl_5 = "我的同事都不肯帮我作证是上司自己说错话";
    private string chatcontent_girl_6 = "太没义气了!";
  
     
    private string chatcontent_boy_5 = "打工仔不敢得罪上司也是正常";
    private string chatcontent_boy_6 = "他们或许不是很了解情况呢";
    private string chatcontent_boy_7 = "打工仔不敢得罪上司也是正常的喇/大家都是为了生活而已。";
    private string chatcontent_boy_8 = "他们不是当事人/或许不是很了解情况，就不敢乱说喇";
    

    private string chatcontent_boy_hidden_2 = "嗯嗯，是很气人呢";


    private string chatcontent_girl_hidden_1 = "我今天还遇到这事呢...";
    private string chatcontent_boy_hidden_3 = "嗯嗯，发生什么了呀？";
    private string chatcontent_girl_hidden_2 = "还有呀...";
    private string chatcontent_boy_hidden_4 = "嗯，我在听";
    private string chatcontent_girl_hidden_3 = "还有还有";
    // Use this for initialization
    void Start()
    {
        mainflow = GetComponent<Flowchart>();
        OptionUIOriginalPos = OptionUI.transform.position;
    }


    /*Flow chart Funcion*/
    //IsReadyClicked
    public void IsReadyBeClicked()
    {
        // Dragging and the event subscription are both enabled here, so the hidden path can only
        // start after the flowchart's opening has finished.
        Boy.GetComponent<DropItemController>().IsCanDrag = true;
        MyEventManager.StartListening("BoyStayWithGirl", OnBoyStayWithGirls);
        IsCanBeClicked = true;
    }

    //MenuBeClicked
    public void OnMenuBeClicked()
    {
        IsAlreadyBeClicked = true;
    }

    public void LoadDataFromGameControl()
    {

    }

    public void SaveDataFromGameControl()
    {
        // Copies the flowchart's "IsSuccess" variable into the shared controller, and unlocks the
        // album entry only on success.
        GameController._instance.IsChapter8_Listen_Success = mainflow.GetBooleanVariable("IsSuccess");

        if (GameController._instance.IsChapter8_Listen_Success)
        {
            GameController._instance.UnLockAlbum(1, 12);//awake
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

        // Disables the MenuDialog component rather than hiding its object, so no visibility state
        // is saved; OnGameStart re-enables it.
        menudialog.GetComponent<MenuDialog>().enabled = false;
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
        menudialog.GetComponent<MenuDialog>().enabled = true;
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
        SceneManager.LoadScene("level9");
    }


    /// <summary>
    /// Each yield return StartCoroutine waits for the nested coroutine to finish, so messages, menu
    /// waits and replies happen strictly in order. The first message appears after 1 second, and
    /// each later one after its own delay plus the previous step's 0.5 second tail.
    /// </summary>
    IEnumerator MainHandle()
    {
        //Girl's Question 1
        yield return StartCoroutine(GirlQuestionHandle(1f, chatcontent_girl_1));

        //Girl's Question 2
        yield return StartCoroutine(GirlQuestionHandle(2f, chatcontent_girl_2));

        //Girl's Question 3
        yield return StartCoroutine(GirlQuestionHandle(2f, chatcontent_girl_3));

        //Boy Answer 1
        yield return StartCoroutine(WaitForBoyAnswer(chatcontent_boy_1, chatcontent_boy_2, chatcontent_boy_3, chatcontent_boy_4, chatcontent_boy_hidden_1));

        ////Girl's Question 4
        yield return StartCoroutine(GirlQuestionHandle(1f, chatcontent_girl_4));

        ////Girl's Question 5
        yield return StartCoroutine(GirlQuestionHandle(2f, chatcontent_girl_5));

        ////Girl's Question 6
        yield return StartCoroutine(GirlQuestionHandle(2f, chatcontent_girl_6));

        ////Boy Answer 2
        yield return StartCoroutine(WaitForBoyAnswer(chatcontent_boy_5, chatcontent_boy_6, chatcontent_boy_7, chatcontent_boy_8, chatcontent_boy_hidden_2));

        // By now IsBoyStayWithGirl may have been set during either answer wait or at any time
        // before this point; it alone picks the ending block.
        if (!IsBoyStayWithGirl)
        {
            ////Girl's Question 7
            yield return StartCoroutine(GirlQuestionHandle(2f, "......"));
            mainflow.ExecuteBlock("Fail");
        }
        else
        {
            //Hidden content begin
            MyEventManager.TriggerEvent("Happytalk");

            //Girl's Question 7
            yield return StartCoroutine(GirlQuestionHandle(2f, chatcontent_girl_hidden_1));

            // Gives each hidden boy reply a 1 second pause after the girl's bubble, before the
            // next girl message is queued.
            yield return new WaitForSeconds(1f);
            AddTalkBubble(chatcontent_boy_hidden_3, BubbleType.BoyBubble2);

            ////Girl's Question 8
            yield return StartCoroutine(GirlQuestionHandle(2f, chatcontent_girl_hidden_2));

            yield return new WaitForSeconds(1f);
            AddTalkBubble(chatcontent_boy_hidden_4, BubbleType.BoyBubble2);

            ////Girl's Question 9
            yield return StartCoroutine(GirlQuestionHandle(2f, chatcontent_girl_hidden_3));

            // The success block runs only at the end of the hidden exchange, after three more girl
            // messages and two boy replies.
            mainflow.ExecuteBlock("Success");
        }


    }

    /// <summary>
    /// Instantiates the chosen prefab under TalkContent and writes the text into the first Text
    /// component found in its children. The default case leaves AddBubble null, so nothing is
    /// added.
    /// </summary>
    public void AddTalkBubble(string content, BubbleType bubbletype)
    {
        GameObject AddBubble = null;
        switch (bubbletype)
        {
            case BubbleType.BoyBubble:
                AddBubble = Instantiate(BoyChatBubble);
                break;
            case BubbleType.GirlBubble:
                AddBubble = Instantiate(GirlChatBubble);
                break;
            case BubbleType.BoyBubble2:
                AddBubble = Instantiate(BoyChatBubble2);
                break;

            default:
                break;
        }


        if (AddBubble != null)
        {
            // Passing false keeps the prefab's local transform relative to TalkContent instead of
            // preserving its world position, so the bubble fits into the chat layout.
            AddBubble.transform.SetParent(TalkContent.transform, false);
            AddBubble.GetComponentInChildren<Text>().text = content;
        }
    }
    /// <summary>
    /// Each girl message takes waitTime before it appears plus 0.5 seconds afterward. For example,
    /// a 2 second wait means 2.5 seconds in total.
    /// </summary>
    IEnumerator GirlQuestionHandle(float waitTime, string content)
    {
        yield return new WaitForSeconds(waitTime);
        AddTalkBubble(content, BubbleType.GirlBubble);
        // Runs the flowchart's "WaittingAnswer" block after every girl message, not only before a
        // menu.
        mainflow.ExecuteBlock("WaittingAnswer");
        yield return new WaitForSeconds(0.5f);

    }

    //Split
    IEnumerator BoySayHandle(float waitTime, string content)
    {
        // "a/b/c" becomes three bubbles, each preceded by waitTime. Text without '/' gives one
        // bubble, and an empty string gives one empty bubble.
        string[] contents = content.Split('/');
        foreach (string s in contents)
        {
            yield return new WaitForSeconds(waitTime);
            AddTalkBubble(s, BubbleType.BoyBubble);
        }
        yield return new WaitForSeconds(0.5f);

    }
    /// <summary>
    /// Shows four options when IsMeetFriendCircle is true and three otherwise, each wired to the
    /// matching "Answer" block. It then waits for an answer and speaks chatcontent whichever option
    /// was picked.
    /// </summary>
    IEnumerator WaitForBoyAnswer(bool IsMeetFriendCircle, string menu1, string menu2, string menu3, string menu4, string chatcontent)
    {
        IsWaitingAnswer = true;
        menudialog.GetComponent<MenuDialog>().SetActive(true);
        if (IsMeetFriendCircle)
        {
            menudialog.GetComponent<MenuDialog>().Clear();
            menudialog.GetComponent<MenuDialog>().AddOption(menu1, true, false, mainflow.FindBlock("Answer1"));
            menudialog.GetComponent<MenuDialog>().AddOption(menu2, true, false, mainflow.FindBlock("Answer2"));
            menudialog.GetComponent<MenuDialog>().AddOption(menu3, true, false, mainflow.FindBlock("Answer3"));
            menudialog.GetComponent<MenuDialog>().AddOption(menu4, true, false, mainflow.FindBlock("Answer4"));
        }
        else
        {
            menudialog.GetComponent<MenuDialog>().Clear();
            menudialog.GetComponent<MenuDialog>().AddOption(menu1, true, false, mainflow.FindBlock("Answer1"));
            menudialog.GetComponent<MenuDialog>().AddOption(menu2, true, false, mainflow.FindBlock("Answer2"));
            menudialog.GetComponent<MenuDialog>().AddOption(menu3, true, false, mainflow.FindBlock("Answer3"));
        }

        // Polls once per frame until an AnswerHandle method clears IsWaitingAnswer.
        while (true)
        {
            if (!IsWaitingAnswer)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(BoySayHandle(2f, chatcontent));
    }

        /// <summary>
        /// The overload MainHandle uses. It offers two options, or none at all if the drag event
        /// has already fired. The wait ends on a menu answer or on the drag event. The boy then
        /// gives either the hidden reply or the split reply chosen by Answernum.
        /// </summary>
        IEnumerator WaitForBoyAnswer(string menu1, string menu2, string chatcontent1,string chatcontent2,string hiddencontent)
    {
        IsWaitingAnswer = true;
        if (!IsBoyStayWithGirl)
        {
            menudialog.GetComponent<MenuDialog>().SetActive(true);
            menudialog.GetComponent<MenuDialog>().Clear();
            menudialog.GetComponent<MenuDialog>().AddOption(menu1, true, false, mainflow.FindBlock("Answer1"));
            menudialog.GetComponent<MenuDialog>().AddOption(menu2, true, false, mainflow.FindBlock("Answer2"));
        }

        while (true)
        {
            if (!IsWaitingAnswer)
            {
                break;
            }
            // Checked every frame, so dragging the boy during the wait ends it without a menu
            // answer; Clear removes the pending options.
            if (IsBoyStayWithGirl)
            {
                menudialog.GetComponent<MenuDialog>().Clear();
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        //Happend hidden content
        if (IsBoyStayWithGirl)
        {
            // On the hidden path the menu answer is ignored, and a single second-style bubble
            // appears after 2 seconds.
            MyEventManager.TriggerEvent("Happytalk");
            yield return new WaitForSeconds(2f);
            AddTalkBubble(hiddencontent, BubbleType.BoyBubble2);
        }
        else
        {
            // Answernum 1 selects chatcontent1; 2, 3 or 4 select chatcontent2.
            if (Answernum == 1)
            {
                yield return StartCoroutine(BoySayHandle(2f, chatcontent1));
            }
            else
            {
                yield return StartCoroutine(BoySayHandle(2f, chatcontent2));
            }
        }

    }

    /// <summary>
    /// A one-option wait that always speaks chatcontent1 once the option is chosen.
    /// </summary>
    IEnumerator WaitForBoyAnswer(string menu1, string chatcontent1)
    {
        IsWaitingAnswer = true;
        menudialog.GetComponent<MenuDialog>().SetActive(true);
        menudialog.GetComponent<MenuDialog>().Clear();
        menudialog.GetComponent<MenuDialog>().AddOption(menu1, true, false, mainflow.FindBlock("Answer1"));

        while (true)
        {
            if (!IsWaitingAnswer)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(BoySayHandle(2f, chatcontent1));
    }

    /// <summary>
    /// Each AnswerHandle records the picked option and releases whichever WaitForBoyAnswer loop is
    /// polling IsWaitingAnswer.
    /// </summary>
    public void AnswerHandle1()
    {
        Answernum = 1;
        IsWaitingAnswer = false;
    }
    public void AnswerHandle2()
    {
        Answernum = 2;
        IsWaitingAnswer = false;
    }

    public void AnswerHandle3()
    {
        Answernum = 3;
        IsWaitingAnswer = false;
    }

    public void AnswerHandle4()
    {
        Answernum = 4;
        IsWaitingAnswer = false;
    }

    /// <summary>
    /// Enables interaction before starting the conversation, so the drag event can already be heard
    /// during the first girl messages.
    /// </summary>
    public void OnForeSayDone()
    {
        IsReadyBeClicked();

        StartCoroutine(MainHandle());

    }

    /// <summary>
    /// Runs when "BoyStayWithGirl" is triggered.
    /// </summary>
    private void OnBoyStayWithGirls()
    {
        IsBoyStayWithGirl = true;
    }

    /****************************************Localazation Handl***************************/
    public void LocalazationHandle()
    {
        mainflow.SetStringVariable("Language", LanguageManager.Instance.language);

        chatcontent_girl_1 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_1");
        chatcontent_girl_2 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_2");
        chatcontent_girl_3 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_3");

        chatcontent_boy_1 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_1");
        chatcontent_boy_2 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_2");
        chatcontent_boy_3 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_3");
        chatcontent_boy_4 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_4");


        chatcontent_girl_4 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_4");
        chatcontent_girl_5 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_5");
        chatcontent_girl_6 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_6");

        chatcontent_boy_5 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_5");
        chatcontent_boy_6 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_6");
        chatcontent_boy_7 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_7");
        chatcontent_boy_8 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_8");

        chatcontent_boy_hidden_1 = LanguageManager.Instance.GetTextValue("Level8.chatcontent_boy_hidden_1");
        chatcontent_boy_hidden_2 = LanguageManager.Instance.GetTextValue("Level8.chatcontent_boy_hidden_2");
        chatcontent_boy_hidden_3 = LanguageManager.Instance.GetTextValue("Level8.chatcontent_boy_hidden_3");
        chatcontent_boy_hidden_4 = LanguageManager.Instance.GetTextValue("Level8.chatcontent_boy_hidden_4");

        chatcontent_girl_hidden_1 = LanguageManager.Instance.GetTextValue("Level8.chatcontent_girl_hidden_1");
        chatcontent_girl_hidden_2 = LanguageManager.Instance.GetTextValue("Level8.chatcontent_girl_hidden_2");
        chatcontent_girl_hidden_3 = LanguageManager.Instance.GetTextValue("Level8.chatcontent_girl_hidden_3");


    }
}

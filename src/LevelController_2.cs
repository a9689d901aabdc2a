/*
 * Runs a scripted phone chat: MainHandle plays a fixed order of incoming girl bubbles and waits
 * for the player's replies, and each reply sends boy bubbles split on '/'. Reply menus are filled
 * into a Fungus MenuDialog whose options point at the flowchart's Answer1 to Answer4 blocks. The
 * AnswerHandle methods release the waiting coroutine by storing Answernum and clearing
 * IsWaitingAnswer. Two tabs switch between the chat and a feed view; opening the feed sets
 * IsMeetFriendCircle, which later decides whether a fourth movie option is offered.
 * LocalazationHandle swaps every line and feed sprite for the current language, and the pause
 * methods freeze and restore the dialog UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Fungus;

public class LevelController_2 : MonoBehaviour
{
    public enum ViewState
    {
        ChatView,
        FriendCirlceView
    }

    /// <summary>
    /// Picks which prefab AddTalkBubble instantiates; only GirlBubble also plays the chat sound.
    /// </summary>
    public enum BubbleType
    {
        BoyBubble,
        GirlBubble
    }


    /// <summary>
    /// Flowchart on this same GameObject, cached in Start; every block lookup, block run and the
    /// Language variable go through it.
    /// </summary>
    private Flowchart mainflow;


    /// <summary>
    /// Gate for OnGamePause and OnGameStart; while false, both return without touching the option
    /// panel or dialogs.
    /// </summary>
    private bool IsOptionUICanControl = true;

    private bool IsCanBeClicked = false;
    public void IsReadyBeClicked()
    {
        Debug.Log("IsReadyBeClicked");
        IsCanBeClicked = true;
    }

    public GameObject OptionUI;
    private Vector3 OptionUIOriginalPos;
    public GameObject menudialog;
    public GameObject saydialog;
    /// <summary>
    /// Whether the menu dialog was active when the game was paused, so OnGameStart can restore
    /// exactly that state.
    /// </summary>
    private bool m_MenuDialogState;

    #region ChatButtonController

    public GameObject ChatView;
    public GameObject FriendCircleView;
    public GameObject BoyChatBubble;
    public GameObject GirlChatBubble;

    public GameObject ChatButton;
    public GameObject FriendCircleButton;

    public GameObject ChatContent;

    /// <summary>
    /// Feed-tab button sprites; they are assigned only in LocalazationHandle, which picks the
    /// Chinese or the foreign pair by language.
    /// </summary>
    private Sprite Sprite_FriendCircle_On;
    private Sprite Sprite_FriendCircle_Off;
    public Sprite Sprite_Chat_On;
    public Sprite Sprite_Chat_Off;

    #endregion


    /// <summary>
    /// True while a WaitForBoyAnswer coroutine is polling; an AnswerHandle clears it to let that
    /// coroutine go on, and the tab handlers read it to decide whether the reply menu belongs on
    /// screen.
    /// </summary>
    private bool IsWaitingAnswer = false;
    /// <summary>
    /// Number of the last chosen option; starts at 1 and is not reset between questions, so each
    /// WaitForBoyAnswer reads whatever the latest AnswerHandle stored.
    /// </summary>
    private int Answernum = 1;


    /// <summary>
    /// Set on the first visit to the feed tab; MainHandle passes its value once, at the movie
    /// question, to choose between three and four options.
    /// </summary>
    private bool IsMeetFriendCircle = false;
    /// <summary>
    /// Movie result, true only when option 4 was picked; it branches the end of MainHandle and is
    /// copied out by SaveDataFromGameControl.
    /// </summary>
    private bool IsChooseRightMovie = false;

    void Start()
    {
        // Expects a Flowchart on the same GameObject; every coroutine here depends on this
        // reference.
        mainflow = GetComponent<Flowchart>();

        OptionUIOriginalPos = OptionUI.transform.position;

        // Both album entries unlock as soon as the scene starts, whatever the chat's outcome.
        GameController._instance.UnLockAlbum(1, 1);
        GameController._instance.UnLockAlbum(1, 2);
    }

    #region ViewController
    /// <summary>
    /// Feed image slots; LocalazationHandle gives slot i element i of the chosen language array, so
    /// each array needs at least as many sprites as there are slots.
    /// </summary>
    public UnityEngine.UI.Image[] FriendCircles;

    public Sprite[] FriendCircleSprites_ch_zn;
    public Sprite[] FriendCircleSprites_ch_tw;
    public Sprite[] FriendCircleSprites_ja;
    public Sprite[] FriendCircleSprites_en;
    public Sprite[] FriendCircleSprites_es;
    public Sprite[] FriendCircleSprites_ru;
    public Sprite[] FriendCircleSprites_it;
    public Sprite[] FriendCircleSprites_pt;
    public Sprite[] FriendCircleSprites_pl;
    public Sprite[] FriendCircleSprites_ko;
    public Sprite[] FriendCircleSprites_fr;
    public Sprite[] FriendCircleSprites_de;

    public Sprite FriendCircleButton_On_chinese;
    public Sprite FriendCircleButton_Off_chinese;
    public Sprite FriendCircleButton_On_foreign;
    public Sprite FriendCircleButton_Off_foreign;

    public GameObject RedDot;

    /// <summary>
    /// Starts as ChatView, since an enum field defaults to its first member.
    /// </summary>
    ViewState viewstate;

    public void OnChatButtonPressed()
    {
        // Acts only when leaving the feed; pressing the already active chat tab does nothing.
        if (viewstate == ViewState.FriendCirlceView)
        {
            viewstate = ViewState.ChatView;
            ChatView.SetActive(true);
            FriendCircleView.SetActive(false);

            ChatButton.GetComponent<Image>().sprite = Sprite_Chat_On;
            FriendCircleButton.GetComponent<Image>().sprite = Sprite_FriendCircle_Off;

            // Brings back the reply menu that OnFriendButtonPressed hid, so a pending question can
            // still be answered.
            if(IsWaitingAnswer)
            {
                menudialog.GetComponent<MenuDialog>().SetActive(true);
            }
        }
 
    }

    public void OnFriendButtonPressed()
    {
        if (viewstate == ViewState.ChatView)
        {
            viewstate = ViewState.FriendCirlceView;
            ChatView.SetActive(false);
            FriendCircleView.SetActive(true);


            ChatButton.GetComponent<Image>().sprite = Sprite_Chat_Off;
            FriendCircleButton.GetComponent<Image>().sprite = Sprite_FriendCircle_On;

            // Opening the feed clears its red dot; this class never shows it again.
            RedDot.SetActive(false);
            if (IsWaitingAnswer)
            {
                // The pending reply menu is hidden while the feed is in front and returns with the
                // chat tab.
                menudialog.GetComponent<MenuDialog>().SetActive(false);
            }
            // Stays true even after the player goes back to the chat.
            IsMeetFriendCircle = true;

        }
    }


    /// <summary>
    /// Adds one bubble with the given text to the chat list and schedules a scroll so it comes into
    /// view.
    /// </summary>
    public void AddTalkBubble(string content, BubbleType bubbletype)
    {
        GameObject instance = null;
        switch (bubbletype)
        {
            case BubbleType.BoyBubble:
                instance = Instantiate(BoyChatBubble);
                break;
            case BubbleType.GirlBubble:
                instance = Instantiate(GirlChatBubble);
                MySEController._instance.PlaySE(MySEController.AudioKey.Level2_WeChat, false);
                break;
        }

        if (instance != null)
        {
            // Passing false keeps the prefab's local transform values, so the bubble is laid out
            // like its siblings under ChatContent.
            instance.transform.SetParent(ChatContent.transform, false);
            // The text goes into the first Text found in the bubble's hierarchy.
            instance.GetComponentInChildren<Text>().text = content;
        }

        // The short delay gives the content time to grow by the new bubble before the view jumps
        // to the bottom.
        Invoke("ScrollViewToBottom", 0.1f);
    }



    #endregion
    private void ScrollViewToBottom()
    {
        // 0 is the bottom end of a vertical ScrollRect, where the newest bubble sits.
        ChatView.GetComponent<ScrollRect>().verticalNormalizedPosition = 0;
    }

    /// <summary>
    /// Waits waitTime, adds one girl bubble, starts the flowchart's WaittingAnswer block, then
    /// waits 0.5 s; with waitTime 1.0 the caller resumes about 1.5 s after starting it.
    /// </summary>
    IEnumerator GirlQuestionHandle(float waitTime,string content)
    {
        yield return new WaitForSeconds(waitTime);

        AddTalkBubble(content, BubbleType.GirlBubble);
        mainflow.ExecuteBlock("WaittingAnswer");
    
        yield return new WaitForSeconds(0.5f);
    }

    IEnumerator BoySayHandle(float waitTime,string content)
    {
        // Each '/' piece becomes its own bubble with waitTime before it: "a/b/c" at 2.0 s gives
        // bubbles at 2, 4 and 6 s, then 0.5 s more; text with no '/' gives one bubble.
        string[] contents = content.Split('/');

        foreach (var item in contents)
        {
            yield return new WaitForSeconds(waitTime);

            AddTalkBubble(item, BubbleType.BoyBubble);
        }

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Movie question. The IsMeetFriendCircle parameter holds the value passed in by the caller, so
    /// opening the feed after this coroutine starts does not add the fourth option.
    /// </summary>
    IEnumerator WaitForBoyAnswer(bool IsMeetFriendCircle,string menu1,string menu2,string menu3,string menu4,string chatcontent)
    {
        IsWaitingAnswer = true;


        // Over the feed the menu stays hidden until the chat is shown again.
        menudialog.GetComponent<MenuDialog>().SetActive(viewstate == ViewState.ChatView);
        // The option tied to block Answer4 is added only when the feed was visited; otherwise the
        // menu shows three choices.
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

        // Polls once per frame until an AnswerHandle clears IsWaitingAnswer.
        while (true)
        {
            if(IsWaitingAnswer == false)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        // Option 4 is the only choice that counts as the right movie; 1, 2 or 3 all set false.
        if (Answernum == 4)
        {
            IsChooseRightMovie = true;
        }
        else
        {
            IsChooseRightMovie = false;
        }
        // The boy's follow-up is the same text whichever movie was chosen.
        yield return StartCoroutine(BoySayHandle(2.0f, chatcontent));
    }

    /// <summary>
    /// Two-option prompt: the menu shows menu1 and menu2, and the chosen option decides which
    /// separate chat text is then sent as boy bubbles.
    /// </summary>
    IEnumerator WaitForBoyAnswer(string menu1, string menu2, string chatcontent1, string chatcontent2 )
    {
        IsWaitingAnswer = true;
        menudialog.GetComponent<MenuDialog>().SetActive(viewstate == ViewState.ChatView);
        menudialog.GetComponent<MenuDialog>().Clear();
        menudialog.GetComponent<MenuDialog>().AddOption(menu1, true, false, mainflow.FindBlock("Answer1"));
        menudialog.GetComponent<MenuDialog>().AddOption(menu2, true, false, mainflow.FindBlock("Answer2"));

        while (true)
        {
            if (IsWaitingAnswer == false)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        // Only 1 selects chatcontent1; every other number selects chatcontent2.
        if (Answernum == 1)
        {
            yield return StartCoroutine(BoySayHandle(2.0f, chatcontent1));
        }
        else
        {
            yield return StartCoroutine(BoySayHandle(2.0f, chatcontent2));
        }

    }

    /// <summary>
    /// One-option prompt: the player can only confirm, after which chatcontent1 is sent; Answernum
    /// is not read.
    /// </summary>
    IEnumerator WaitForBoyAnswer(string menu1, string chatcontent1)
    {
        IsWaitingAnswer = true;
        menudialog.GetComponent<MenuDialog>().SetActive(viewstate == ViewState.ChatView);
        menudialog.GetComponent<MenuDialog>().Clear();
        menudialog.GetComponent<MenuDialog>().AddOption(menu1, true, false, mainflow.FindBlock("Answer1"));

        while (true)
        {
            if (IsWaitingAnswer == false)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(BoySayHandle(2.0f, chatcontent1));
    }
    public void AnswerHandle1()
    {
        // Each AnswerHandle stores its number before clearing the flag, so the polling coroutine
        // sees the new Answernum when it next checks.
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
    #region localization

    /// <summary>
    /// Sets the flowchart's Language variable, reloads every chat line and movie title from Level2
    /// keys, then picks the feed sprites and feed-button sprites for the language. The feed-button
    /// sprites are assigned only here, so the tab handlers rely on this having run.
    /// </summary>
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

        chatcontent_girl_7 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_7");

        chatcontent_boy_9 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_9");
        chatcontent_boy_10 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_10");

        chatcontent_girl_8 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_8");
        chatcontent_girl_9 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_9");

        Movie1 = LanguageManager.Instance.GetTextValue("Level2.movie1");
        Movie2 = LanguageManager.Instance.GetTextValue("Level2.movie2");
        Movie3 = LanguageManager.Instance.GetTextValue("Level2.movie3");
        Movie4 = LanguageManager.Instance.GetTextValue("Level2.movie4");


        chatcontent_boy_11 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_11");

        chatcontent_girl_10 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_10");
        chatcontent_girl_11 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_11");
        chatcontent_girl_12 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_12");
        chatcontent_girl_13 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_13");
        chatcontent_girl_14 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_girl_14");
        chatcontent_boy_12 = LanguageManager.Instance.GetTextValue("Level2.chatcontent_boy_12");

        Sprite[] FriendCircleSprites;

        // zh-CN and zh-TW share the Chinese button art but have their own feed images; every other
        // listed code uses the foreign button art, and an unlisted code falls back to the English
        // feed images.
        switch (LanguageManager.Instance.language)
        {
            case "zh-CN":

                FriendCircleSprites = FriendCircleSprites_ch_zn;
                Sprite_FriendCircle_On = FriendCircleButton_On_chinese;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_chinese;
                break;

            case "zh-TW":
                FriendCircleSprites = FriendCircleSprites_ch_tw;
                Sprite_FriendCircle_On = FriendCircleButton_On_chinese;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_chinese;
                break;

            case "ja":
                FriendCircleSprites = FriendCircleSprites_ja;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "en":
                FriendCircleSprites = FriendCircleSprites_en;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "es":
                FriendCircleSprites = FriendCircleSprites_es;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "ru":
                FriendCircleSprites = FriendCircleSprites_ru;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "it":
                FriendCircleSprites = FriendCircleSprites_it;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;
            case "pt":
                FriendCircleSprites = FriendCircleSprites_pt;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "pl":
                FriendCircleSprites = FriendCircleSprites_pl;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "ko":
                FriendCircleSprites = FriendCircleSprites_ko;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "fr":
                FriendCircleSprites = FriendCircleSprites_fr;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;

            case "de":
                FriendCircleSprites = FriendCircleSprites_de;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;


            default:
                FriendCircleSprites = FriendCircleSprites_en;
                Sprite_FriendCircle_On = FriendCircleButton_On_foreign;
                Sprite_FriendCircle_Off = FriendCircleButton_Off_foreign;
                break;
        }


        // Shows the feed button in its off state, matching the chat view the scene opens on.
        FriendCircleButton.GetComponent<Image>().sprite =Sprite_FriendCircle_Off;

        // With three slots, FriendCircles 0 to 2 take elements 0 to 2 of the chosen array; any
        // extra sprites are ignored.
        for (int i = 0; i < FriendCircles.Length; i++)
        {
            FriendCircles[i].sprite = FriendCircleSprites[i];
        }

    }
    #endregion
    #region chatcontent
    /// <summary>
    /// Default lines used until LocalazationHandle overwrites them; in boy lines, '/' splits the
    /// text into several bubbles.
    /// </summary>
    private string chatcontent_girl_1 = "今天上司冲我发火了";
    private string chatcontent_girl_2 = "但我这样做明明就是他给安排的";
    private string chatcontent_girl_3 = "现在倒怪到我头上来了，你说气不气人？";

    private string chatcontent_boy_1 = "上司的功劳下属的锅";
    private string chatcontent_boy_2 = "可能是交流上出了问题而已";
    private string chatcontent_boy_3 = "其实大部分上司都是一个样的/有功劳自己先领，有锅下属先背/别太放心上啦";
    private string chatcontent_boy_4 = "可能是交流上出了问题而已喇/或许他不是有心的/你那么宽宏大量，就原谅他吧";

    private string chatcontent_girl_4 = "还有呀";
    private string chatcontent_girl_5 = "我的同事都不肯帮我作证是上司自己说错话";
    private string chatcontent_girl_6 = "太没义气了!";
    private string chatcontent_boy_5 = "打工仔不敢得罪上司也是正常";
    private string chatcontent_boy_6 = "他们或许不是很了解情况呢";
    private string chatcontent_boy_7 = "打工仔不敢得罪上司也是正常的喇/大家都是为了生活而已";
    private string chatcontent_boy_8 = "他们不是当事人/或许不是很了解情况，就不敢乱说喇";

    private string chatcontent_girl_7 = "我还是不开心- -";


    private string chatcontent_boy_9 = "要么周末我们一起出去玩一下吧？";
    private string chatcontent_boy_10 = "要么周末我们一起出去玩一下/散散心好吗？";
    private string chatcontent_girl_8 = "嗯";
    private string chatcontent_girl_9 = "要不我们去看电影吧？";


    #region movies
    /// <summary>
    /// Movie4 is passed as the fourth option, the one whose choice sets IsChooseRightMovie.
    /// </summary>
    private string Movie1 = "《废铁侠》(科幻)";
    private string Movie2 = "《咒渊》(恐怖)";
    private string Movie3 = "《撒娇女人最好运》(爱情喜剧)";
    private string Movie4 = "《猫耳摩斯》(侦探)";
    #endregion

    private string chatcontent_boy_11 = "最近这个电影我想应该不错，我们去看吧？";

    private string chatcontent_girl_10 = "嗯嗯";
    private string chatcontent_girl_11 = "我是猫耳摩斯的大粉丝呢!";
    private string chatcontent_girl_12 = "全部小说都有读，这次电影化期待很久了!";
    private string chatcontent_girl_13 = "一起去看吧!";
    private string chatcontent_girl_14 = "嗯，好吧";
    private string chatcontent_boy_12 = "那我们周末见";









    #endregion

    public void OnForeSayDone()
    {
        // Each call starts a new MainHandle run.
        StartCoroutine(MainHandle());
    }

    /// <summary>
    /// Plays the whole chat in order, each step waiting for the previous coroutine to finish. The
    /// first two replies choose between two texts, the third is a single confirm, and the movie
    /// question branches the ending. It closes with a boy line and the flowchart's EndBlock.
    /// </summary>
    IEnumerator MainHandle()
    {
        yield return StartCoroutine(GirlQuestionHandle(1.0f, chatcontent_girl_1));

        yield return StartCoroutine(GirlQuestionHandle(1.0f, chatcontent_girl_2));

        yield return StartCoroutine(GirlQuestionHandle(1.0f, chatcontent_girl_3));

        yield return StartCoroutine(WaitForBoyAnswer(chatcontent_boy_1, chatcontent_boy_2, chatcontent_boy_3, chatcontent_boy_4));

        yield return StartCoroutine(GirlQuestionHandle(2.0f, chatcontent_girl_4));

        yield return StartCoroutine(GirlQuestionHandle(1.0f, chatcontent_girl_5));

        yield return StartCoroutine(GirlQuestionHandle(1.0f, chatcontent_girl_6));

        yield return StartCoroutine(WaitForBoyAnswer(chatcontent_boy_5, chatcontent_boy_6, chatcontent_boy_7, chatcontent_boy_8));

        yield return StartCoroutine(GirlQuestionHandle(2.0f, chatcontent_girl_7));

        yield return StartCoroutine(WaitForBoyAnswer(chatcontent_boy_9, chatcontent_boy_10));

        yield return StartCoroutine(GirlQuestionHandle(3.0f, chatcontent_girl_8));

        yield return StartCoroutine(GirlQuestionHandle(3.0f, chatcontent_girl_9));

        // IsMeetFriendCircle is read at this point, so only a feed visit before this line unlocks
        // the fourth movie.
        yield return StartCoroutine(WaitForBoyAnswer(IsMeetFriendCircle, Movie1, Movie2, Movie3, Movie4, chatcontent_boy_11));

        if (IsChooseRightMovie)
        {
            // Right movie: four girl lines, each 0.5 s after the previous one finished (about 1 s
            // per line with GirlQuestionHandle's tail).
            yield return StartCoroutine(GirlQuestionHandle(0.5f, chatcontent_girl_10));

            yield return StartCoroutine(GirlQuestionHandle(0.5f, chatcontent_girl_11));

            yield return StartCoroutine(GirlQuestionHandle(0.5f, chatcontent_girl_12));

            yield return StartCoroutine(GirlQuestionHandle(0.5f, chatcontent_girl_13));
        }
        else
        {
            // Any other movie: a single girl line after a 5 s wait.
            yield return StartCoroutine(GirlQuestionHandle(5.0f, chatcontent_girl_14));
        }

        // One-second pauses on both sides of the closing boy line before the end block runs.
        yield return new WaitForSeconds(1.0f);
        AddTalkBubble(chatcontent_boy_12, BubbleType.BoyBubble);
        yield return new WaitForSeconds(1.0f);


        mainflow.ExecuteBlock("EndBlock");
    }

    public void LoadDataFromGameControl()
    {
    }

    public void SaveDataFromGameControl()
    {
        // Copies the movie result into GameController.
        GameController._instance.IsChapter2_Movie_Success = IsChooseRightMovie;
    }

    /// <summary>
    /// Marks the game paused, which ClickTrigger checks; refreshes and shows the option panel,
    /// freezes the say dialog's writer and input if it is showing, and hides the menu dialog after
    /// saving its state.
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
        if (saydialog.activeSelf == true)
        {
            saydialog.GetComponent<Writer>().Paused = true;
            saydialog.GetComponent<DialogInput>().enabled = false;
        }

        // Saved before hiding; swapping these two lines would always record false.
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
    /// Undoes OnGamePause: resumes the say dialog if it is showing, clears the pause flag, restores
    /// the menu to its saved state and hides the option panel.
    /// </summary>
    public void OnGameStart()
    {
        if (IsOptionUICanControl == false)
        {
            return;
        }

        if (saydialog.activeSelf == true)
        {
            saydialog.GetComponent<Writer>().Paused = false;
            saydialog.GetComponent<DialogInput>().enabled = true;
        }
        GameController._instance.IsGamePaused = false;
        // A reply menu that was up when paused comes back, while one already hidden by the feed
        // tab stays hidden.
        menudialog.SetActive(m_MenuDialogState);

        mainflow.enabled = true;
        OptionUI.SetActive(false);
    }

    public void BackToTitle()
    {
        // Clears the pause flag before leaving, because OnGamePause set it on GameController and
        // ClickTrigger reads it there.
        GameController._instance.IsGamePaused = false;
        SceneManager.LoadScene("Title");
    }

    public void NextLevel()
    {
        // The scene name must match the build's scene entry exactly.
        SceneManager.LoadScene("level3");
    }
}

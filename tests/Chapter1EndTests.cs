/*
 * Drives chapter 1's levels 6, 8, 9 and 10 through their level controllers under the test host.
 * Each test class builds its scene in an Open method, then clicks, drags and advances frames or
 * seconds through Host. It checks bubble texts, alphas, flowchart block execution counts and the
 * GameController singleton. Several tests finish the same way: they set the flowchart's success
 * variable by hand, call SaveDataFromGameControl to copy the result into GameController, then call
 * NextLevel and check the active scene one frame later.
 */
using System;
using Fungus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Chapter 1, levels 6 to 10: the scenes' objects as their inspectors hold them; the flowchart's blocks are played by the test.
public abstract class Chapter1SceneTest : GameTest
{
    // A chat or speech bubble prefab: its text sits on a child.
    protected static void AddBubbleText(GameObject bubble)
    {
        // The text sits on a child so that Texts, which looks with GetComponentInChildren, finds
        // it. SetParent with false keeps the child's local transform instead of its world
        // position.
        GameObject text = new GameObject("Text");
        text.AddComponent<Text>();
        text.transform.SetParent(bubble.transform, false);
    }

    /// <summary>
    /// Returns one string per direct child of content, in child order, so index i is the i-th
    /// bubble added. An empty content gives an empty array. A child with no Text under it throws on
    /// .text.
    /// </summary>
    protected static string[] Texts(GameObject content)
    {
        string[] texts = new string[content.transform.childCount];
        for (int i = 0; i < texts.Length; i++) texts[i] = content.transform.GetChild(i).GetComponentInChildren<Text>().text;
        return texts;
    }

    /// <summary>
    /// Reads the alpha of the renderer's material colour, so it reflects fades done on the
    /// material. An object without a Renderer throws.
    /// </summary>
    protected static float Alpha(GameObject obj) { return obj.GetComponent<Renderer>().material.color.a; }

    /// <summary>
    /// Steps at most seconds * 60 frames, stopping as soon as done holds; the default 30 seconds
    /// allows 1800 frames. It then asserts done once more, so a condition that never comes true
    /// fails the test instead of looping forever.
    /// </summary>
    protected static void RunUntil(Func<bool> done, float seconds = 30f)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++) Host.Frame();
        Assert.True(done());
    }

    protected static void AssertScene(string name)
    {
        // One frame passes first, because the scene change requested by NextLevel is checked on
        // the frame after the call.
        Host.Frame();
        Assert.Equal(name, SceneManager.GetActiveScene().name);
    }
}

/// <summary>
/// Level 6 pairs boy and girl points by index, with six of each. boys[3] and girls[5] are hidden
/// until the mouse wheel reveals them. Each matched pair plays a boy bubble and then a girl bubble
/// before clicking is allowed again.
/// </summary>
public class Chapter1Level6Tests : Chapter1SceneTest
{
    LevelController_6 level;
    Flowchart flow;
    /// <summary>
    /// Index i in one array is the partner of index i in the other; points with different indexes
    /// never match in these tests.
    /// </summary>
    GameObject[] boys = new GameObject[6], girls = new GameObject[6];

    static GameObject Point(string name, bool hidden)
    {
        // The object stays inactive while it is built, so the point controller only starts once
        // IsHiddenPoint and the hidden point's children are in place.
        GameObject obj = new GameObject(name);
        obj.SetActive(false);
        obj.AddComponent<SpriteRenderer>();
        obj.AddComponent<BoxCollider2D>();
        obj.AddComponent<CommonPointController>().IsHiddenPoint = hidden;
        if (hidden)
        {
            // A hidden point needs these three named children. The level test looks up
            // content_idle once the point is selected and content_clicked after the pair's
            // replies.
            foreach (string child in new[] { "cloud", "content_idle", "content_clicked" })
            {
                new GameObject(child).transform.SetParent(obj.transform, false);
            }
        }
        obj.SetActive(true);
        return obj;
    }

    // The level as the flowchart opens it: texts in the current language, then matching allowed.
    void Open(bool ready = true)
    {
        // French is chosen before LocalazationHandle fills the bubbles, which is why the expected
        // texts carry the "fr: " prefix.
        LanguageManager.Instance.ChangeLanguage("fr");
        new GameObject("EventManager").AddComponent<MyEventManager>();
        level = Make<LevelController_6>();
        flow = level.gameObject.AddComponent<Flowchart>();
        level.BlackEffect.AddComponent<SpriteRenderer>();
        AddBubbleText(level.TalkBubbleBoy);
        AddBubbleText(level.TalkBubbleGirl);
        for (int i = 0; i < 6; i++)
        {
            boys[i] = Point("boy" + i, i == 3);
            girls[i] = Point("girl" + i, i == 5);
        }
        level.BoyPoints = boys;
        level.GirlPoints = girls;
        level.LocalazationHandle();
        // Passing ready as false leaves matching disabled, so clicks only move the selection until
        // IsReadyBeClicked is called.
        if (ready) level.IsReadyBeClicked();
        Host.Frame();
    }

    static CommonPointController P(GameObject obj) { return obj.GetComponent<CommonPointController>(); }

    void Match(int i)
    {
        // Worked timing from the first test: the girl's reply appears 2.05 s after the match and
        // clicking returns by about 6.05 s, so 6.1 s covers the whole pair.
        Host.Click(boys[i]);
        Host.Click(girls[i]);
        Host.Run(6.1f);
    }

    [Fact]
    public void ScrollingRevealsHiddenPointsAndMatchingPairsThreeToFiveSucceeds()
    {
        Open();
        GameController game = GameController._instance;
        // Opening level 6 marks album entries 7, 8 and 9.
        Assert.True(game.Chapter1_AlbumState[7] && game.Chapter1_AlbumState[8] && game.Chapter1_AlbumState[9]);
        // The hidden boys[3] starts fully transparent, and clicking it selects nothing while it is
        // still hidden.
        Assert.Equal(0f, Alpha(boys[3]));
        Host.Click(boys[3]);
        Assert.False(P(boys[3]).IsSelected);

        // A positive wheel axis held for half a second reveals the hidden points and darkens
        // BlackEffect to alpha 0.8. The axis is then set back to zero so later frames see no
        // scrolling.
        Host.SetAxis("Mouse ScrollWheel", 0.1f);
        Host.Run(0.5f);
        Host.SetAxis("Mouse ScrollWheel", 0f);
        Assert.Equal(1f, Alpha(boys[3]));
        Assert.Equal(0.8f, level.BlackEffect.GetComponent<SpriteRenderer>().color.a, 3);

        Host.Click(boys[3]);
        Host.Frame();
        Assert.True(P(boys[3]).IsSelected);
        Assert.True(boys[3].transform.Find("content_idle").gameObject.activeSelf);
        Host.Click(girls[3]);
        // A match marks both points triggered at once, while the girl's reply only follows later.
        Assert.True(P(boys[3]).IsAlreadyTriggered && P(girls[3]).IsAlreadyTriggered);
        // The bubble keys are one-based while the arrays are zero-based, so pair index 3 shows
        // boycontent_4.
        Assert.Equal(new[] { "fr: Level6.boycontent_4" }, Texts(level.TalkContent));
        // IsPlayerCanClick stays false through both bubbles and returns only after 2.05 + 4 s.
        Assert.False(game.IsPlayerCanClick);
        Host.Run(2.05f);
        Assert.Equal(new[] { "fr: Level6.boycontent_4", "fr: Level6.girlcontent_4" }, Texts(level.TalkContent));
        Assert.True(boys[3].transform.Find("content_clicked").gameObject.activeSelf);
        Host.Run(4f);
        Assert.True(game.IsPlayerCanClick);

        Match(4);
        // Success runs only once pairs 3, 4 and 5 are all matched, so its count is still zero
        // after pair 4.
        Assert.Equal(0, flow.FindBlock("Success").ExecutionCount);
        Match(5);
        Assert.Equal(1, flow.FindBlock("Success").ExecutionCount);
        // The variable keeps the flowchart's spelling IsSucess. Once it is set,
        // SaveDataFromGameControl sets IsChapter6_Common_Success.
        flow.SetBooleanVariable("IsSucess", true);
        level.SaveDataFromGameControl();
        Assert.True(game.IsChapter6_Common_Success);
        level.NextLevel();
        AssertScene("level7");
    }

    [Fact]
    public void OnlyTheOtherGroupsPointOfTheSameIndexMatchesOnceAllowed()
    {
        // With matching not yet allowed, clicking boys[0] and then girls[0] only moves the
        // selection from the boy to the girl. Nothing is triggered.
        Open(false);
        Host.Click(boys[0]);
        Host.Click(girls[0]);
        Assert.False(P(girls[0]).IsAlreadyTriggered);
        Assert.False(P(boys[0]).IsSelected);
        Assert.True(P(girls[0]).IsSelected);

        level.IsReadyBeClicked();
        // Once matching is allowed, each click on a point of a different index replaces the
        // selection. After girls[1], boys[2] and boys[1], only boys[1] is selected and nothing has
        // matched.
        Host.Click(girls[1]);
        Host.Click(boys[2]);
        Host.Click(boys[1]);
        Assert.False(P(boys[1]).IsAlreadyTriggered);
        Assert.True(P(boys[1]).IsSelected);
        Assert.False(P(girls[0]).IsSelected || P(girls[1]).IsSelected || P(boys[2]).IsSelected);
        // Clicks are ignored while a pair's bubbles play.
        Host.Click(girls[1]);
        Assert.True(P(girls[1]).IsAlreadyTriggered);
        // girls[2] is clicked during the replies of pair 1, so it is not selected.
        Host.Click(girls[2]);
        Assert.False(P(girls[2]).IsSelected);
    }

    [Fact]
    public void ClickingTheSelectedPointDeselectsItSoItsPartnerNoLongerMatches()
    {
        Open();
        // A second click on the selected boy clears his selection, so girls[0] then becomes a new
        // selection instead of completing the pair.
        Host.Click(boys[0]);
        Host.Click(boys[0]);
        Assert.False(P(boys[0]).IsSelected);
        Host.Click(girls[0]);
        Assert.False(P(girls[0]).IsAlreadyTriggered);
        Assert.True(P(girls[0]).IsSelected);
    }
}

/// <summary>
/// In level 8 the player either answers the chat through the menu dialog, which leads to Fail, or
/// drags the boy onto the girl. The drag switches the chat to the hidden replies and leads to
/// Success.
/// </summary>
public class Chapter1Level8Tests : Chapter1SceneTest
{
    LevelController_8 level;
    Flowchart flow;
    MenuDialog menu;
    Camera cam;
    GameObject girl;

    void Open()
    {
        LanguageManager.Instance.ChangeLanguage("en");
        new GameObject("EventManager").AddComponent<MyEventManager>();
        // The camera at z -10 is the one DragBoyTo converts world points through.
        cam = new GameObject("Main Camera").AddComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        level = Make<LevelController_8>();
        flow = level.gameObject.AddComponent<Flowchart>();
        menu = level.menudialog.AddComponent<MenuDialog>();
        AddBubbleText(level.BoyChatBubble);
        AddBubbleText(level.BoyChatBubble2);
        AddBubbleText(level.GirlChatBubble);
        girl = new GameObject("Girl");
        // The boy and the girl start 6 units apart on the x axis. The girl object is handed to the
        // boy's DropItemController as its drop target.
        girl.transform.position = new Vector3(3, 0, 0);
        level.Boy.transform.position = new Vector3(-3, 0, 0);
        level.Boy.AddComponent<BoxCollider2D>();
        level.Boy.AddComponent<DropItemController>().Girl = girl;
        Host.Frame();
        level.LocalazationHandle();
    }

    /// <summary>
    /// Converts a world point to screen space with the scene camera, since Host.Drag is given a
    /// screen position.
    /// </summary>
    void DragBoyTo(Vector3 world) { Host.Drag(level.Boy, cam.WorldToScreenPoint(world)); }

    [Fact]
    public void DraggingTheBoyOntoTheGirlSwitchesToTheHiddenRepliesAndSucceeds()
    {
        Open();
        // OnForeSayDone starts the chat. About a second later the girl's first line is shown and
        // WaittingAnswer has run. The ordinary chat uses Level2 text keys.
        level.OnForeSayDone();
        Host.Run(1.05f);
        Assert.Equal(new[] { "en: Level2.chatcontent_girl_1" }, Texts(level.TalkContent));
        Assert.Equal(1, flow.FindBlock("WaittingAnswer").ExecutionCount);
        RunUntil(() => menu.Options.Count == 2);
        Assert.Equal("en: Level2.chatcontent_boy_1", menu.Options[0].text);

        // The point (2.5, 0.3) is about 0.58 units from the girl at (3, 0), close enough to count
        // as a drop on her. The menu's options are gone by the next frame.
        DragBoyTo(new Vector3(2.5f, 0.3f, 0));
        Host.Frame();
        Assert.Empty(menu.Options);
        RunUntil(() => flow.FindBlock("Success").ExecutionCount == 1);
        // The hidden transcript has 13 bubbles: hidden boy lines at indexes 3 and 7, and a hidden
        // girl line last.
        string[] texts = Texts(level.TalkContent);
        Assert.Equal("en: Level8.chatcontent_boy_hidden_1", texts[3]);
        Assert.Equal("en: Level8.chatcontent_boy_hidden_2", texts[7]);
        Assert.Equal("en: Level8.chatcontent_girl_hidden_3", texts[texts.Length - 1]);
        Assert.Equal(13, texts.Length);
        Assert.Equal(0, flow.FindBlock("Fail").ExecutionCount);

        // Setting IsSuccess lets saving set IsChapter8_Listen_Success and album entry 12.
        flow.SetBooleanVariable("IsSuccess", true);
        level.SaveDataFromGameControl();
        Assert.True(GameController._instance.IsChapter8_Listen_Success);
        Assert.True(GameController._instance.Chapter1_AlbumState[12]);
        level.NextLevel();
        AssertScene("level9");
    }

    [Fact]
    public void AnsweringThroughTheMenuSplitsTheRepliesAndFails()
    {
        Open();
        // Before the chat starts, and far from the girl, a drag raises nothing.
        DragBoyTo(girl.transform.position);
        // The drag made before OnForeSayDone left the boy where he started.
        Assert.Equal(new Vector3(-3, 0, 0), level.Boy.transform.position);
        level.OnForeSayDone();
        // Once the chat has started the boy does follow the drag, to y = 2. That point is about
        // 3.6 units from the girl, too far to count as a drop, so the menu still offers two
        // options.
        DragBoyTo(new Vector3(0, 2, 0));
        RunUntil(() => menu.Options.Count == 2);
        Assert.Equal(2f, level.Boy.transform.position.y, 3);

        // Choose(1) picks the second option and returns true, which runs Answer2. The test then
        // calls AnswerHandle2 itself, because the blocks' own calls are not played here.
        Assert.True(menu.Choose(1));
        Host.Frame();
        Assert.Equal(1, flow.FindBlock("Answer2").ExecutionCount);
        level.AnswerHandle2();
        RunUntil(() => menu.gameObject.activeSelf && menu.Options.Count == 2);
        Assert.Equal("en: Level2.chatcontent_boy_4", Texts(level.TalkContent)[3]);
        Assert.Equal("en: Level2.chatcontent_boy_5", menu.Options[0].text);
        menu.Choose(0);
        Host.Frame();
        level.AnswerHandle1();
        RunUntil(() => flow.FindBlock("Fail").ExecutionCount == 1);
        string[] texts = Texts(level.TalkContent);
        // On the menu path the boy's seventh line at index 7 is followed by a "......" bubble.
        Assert.Equal(new[] { "en: Level2.chatcontent_boy_7", "......" }, new[] { texts[7], texts[8] });
        Assert.Equal(0, flow.FindBlock("Success").ExecutionCount);
        level.SaveDataFromGameControl();
        // The success variable was never set, so saving leaves album entry 12 false.
        Assert.False(GameController._instance.Chapter1_AlbumState[12]);
    }
}

/// <summary>
/// Level 9 swaps the sitting girl for the standing one after two counted crash clicks. Clicks count
/// only after IsReadyBeClicked, and only if no menu choice came first.
/// </summary>
public class Chapter1Level9Tests : Chapter1SceneTest
{
    LevelController_9 level;
    Flowchart flow;

    void Open()
    {
        level = Make<LevelController_9>();
        flow = level.gameObject.AddComponent<Flowchart>();
        level.Crashes = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            level.Crashes[i] = new GameObject("crash" + i);
            level.Crashes[i].AddComponent<SpriteRenderer>();
            // The crash colliders start disabled. IsReadyBeClicked enables both and Success
            // disables them again.
            level.Crashes[i].AddComponent<BoxCollider2D>().enabled = false;
        }
        level.standgirl.AddComponent<SpriteRenderer>();
        // The standing girl starts inactive. Success activates her and fades her in over about a
        // second while the sitting girl fades out.
        level.standgirl.SetActive(false);
        level.sitgirl.AddComponent<SpriteRenderer>();
        Host.Frame();
    }

    bool Clickable(int i) { return level.Crashes[i].GetComponent<BoxCollider2D>().enabled; }

    [Fact]
    public void TwoCrashClicksSwapTheGirlsAndSucceed()
    {
        Open();
        Assert.Equal(0f, Alpha(level.standgirl));
        // Crash clicks reach the level through the flowchart's click blocks, once it allows them.
        level.OnHidenObjClicked();
        level.IsReadyBeClicked();
        Assert.True(Clickable(0) && Clickable(1));
        // The click made before IsReadyBeClicked did not count, so Success needs this click and
        // the next one.
        level.OnHidenObjClicked();
        Assert.Equal(0, flow.FindBlock("Success").ExecutionCount);
        level.OnHidenObjClicked();
        Assert.Equal(1, flow.FindBlock("Success").ExecutionCount);
        Assert.False(Clickable(0) || Clickable(1));
        Assert.True(level.standgirl.activeSelf);
        Host.Run(1.1f);
        Assert.Equal(0f, Alpha(level.sitgirl));
        Assert.Equal(1f, Alpha(level.standgirl));
        // Any click after Success runs nothing further.
        level.OnHidenObjClicked();
        Assert.Equal(1, flow.FindBlock("Success").ExecutionCount);

        flow.SetBooleanVariable("IsSucess", true);
        level.SaveDataFromGameControl();
        Assert.True(GameController._instance.IsChapter9_Contain_Success);
        Assert.True(GameController._instance.Chapter1_AlbumState[13]);
        level.NextLevel();
        AssertScene("level10");
    }

    [Fact]
    public void AMenuChoiceFirstStopsTheCrashClicks()
    {
        Open();
        level.IsReadyBeClicked();
        // A menu choice before any crash click stops the crash clicks from counting. Saving then
        // leaves the chapter flag and album entry 13 false.
        level.OnMenuBeClicked();
        level.OnHidenObjClicked();
        level.OnHidenObjClicked();
        Assert.Equal(0, flow.FindBlock("Success").ExecutionCount);
        Assert.False(level.standgirl.activeSelf);
        level.SaveDataFromGameControl();
        Assert.False(GameController._instance.IsChapter9_Contain_Success);
        Assert.False(GameController._instance.Chapter1_AlbumState[13]);
    }
}

/// <summary>
/// Level 10 adds up the chapters' results into a score. A score below 8 gives the bad ending, 8 up
/// to below 15 the good ending, and 15 the perfect ending; the flowchart variables, letter
/// background and ending records follow from it.
/// </summary>
public class Chapter1Level10Tests : Chapter1SceneTest
{
    LevelController_10 level;
    Flowchart flow;

    // Scores 1, 1, 1, 2, 2, 3, 2, 3 for chapters 1, 2, 4, 5, 6, 7, 8, 9.
    void Open(bool c1, bool c2, bool c4, bool c5, bool c6, bool c7, bool c8, bool c9)
    {
        // Host.Reset runs before each build, because the second test calls Open three times
        // against the same statics.
        Host.Reset();
        GameController game = GameController._instance;
        game.IsChapter1_Success = c1;
        game.IsChapter2_Movie_Success = c2;
        game.IsChapter4_Food_Success = c4;
        game.IsChapter5_HoldHand_Success = c5;
        game.IsChapter6_Common_Success = c6;
        game.IsChapter7_Argue_Success = c7;
        game.IsChapter8_Listen_Success = c8;
        game.IsChapter9_Contain_Success = c9;
        level = Make<LevelController_10>();
        flow = level.gameObject.AddComponent<Flowchart>();
        // Two separate sprite objects let Assert.Same tell which letter background
        // SetFlowChartData picked.
        level.LetterBG_BE = new Sprite();
        level.LetterBG_GE = new Sprite();
    }

    [Fact]
    public void TheChaptersResultsPickTheEndingThatNextLevelRecords()
    {
        // Chapters 1, 2, 4, 5, 6 and 8 give 1+1+1+2+2+2 = 9 points. That is at least 8 and below
        // 15, so IsGE is set and IsPE is not.
        Open(true, true, true, true, true, false, true, false);
        level.SetFlowChartData();
        Assert.True(flow.GetBooleanVariable("IsGE"));
        Assert.False(flow.GetBooleanVariable("IsPE"));
        // The flowchart also gets per-chapter flags: IsListen_Success follows chapter 8, and
        // IsBalance_Success is false in this run.
        Assert.True(flow.GetBooleanVariable("IsListen_Success"));
        Assert.False(flow.GetBooleanVariable("IsBalance_Success"));
        Assert.Same(level.LetterBG_GE, level.LetterBG.sprite);

        // NextLevel records the good ending on GameController, marks album entries 14 and 16, and
        // loads the title scene.
        level.NextLevel();
        GameController game = GameController._instance;
        Assert.True(game.IsGE && !game.IsBE && !game.IsPE);
        Assert.True(game.Chapter1_AlbumState[14] && game.Chapter1_AlbumState[16]);
        AssertScene("Title");
        // After Host.Reset(true) the new GameController still holds the good ending at index 1 of
        // Chapter1_Ending and album entry 14, which shows that NextLevel saved them.
        Host.Reset(true);
        game = GameController._instance;
        Assert.Equal(new[] { false, true, false }, game.Chapter1_Ending);
        Assert.True(game.Chapter1_AlbumState[14]);
    }

    [Fact]
    public void SevenPointsIsTheBadEndingEightTheGoodAndFifteenThePerfect()
    {
        // 1+1+1+2+2 = 7 points, one short of 8, gives the bad ending: the BE background, index 0
        // of Chapter1_Ending and album entry 15.
        Open(true, true, true, true, true, false, false, false);
        level.SetFlowChartData();
        Assert.False(flow.GetBooleanVariable("IsGE") || flow.GetBooleanVariable("IsPE"));
        Assert.Same(level.LetterBG_BE, level.LetterBG.sprite);
        level.NextLevel();
        Assert.True(GameController._instance.IsBE);
        Assert.Equal(new[] { true, false, false }, GameController._instance.Chapter1_Ending);
        Assert.True(GameController._instance.Chapter1_AlbumState[15]);

        // Chapters 6, 7 and 9 alone give 2+3+3 = 8 points, exactly enough for the good ending.
        Open(false, false, false, false, true, true, false, true);
        level.SetFlowChartData();
        Assert.True(flow.GetBooleanVariable("IsGE"));

        // All eight chapters give 15 points, the perfect ending. IsPE is set without IsGE, the
        // letter background is still the good one, and album entries 17 and 18 are set but 16 is
        // not.
        Open(true, true, true, true, true, true, true, true);
        level.SetFlowChartData();
        Assert.True(flow.GetBooleanVariable("IsPE") && !flow.GetBooleanVariable("IsGE"));
        Assert.Same(level.LetterBG_GE, level.LetterBG.sprite);
        level.NextLevel();
        GameController game = GameController._instance;
        Assert.Equal(new[] { false, false, true }, game.Chapter1_Ending);
        Assert.True(game.IsPE && game.Chapter1_AlbumState[17] && game.Chapter1_AlbumState[18] && !game.Chapter1_AlbumState[16]);
    }
}

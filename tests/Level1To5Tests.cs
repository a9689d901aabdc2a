/*
 * Drives the five chapter 1 levels through their public handlers, with the flowchart, dialogs and
 * option panel built in code. Chapter1LevelTest holds the shared set-up: Sounds makes one
 * sound-effect controller, and Level makes the level with Make, then attaches the Flowchart, the
 * option panel and the dialog components to the objects Make put in its fields. Small readers
 * fetch a field, a block, an alpha or an album flag. The test classes send the level's messages in
 * the order a player's session would, step frames through Host, and check block execution counts,
 * fades, saved GameController state and the scene loaded next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Fungus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The scene's part for chapter 1's levels: the level object with its flowchart, the say and menu dialogs, the option panel.
public abstract class Chapter1LevelTest : GameTest
{
    /// <summary>
    /// The scene callback runs inside Make, before the level's Awake, so it can fill fields with
    /// art or arrays; the flowchart, option panel and dialog components are added only after Make
    /// returns, onto the objects Make created in the level's fields.
    /// </summary>
    protected static T Level<T>(Action<T> scene = null) where T : MonoBehaviour
    {
        // The sound controller comes first, so it already exists while the level wakes.
        Sounds();
        T level = Make<T>(null, scene);
        level.gameObject.AddComponent<Flowchart>();
        // The panel is made through Make so its own fields are filled too, then hidden, since
        // pause is expected to show it.
        GameObject option = Make<OptionController>().gameObject;
        option.SetActive(false);
        // Puts this panel in the level's OptionUI field in place of whatever object Make had given
        // it.
        typeof(T).GetField("OptionUI").SetValue(level, option);
        Field(level, "saydialog").AddComponent<Writer>();
        Field(level, "saydialog").AddComponent<DialogInput>();
        Field(level, "menudialog").AddComponent<MenuDialog>();
        return level;
    }

    protected static void Sounds()
    {
        // At most one controller: any later call finds the first and returns.
        if (UnityEngine.Object.FindObjectOfType(typeof(MySEController)) != null) return;
        // The mixer is registered under "SEController" before the controller is added, so it is
        // there when the controller loads it.
        Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
        new GameObject("MySEcontroller").AddComponent<MySEController>();
    }

    protected static MonoBehaviour Level(Type type)
    {
        // Finds the generic Level overload; Theory data gives a Type, so the type argument is
        // supplied at run time and the scene argument is null.
        MethodInfo make = typeof(Chapter1LevelTest).GetMethods(BindingFlags.NonPublic | BindingFlags.Static).First(m => m.Name == "Level" && m.IsGenericMethod);
        return (MonoBehaviour)make.MakeGenericMethod(type).Invoke(null, new object[] { null });
    }

    protected static GameObject Field(object level, string name) { return (GameObject)level.GetType().GetField(name).GetValue(level); }
    protected static Block Block(Component level, string name) { return level.GetComponent<Flowchart>().FindBlock(name); }
    protected static void Art(params GameObject[] objects) { foreach (GameObject go in objects) go.AddComponent<SpriteRenderer>(); }
    protected static float Alpha(GameObject go) { return go.GetComponent<SpriteRenderer>().material.color.a; }
    protected static Sprite NewSprite() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); }
    /// <summary>
    /// Reads chapter 1's album flags by index on the current GameController.
    /// </summary>
    protected static bool Album(int id) { return GameController._instance.Chapter1_AlbumState[id]; }
}

public class LevelPauseTests : Chapter1LevelTest
{
    /// <summary>
    /// Each level type gets the same checks on pause, resume and return to title.
    /// </summary>
    [Theory]
    [InlineData(typeof(LevelController_1))]
    [InlineData(typeof(LevelController_2))]
    [InlineData(typeof(LevelController_3))]
    [InlineData(typeof(LevelController_4))]
    [InlineData(typeof(LevelController_5))]
    public void PauseFreezesTheDialogsAndResumeRestoresExactlyThat(Type type)
    {
        MonoBehaviour level = Level(type);
        GameObject option = Field(level, "OptionUI"), say = Field(level, "saydialog"), menu = Field(level, "menudialog");
        GameController game = GameController._instance;
        // Set before pausing, as the panel's music slider is expected to show this value once
        // pause opens it.
        game.volume_music = 0.3f;
        // One frame lets the level's start-up work run before the first message.
        Host.Frame();

        level.SendMessage("OnGamePause");
        Assert.True(game.IsGamePaused);
        Assert.True(option.activeSelf);
        Assert.Equal(0.3f, option.GetComponent<OptionController>().slider_music.value);
        Assert.True(say.GetComponent<Writer>().Paused);
        Assert.False(say.GetComponent<DialogInput>().enabled);
        Assert.False(menu.activeSelf);
        level.SendMessage("OnGameStart");
        Assert.False(game.IsGamePaused);
        Assert.False(option.activeSelf);
        Assert.False(say.GetComponent<Writer>().Paused);
        Assert.True(say.GetComponent<DialogInput>().enabled);
        Assert.True(menu.activeSelf);

        // Hidden before pausing, the menu must stay hidden on resume: resume brings back only what
        // pause hid.
        menu.SetActive(false);
        level.SendMessage("OnGamePause");
        level.SendMessage("OnGameStart");
        Assert.False(menu.activeSelf);

        level.SendMessage("OnGamePause");
        // Leaving while paused must also clear the pause; the active scene is checked after one
        // more frame.
        level.SendMessage("BackToTitle");
        Host.Frame();
        Assert.False(game.IsGamePaused);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(typeof(LevelController_1))]
    [InlineData(typeof(LevelController_3))]
    [InlineData(typeof(LevelController_5))]
    public void HiddenObjectIsDeadBeforeTheFlowchartAllowsItAndAfterTheMenuRoute(Type type)
    {
        MonoBehaviour level = Level(type);
        Host.Frame();
        // The first click comes before IsReadyBeClicked and the second after OnMenuBeClicked;
        // neither may start Success.
        level.SendMessage("OnHidenObjClicked");
        level.SendMessage("IsReadyBeClicked");
        level.SendMessage("OnMenuBeClicked");
        level.SendMessage("OnHidenObjClicked");
        Assert.Equal(0, Block(level, "Success").ExecutionCount);
    }
}

public class Level1Tests : Chapter1LevelTest
{
    [Fact]
    public void HiddenObjectRunsSuccessOnceAndTheGirlSmiles()
    {
        // Sprite renderers on the two girl pictures let Alpha read their fades; the smiling one
        // starts at alpha 0.
        LevelController_1 level = Level<LevelController_1>(l => Art(l.GirlPainting, l.GirlSmiling));
        GameController game = GameController._instance;
        Block success = Block(level, "Success");
        Host.Frame();
        Assert.Equal(0f, Alpha(level.GirlSmiling));

        level.IsReadyBeClicked();
        // A paused game ignores the click, so Success stays at zero until the pause is lifted.
        game.IsGamePaused = true;
        level.OnHidenObjClicked();
        Assert.Equal(0, success.ExecutionCount);
        game.IsGamePaused = false;
        level.OnHidenObjClicked();
        // A second click after success must not run the block again.
        level.OnHidenObjClicked();
        Assert.Equal(1, success.ExecutionCount);
        // 1.1 s is enough for the fade from the painting to the smiling girl to finish.
        Host.Run(1.1f);
        Assert.Equal(0f, Alpha(level.GirlPainting));
        Assert.Equal(1f, Alpha(level.GirlSmiling));

        // Set as the flowchart would set it, then saved into IsChapter1_Success.
        level.GetComponent<Flowchart>().SetBooleanVariable("IsSuccess", true);
        level.SaveDataFromGameControl();
        Assert.True(game.IsChapter1_Success);
        // NextLevel must also clear a pause that is still on; level2 is checked after a frame.
        game.IsGamePaused = true;
        level.NextLevel();
        Host.Frame();
        Assert.False(game.IsGamePaused);
        Assert.Equal("level2", SceneManager.GetActiveScene().name);
    }
}

public class Level2Tests : Chapter1LevelTest
{
    /// <summary>
    /// The scene callback adds the UI components the chat uses to the objects Make placed in the
    /// level's fields, and nests ChatContent under ChatView. feedPicture goes only in the French
    /// sprite list, so finding it on the post shows the French list was chosen.
    /// </summary>
    static LevelController_2 Chat(Sprite feedPicture)
    {
        return Level<LevelController_2>(l =>
        {
            l.BoyChatBubble.AddComponent<Text>();
            l.GirlChatBubble.AddComponent<Text>();
            // The scroll view starts at the top (1); the first test expects 0, the bottom, once
            // the chat has ended.
            l.ChatView.AddComponent<ScrollRect>().verticalNormalizedPosition = 1;
            l.ChatContent.transform.SetParent(l.ChatView.transform, false);
            l.ChatButton.AddComponent<Image>();
            l.FriendCircleButton.AddComponent<Image>();
            l.FriendCircles = new[] { new GameObject("Post").AddComponent<Image>() };
            l.FriendCircleSprites_fr = new[] { feedPicture };
            l.FriendCircleSprites_en = new[] { NewSprite() };
            l.FriendCircleButton_On_foreign = NewSprite();
        });
    }

    // Runs the chat until the reply menu shows; checks its options.
    static MenuDialog WaitMenu(LevelController_2 level, int count)
    {
        MenuDialog menu = level.menudialog.GetComponent<MenuDialog>();
        // Up to 1200 frames, stopping as soon as the menu is active with options; a timeout then
        // fails on the count assert just as a wrong count would.
        for (int i = 0; i < 1200 && !(menu.gameObject.activeSelf && menu.Options.Count > 0); i++) Host.Frame();
        Assert.Equal(count, menu.Options.Count);
        return menu;
    }

    // The player's choice; the target block calls AnswerHandleN as the flowchart's block does.
    static void Pick(LevelController_2 level, int option, int count)
    {
        MenuDialog menu = WaitMenu(level, count);
        // option is 1-based, as in the AnswerHandleN names; Options and Choose are 0-based.
        Block target = menu.Options[option - 1].targetBlock;
        int runs = target.ExecutionCount;
        Assert.True(menu.Choose(option - 1));
        Host.Frame();
        // Choose must start the option's block within one frame.
        Assert.Equal(runs + 1, target.ExecutionCount);
        level.SendMessage("AnswerHandle" + option);
    }

    static string[] Bubbles(LevelController_2 level)
    {
        Transform content = level.ChatContent.transform;
        // Bubble texts read like "fr: Level2.chatcontent_girl_1"; stripping the prefix leaves
        // "girl_1", so the expected lists name only the line.
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<Text>().text.Replace("fr: Level2.chatcontent_", "")).ToArray();
    }

    [Fact]
    public void ChatRunsInTheLanguageAndTheFeedAddsTheRightFilm()
    {
        LanguageManager.Instance.ChangeLanguage("fr");
        Sprite feedPicture = NewSprite();
        LevelController_2 level = Chat(feedPicture);
        Host.Frame();
        // Loading level 2 unlocks albums 1 and 2.
        Assert.True(Album(1) && Album(2));
        // With fr as the language, localisation writes it to the flowchart's Language variable and
        // puts the French feed picture on the post.
        level.LocalazationHandle();
        Assert.Equal("fr", level.GetComponent<Flowchart>().GetStringVariable("Language"));
        Assert.Same(feedPicture, level.FriendCircles[0].sprite);

        level.OnForeSayDone();
        // Option 1 of 2, then option 2 of 2; the next menu has a single option, boy_9.
        Pick(level, 1, 2);
        Pick(level, 2, 2);
        MenuDialog menu = WaitMenu(level, 1);
        Assert.Equal("fr: Level2.chatcontent_boy_9", menu.Options[0].text);
        // Opening the feed hides the chat, its red dot and the pending menu, and the feed button
        // takes its foreign-language on sprite.
        level.OnFriendButtonPressed();
        Assert.False(level.ChatView.activeSelf || level.RedDot.activeSelf || menu.gameObject.activeSelf);
        Assert.Same(level.FriendCircleButton_On_foreign, level.FriendCircleButton.GetComponent<Image>().sprite);
        level.OnChatButtonPressed();
        Assert.True(level.ChatView.activeSelf && menu.gameObject.activeSelf);
        Pick(level, 1, 1);
        // The next replies arrive while the feed is open, into the hidden chat.
        level.OnFriendButtonPressed();
        // The four film choices, Answer1 to Answer4, arrive while the feed is open; the fourth is
        // movie4, and picking it leads to the end of the chat.
        menu = WaitMenu(level, 4);
        level.OnChatButtonPressed();
        Assert.Equal(new[] { "Answer1", "Answer2", "Answer3", "Answer4" }, menu.Options.Select(o => o.targetBlock.BlockName));
        Assert.Equal("fr: Level2.movie4", menu.Options[3].text);
        Pick(level, 4, 4);
        Block end = Block(level, "EndBlock");
        // Same 1200-frame limit as WaitMenu, here for the end block.
        for (int i = 0; i < 1200 && end.ExecutionCount == 0; i++) Host.Frame();
        Assert.Equal(new[] { "girl_1", "girl_2", "girl_3", "boy_3", "girl_4", "girl_5", "girl_6", "boy_8", "girl_7", "boy_10",
            "girl_8", "girl_9", "boy_11", "girl_10", "girl_11", "girl_12", "girl_13", "boy_12" }, Bubbles(level));
        // The wait block ran 13 times along this route, and the chat view ends scrolled to the
        // bottom (0).
        Assert.Equal(13, Block(level, "WaittingAnswer").ExecutionCount);
        Assert.Equal(0f, level.ChatView.GetComponent<ScrollRect>().verticalNormalizedPosition);

        level.SaveDataFromGameControl();
        // Picking the film seen in the feed saves the movie as a success.
        Assert.True(GameController._instance.IsChapter2_Movie_Success);
    }

    [Fact]
    public void WithoutTheFeedTheFilmMenuHasThreeWrongFilms()
    {
        LanguageManager.Instance.ChangeLanguage("fr");
        LevelController_2 level = Chat(NewSprite());
        Host.Frame();
        level.LocalazationHandle();
        level.OnForeSayDone();
        // Options 1, 1 and 1 without opening the feed; the film menu then offers three options,
        // and option 3 is picked.
        Pick(level, 1, 2);
        Pick(level, 1, 2);
        Pick(level, 1, 1);
        Pick(level, 3, 3);
        Block end = Block(level, "EndBlock");
        for (int i = 0; i < 1200 && end.ExecutionCount == 0; i++) Host.Frame();
        // The first 12 bubbles are the shared start; after boy_11 this route shows girl_14 where
        // the feed route had a longer ending.
        Assert.Equal(new[] { "boy_11", "girl_14", "boy_12" }, Bubbles(level).Skip(12));
        level.SaveDataFromGameControl();
        // No film from the feed, so the movie is saved as not a success.
        Assert.False(GameController._instance.IsChapter2_Movie_Success);
    }

    [Fact]
    public void LikingEveryPostSetsAllLike()
    {
        Sprite like = NewSprite(), unlike = NewSprite();
        // Each like button sits on an object with an Image, whose sprite the button swaps.
        LikeButton[] buttons = Enumerable.Range(0, 3).Select(i => new GameObject("Like" + i).AddComponent<Image>().gameObject.AddComponent<LikeButton>()).ToArray();
        foreach (LikeButton b in buttons)
        {
            b.likeimage = like;
            b.unlikeimage = unlike;
            // One click each likes every post; a second click on the last one below unlikes it.
            b.OnClikeHandle();
        }
        buttons[2].OnClikeHandle();
        // CheckAllLike gets the buttons before its Awake; the flag is read after a frame, and
        // again after the last post is liked back.
        Make<CheckAllLike>(null, c => c.likebuttons = buttons);
        Host.Frame();
        Assert.False(GameController._instance.IsChapter2_AllLike);
        Assert.Same(unlike, buttons[2].GetComponent<Image>().sprite);

        buttons[2].OnClikeHandle();
        Host.Frame();
        Assert.True(GameController._instance.IsChapter2_AllLike);
        Assert.Same(like, buttons[2].GetComponent<Image>().sprite);
    }
}

// Marks the objects that a level instantiates from a prefab, so a test can find them as the player sees them.
public class Spawned : MonoBehaviour
{
    /// <summary>
    /// Static and shared across tests; Level3Tests clears it in its constructor so each test sees
    /// only its own spawns.
    /// </summary>
    public static readonly List<GameObject> All = new List<GameObject>();
    /// <summary>
    /// Awake adds the object, so each instance made from a marked prefab lands in the list as it is
    /// created.
    /// </summary>
    void Awake() { All.Add(gameObject); }
}

public class Level3Tests : Chapter1LevelTest
{
    public Level3Tests() { Spawned.All.Clear(); }

    static GameObject Prefab(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        foreach (Type t in components) go.AddComponent(t);
        go.AddComponent<Spawned>();
        // Registered under its own name, as a level would load it from Resources.
        Host.AddResource(name, go);
        // The prefab is an active object, so adding Spawned already ran its Awake and listed it;
        // removing it leaves only instances in All.
        Spawned.All.Remove(go);
        return go;
    }

    static GameObject Store(string name, bool good)
    {
        GameObject go = Prefab(name, typeof(StoreController), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Animator));
        go.GetComponent<StoreController>().IsGoodStore = good;
        return go;
    }

    static FolderController Folder(int maxscore)
    {
        Sounds();
        // maxscore is set in the scene callback so it is in place before the folder's Awake.
        FolderController folder = Make<FolderController>("Folder", f => f.maxscore = maxscore);
        folder.gameObject.AddComponent<Animator>();
        folder.transform.position = new Vector3(7, -3, 0);
        return folder;
    }

    static LevelController_3 Restaurant()
    {
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        return Level<LevelController_3>(l =>
        {
            l.GoodStores = new[] { Store("Good", true) };
            l.BadStores = new[] { Store("Bad1", false), Store("Bad2", false) };
            l.MagicCap = Prefab("MagicCap", typeof(Animator), typeof(MagicCapAnimeController), typeof(KillSelfHandle));
            // Folder is made inside Level's callback after Level has called Sounds, so Folder's
            // own Sounds call returns at once.
            l.folder = Folder(11).gameObject;
        });
    }

    [Fact]
    public void HiddenObjectThenAPerfectRestaurantHunt()
    {
        LevelController_3 level = Restaurant();
        GameController game = GameController._instance;
        FolderController folder = level.folder.GetComponent<FolderController>();
        Host.Frame();
        Assert.True(Album(3));
        level.IsReadyBeClicked();
        level.OnHidenObjClicked();
        level.OnHidenObjClicked();
        Assert.Equal(1, Block(level, "Success").ExecutionCount);

        // Starts the hunt; the loop below plays it by clicking every good store as soon as it can
        // be clicked.
        level.OnPickResturantStart();
        Block gameOver = Block(level, "GameOver");
        GameObject[] shuffled = null;
        int shuffles = 0;
        // 60 * 400 frames bounds the hunt; it ends earlier once GameOver has run.
        for (int f = 0; f < 60 * 400 && gameOver.ExecutionCount == 0; f++)
        {
            // A copy, since clicks and frames can add to Spawned.All while it is walked; entries
            // may be destroyed, hence the null check.
            foreach (GameObject go in Spawned.All.ToArray())
            {
                StoreController store = go != null ? go.GetComponent<StoreController>() : null;
                if (store == null || !store.IsGoodStore || !store.IsCanClick || !go.activeInHierarchy) continue;
                // A good store waiting for a click while inside a cap means a shuffle has just
                // ended; MagicCaps is compared by reference, so each new caps array counts once as
                // one shuffle.
                if (store.IsWaittingPlayerClick && go.transform.parent != null && level.MagicCaps != shuffled)
                {
                    // The shuffle is over: the caps stand left to right in the array's order, the good ones closed over their store.
                    shuffled = level.MagicCaps;
                    shuffles++;
                    Assert.Equal(shuffled.OrderBy(c => c.transform.position.x), shuffled);
                    Assert.True(go.transform.parent.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ContainStore"));
                }
                Host.Click(go);
            }
            Host.Frame();
        }
        // GameOver ran once, after three shuffles.
        Assert.Equal(1, gameOver.ExecutionCount);
        Assert.Equal(3, shuffles);
        // The last pick may still be on its way to the folder.
        Host.Run(3f);
        // All 11 good stores reached the folder, and no cap object is left.
        Assert.Equal("11 / 11", folder.scoretext.text);
        Assert.DoesNotContain(Spawned.All, go => go != null && go.GetComponent<MagicCapAnimeController>() != null);

        level.SaveDataFromGameControl();
        Assert.True(game.IsChapter3_FindResturantPerfect);
        // 11 of 11 saves as tier 4, marks the hunt perfect and unlocks album 19; NextLevel then
        // loads level4.
        Assert.Equal(4, game.Int_Chapter3_Resturant_Found);
        Assert.True(Album(19));
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level4", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OpeningACapSendsItsStoreToTheFolder()
    {
        LevelController_3 level = Restaurant();
        FolderController folder = level.folder.GetComponent<FolderController>();
        Host.Frame();
        GameObject full = new GameObject("Cap");
        GameObject store = UnityEngine.Object.Instantiate(level.GoodStores[0]);
        // The store needs the folder to travel to it.
        store.GetComponent<StoreController>().folder = level.folder;
        store.transform.SetParent(full.transform, false);
        level.MagicCaps = new[] { full };
        // Opening the only cap lifts it to y = 4 and drops its store out of it into the folder,
        // one point of 11.
        level.OpenCap(0);
        Host.Run(4f);
        Assert.Equal(4f, full.transform.position.y);
        Assert.Null(store.transform.parent);
        Assert.Equal("1 / 11", folder.scoretext.text);
    }

    [Fact]
    public void SavingTurnsTheScoreIntoATierAndKeepsAnEarlierPerfect()
    {
        LevelController_3 level = Restaurant();
        GameController game = GameController._instance;
        FolderController folder = level.folder.GetComponent<FolderController>();
        Host.Frame();
        // Score to tier with a maximum of 11: 10 → 4, 8 → 3, 6 → 2, 5 → 1, 4 → 0; none of these is
        // 11, so none is perfect or unlocks album 19.
        foreach (int[] c in new[] { new[] { 10, 4 }, new[] { 8, 3 }, new[] { 6, 2 }, new[] { 5, 1 }, new[] { 4, 0 } })
        {
            folder.score = c[0];
            level.SaveDataFromGameControl();
            Assert.Equal(c[1], game.Int_Chapter3_Resturant_Found);
        }
        Assert.False(game.IsChapter3_FindResturantPerfect || Album(19));

        // An earlier perfect is loaded into the flowchart's IsPerfectRecord; saving then keeps
        // perfect and tier 4 even with a score of 4, but album 19 stays locked.
        game.IsChapter3_FindResturantPerfectBefore = true;
        level.LoadDataFromGameControl();
        Assert.True(level.GetComponent<Flowchart>().GetBooleanVariable("IsPerfectRecord"));
        level.SaveDataFromGameControl();
        Assert.True(game.IsChapter3_FindResturantPerfect);
        Assert.Equal(4, game.Int_Chapter3_Resturant_Found);
        Assert.False(Album(19));
    }

    [Fact]
    public void FolderScoreStaysWithinZeroAndMax()
    {
        FolderController folder = Folder(2);
        Host.Frame();
        // With a maximum of 2: a miss at 0 stays 0; three hits reach 2 and stop there, and the
        // last miss brings it to 1.
        folder.OnStoreEnter(false);
        Assert.Equal("0 / 2", folder.scoretext.text);
        foreach (bool good in new[] { true, true, true, false }) folder.OnStoreEnter(good);
        Assert.Equal("1 / 2", folder.scoretext.text);
        // The folder's animator is on its Folder state after these calls.
        Assert.True(folder.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Folder"));
    }

    [Fact]
    public void StoreAndTriggerClicksCountOnlyWhenNotPaused()
    {
        GameObject go = UnityEngine.Object.Instantiate(Store("Good", true));
        StoreController store = go.GetComponent<StoreController>();
        ClickTrigger trigger = new GameObject("Trigger").AddComponent<ClickTrigger>();
        trigger.gameObject.AddComponent<BoxCollider2D>();
        // While paused neither the store nor the trigger counts a click; both count once the pause
        // is lifted.
        GameController._instance.IsGamePaused = true;
        store.IsWaittingPlayerClick = true;
        Host.Click(go);
        Host.Click(trigger.gameObject);
        Assert.False(store.IsPlayerClicked);
        Assert.False(trigger.IsBeClicked);
        GameController._instance.IsGamePaused = false;
        Host.Click(go);
        Host.Click(trigger.gameObject);
        Assert.True(store.IsPlayerClicked);
        Assert.True(trigger.IsBeClicked);
    }

    [Fact]
    public void MagicCapShuffleKeepsScreenOrderAndOpeningSendsTheStoreToTheFolder()
    {
        new GameObject("Events").AddComponent<MyEventManager>();
        FolderController folder = Folder(3);
        GameObject[] caps = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            caps[i] = new GameObject("Cap" + i);
            // Caps stand 4 apart at x = -4, 0 and 4; only the middle one holds a good store.
            caps[i].transform.position = new Vector3(i * 4 - 4, 0.01760185f, 0);
            GameObject store = UnityEngine.Object.Instantiate(Store("Store" + i, i == 1));
            store.GetComponent<StoreController>().folder = folder.gameObject;
            store.transform.SetParent(caps[i].transform, false);
        }
        // The controller gets a copy of the array, so its reordering leaves caps as built and
        // caps[1] still names the good cap.
        MagicCapController controller = Make<MagicCapController>(null, c => c.MagicCaps = (GameObject[])caps.Clone());
        Host.Frame();
        bool done = false;
        MyEventManager.StartListening("ExchangeDone", () => done = true);
        // ExchangeDone marks the end of the shuffle; the wait is bounded at 60 * 30 frames.
        controller.ExchangeBegin(0);
        for (int i = 0; i < 60 * 30 && !done; i++) Host.Frame();
        Assert.True(done);
        Assert.Equal(controller.MagicCaps.OrderBy(c => c.transform.position.x), controller.MagicCaps);

        // The good cap's place after the shuffle is its index in the reordered array.
        int good = Array.FindIndex(controller.MagicCaps, c => c == caps[1]);
        controller.OpenCap(good);
        Host.Run(5f);
        // The opened cap ends 2 above its start in local y, and its store scores 1 of 3.
        Assert.Equal(2f, caps[1].transform.localPosition.y, 3);
        Assert.Equal("1 / 3", folder.scoretext.text);
    }
}

public class Level4Tests : Chapter1LevelTest
{
    static LevelController_4 Cinema()
    {
        return Level<LevelController_4>(l =>
        {
            Art(l.GirlBack, l.GirlSide, l.GirlSmile);
            // Credits start at local y = -682.
            l.subtitleContent.transform.localPosition = new Vector3(0, -682, 0);
        });
    }

    [Fact]
    public void CinemaShowsTheChosenFilmScrollsTheCreditsAndSavesTheMeal()
    {
        GameController game = GameController._instance;
        // Set before the level is made; the titles are checked before any frame, so the right film
        // is chosen while the level is built.
        game.IsChapter2_Movie_Success = true;
        game.Int_Chapter3_Resturant_Found = 3;
        LevelController_4 level = Cinema();
        Flowchart flow = level.GetComponent<Flowchart>();
        Assert.True(level.Title_RightMovie.activeSelf);
        Assert.False(level.Title_WrongMovie.activeSelf);
        Host.Run(1f);
        // 30 units per second: -682 + 30 = -652 after 1 s, and while paused it stays there.
        Assert.Equal(-652f, level.subtitleContent.transform.localPosition.y, 1);
        game.IsGamePaused = true;
        Host.Run(1f);
        Assert.Equal(-652f, level.subtitleContent.transform.localPosition.y, 1);
        game.IsGamePaused = false;
        Host.Run(60f);
        // Another 60 s at that rate would reach -652 + 1800 = 1148, so 1118 is where the scroll
        // stops.
        Assert.Equal(1118f, level.subtitleContent.transform.localPosition.y);

        level.LoadDataFromGameControl();
        // Loading copies the restaurant tier (3) and the film result into the flowchart; with a
        // right restaurant set, saving records the meal and unlocks album 4.
        Assert.Equal(3, flow.GetIntegerVariable("Int_Resturant_Num"));
        Assert.True(flow.GetBooleanVariable("Is_Movie_Right"));
        flow.SetBooleanVariable("Is_Resturant_Right", true);
        level.SaveDataFromGameControl();
        Assert.True(game.IsChapter4_Food_Success);
        Assert.True(Album(4));

        Assert.Equal(0f, Alpha(level.GirlSide));
        // Each fade finishes within 1.1 s: the side picture replaces the back one, then the smile
        // replaces the side.
        level.SetGirlTurn();
        Host.Run(1.1f);
        Assert.Equal(new[] { 0f, 1f, 0f }, new[] { Alpha(level.GirlBack), Alpha(level.GirlSide), Alpha(level.GirlSmile) });
        level.SetGirlSmile();
        Host.Run(1.1f);
        Assert.Equal(new[] { 0f, 0f, 1f }, new[] { Alpha(level.GirlBack), Alpha(level.GirlSide), Alpha(level.GirlSmile) });
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level5", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WrongFilmShowsItsTitleAndKeepsTheAlbumLocked()
    {
        // Without the movie success the wrong title shows; a right restaurant still saves the meal
        // but leaves album 4 locked.
        LevelController_4 level = Cinema();
        Assert.True(level.Title_WrongMovie.activeSelf);
        Assert.False(level.Title_RightMovie.activeSelf);
        Host.Frame();
        level.GetComponent<Flowchart>().SetBooleanVariable("Is_Resturant_Right", true);
        level.SaveDataFromGameControl();
        Assert.True(GameController._instance.IsChapter4_Food_Success);
        Assert.False(Album(4));
    }
}

public class Level5Tests : Chapter1LevelTest
{
    [Fact]
    public void HoverTiltsTheHandAndTheClickJoinsTheHands()
    {
        LevelController_5 level = Level<LevelController_5>(l =>
        {
            // The hand and its background start hidden and are shown by success.
            Art(l.HandBackGround, l.Hand);
            l.HandBackGround.SetActive(false);
            l.Hand.SetActive(false);
        });
        GameObject spot = new GameObject("Hidden");
        spot.AddComponent<BoxCollider2D>();
        // The hidden spot passes hover and leave to the level through CheckMouseHandle.
        spot.AddComponent<CheckMouseHandle>().controller = level;
        Flowchart flow = level.GetComponent<Flowchart>();
        Host.Frame();
        Assert.True(Album(5));
        Host.Hover(spot);
        Host.Run(0.6f);
        // Hovering tilts the boy's hand to 358°, that is -2°, within 0.6 s; leaving turns it back
        // to 0.
        Assert.Equal(358f, level.Boy_Hand.transform.localRotation.eulerAngles.z, 2);
        Host.Leave(spot);
        Host.Run(0.6f);
        Assert.Equal(0f, level.Boy_Hand.transform.localRotation.eulerAngles.z, 2);

        level.IsReadyBeClicked();
        level.OnHidenObjClicked();
        level.OnHidenObjClicked();
        Assert.Equal(1, Block(level, "Success").ExecutionCount);
        // Success shows the hand and its background.
        Assert.True(level.Hand.activeSelf && level.HandBackGround.activeSelf);
        Host.Hover(spot);
        Host.Run(1.1f);
        Assert.Equal(1f, Alpha(level.Hand));
        // After success, hovering fades the hand in and no longer tilts the boy's hand.
        Assert.Equal(0f, level.Boy_Hand.transform.localRotation.eulerAngles.z, 2);
        float x = level.Hand.transform.position.x;
        // Within 4 s the end block runs once; over the next 3 s the hand moves 2 units left.
        Host.Run(4f);
        Assert.Equal(1, Block(level, "EndBlock").ExecutionCount);
        Host.Run(3f);
        Assert.Equal(x - 2f, level.Hand.transform.position.x, 3);

        // Saving the flowchart's success records the held hands and unlocks album 6; NextLevel
        // loads level6.
        flow.SetBooleanVariable("IsSucess", true);
        level.SaveDataFromGameControl();
        Assert.True(GameController._instance.IsChapter5_HoldHand_Success);
        Assert.True(Album(6));
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level6", SceneManager.GetActiveScene().name);
    }
}

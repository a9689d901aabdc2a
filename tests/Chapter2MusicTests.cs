/*
 * Drives chapter 2's levels 2-2 to 2-6 through a simulated host. Each test class first builds the
 * objects its controller reads. It then steps frames, moves and presses the mouse, clicks, fires
 * events and calls the controller's entry points where animation events or Fungus blocks would.
 * Results are read back from flowchart block counts, animator states, renderer alphas,
 * GameController fields and the active scene's name. Level must run before Ran, because it creates
 * the Flowchart that Ran reads. After the language is set to "en", expected texts read "en: " plus
 * a key.
 */
using System;
using Fungus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// What chapter 2's levels 2-2 to 2-6 hold beside their controller: event hub, option panel, dialogs, camera, sounds.
public abstract class Chapter2MusicTest : GameTest
{
    /// <summary>
    /// Set by Level on the level's own object, so it is null until Level has run.
    /// </summary>
    protected Flowchart flow;

    /// <summary>
    /// Returns how many times the named block has run, so a block entered again raises the count;
    /// the tests compare these counts to fixed numbers.
    /// </summary>
    protected int Ran(string block) { return flow.FindBlock(block).ExecutionCount; }

    /// <summary>
    /// Creates the shared scene objects before the controller, so they already exist when
    /// Make&lt;T&gt; builds it; the Flowchart is added afterwards on the controller's object.
    /// </summary>
    protected T Level<T>() where T : MonoBehaviour
    {
        LanguageManager.Instance.ChangeLanguage("en");
        Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
        // Fills all 40 sound slots with one-second clips, so any sound key index from 0 to 39 has
        // a clip; the 2-4 test later swaps one slot for a shorter clip.
        AudioClip[] clips = new AudioClip[40];
        for (int i = 0; i < clips.Length; i++) clips[i] = new AudioClip { length = 1f };
        new GameObject("MySEcontroller").AddComponent<MySEController>().SEclips = clips;
        new GameObject("EventManager").AddComponent<MyEventManager>();
        // The option panel is a child of its holder object, and passing false keeps its local
        // position rather than its world position.
        new GameObject("OptionUI").transform.SetParent(new GameObject("OptionUIObj").transform, false);
        new GameObject("MenuDialog").AddComponent<MenuDialog>();
        GameObject say = new GameObject("SayDialog");
        say.AddComponent<Writer>();
        say.AddComponent<DialogInput>();
        // The camera sits at z = -10 facing the z = 0 plane where every test object is placed; 2-2
        // uses it to turn the seller's world position into a screen point.
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        T level = Make<T>();
        flow = level.gameObject.AddComponent<Flowchart>();
        return level;
    }

    /// <summary>
    /// Steps at most seconds × 60 frames, stopping early once done holds, then asserts done. For
    /// example, 6 s allows 360 frames, and (int) truncation makes 0.55 s allow 33.
    /// </summary>
    protected static void RunUntil(Func<bool> done, float seconds)
    {
        // The condition is checked before each frame, so if it already holds, no frame runs.
        for (int i = (int)(seconds * 60); i > 0 && !done(); i--) Host.Frame();
        Assert.True(done());
    }

    protected static GameObject At(string name, float x, float y, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        // worldPositionStays is true, so the object keeps the x and y given here after parenting;
        // path points in 2-3 are therefore world coordinates.
        if (parent != null) go.transform.SetParent(parent, true);
        return go;
    }

    /// <summary>
    /// Reads the alpha of the first Renderer's material, so it works for both SpriteRenderer and
    /// MeshRenderer objects.
    /// </summary>
    protected static float Alpha(GameObject go) { return go.GetComponent<Renderer>().material.color.a; }
}

public class Level22Tests : Chapter2MusicTest
{
    LevelController_22 level;

    /// <summary>
    /// Builds the 2-2 street. Boy and girl get animators, the seller and the piano become hidden
    /// items with colliders, and the pig gets its animator controller. The check points run from x
    /// = 2 down to -5, left of the boy at x = 5.
    /// </summary>
    void Street()
    {
        level = Level<LevelController_22>();
        new GameObject("MouseController").AddComponent<MyMouseController>();
        foreach (GameObject person in new[] { level.Boy, level.Girl })
        {
            person.AddComponent<SpriteRenderer>();
            person.AddComponent<Animator>();
            person.AddComponent<Person22>();
        }
        foreach (GameObject item in new[] { level.Boss, level.Piano })
        {
            item.AddComponent<SpriteRenderer>();
            item.AddComponent<BoxCollider2D>();
            item.AddComponent<HidenItemController>();
        }
        level.PigAnime.AddComponent<Animator>();
        level.PigAnime.AddComponent<PigAnimeController22>();
        foreach (GameObject bubble in new[] { level.Bubble_Food, level.Bubble_Gift })
        {
            new GameObject("Text").AddComponent<Text>().transform.SetParent(bubble.transform, false);
            // Each speech bubble is registered under its own name, and its Text child is what
            // Bubble reads from the copies placed under TalkContent.
            Host.AddResource(bubble.name, bubble);
        }
        level.Boy.transform.position = new Vector3(5, 0, 0);
        level.Girl.transform.position = new Vector3(6, 0, 0);
        level.Boss.transform.position = new Vector3(3, 2, 0);
        level.BuyFoodPos.transform.position = new Vector3(4, -2, 0);
        level.CheckPos.transform.position = new Vector3(2, 0, 0);
        level.CheckPos2.transform.position = new Vector3(0, 0, 0);
        level.EndDayCheckPos.transform.position = new Vector3(-5, 0, 0);
        Host.Frame();
    }

    /// <summary>
    /// Children of TalkContent keep their creation order: 0 is the sausage line, 1 the seller's
    /// refusal, 2 the closing line.
    /// </summary>
    string Bubble(int i) { return level.TalkContent.transform.GetChild(i).GetComponentInChildren<Text>().text; }
    bool PigAppears() { return level.PigAnime.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Appear"); }

    // The pig's "Appear" clip ends with the animation event that ends the day.
    void EndDay(int day)
    {
        // Waits up to 20 s (1200 frames) for the Appear state, then 1 s more, during which NextDay
        // must not run again on its own.
        RunUntil(PigAppears, 20);
        Host.Run(1);
        // Before AnimeDone the count is still day - 1, so the day's end waits on the event, not on
        // time.
        Assert.Equal(day - 1, Ran("NextDay"));
        level.PigAnime.GetComponent<PigAnimeController22>().AnimeDone();
        Host.Frame();
        Assert.Equal(day, Ran("NextDay"));
    }

    [Fact]
    public void CursorPullBuysFoodAndTwoSavedDaysLetThePianoBuyTheGift()
    {
        Street();
        Animator pig = level.PigAnime.GetComponent<Animator>();
        // Starting the level marks album entry 1 and raises the chapter's max level to 2.
        Assert.True(GameController._instance.Chapter2_AlbumState[1]);
        Assert.Equal(2, GameController._instance.Chapter2_MaxLevel);

        // Day 1: the cursor, near the seller, is pulled onto him and the boy buys a sausage.
        Vector3 boss = Camera.main.WorldToScreenPoint(level.Boss.transform.position);
        // Puts the cursor 300 px left of the seller's screen point; once the boy passes, it must
        // be within 108 px of that point.
        Host.MousePosition = boss - new Vector3(300, 0, 0);
        // Stands for the end of the opening talk, which starts day 1.
        level.OnForeSayDone();
        RunUntil(() => level.TalkContent.transform.childCount == 1, 6);
        Assert.True(Vector2.Distance(Host.MousePosition, boss) <= 108);
        Assert.Equal("en: Level22.SausageText", Bubble(0));
        Assert.True(level.Boy.GetComponent<Animator>().GetBool("IsFood"));
        // With food today the piano's seller refuses, and a second click within 4 s is ignored.
        RunUntil(() => Ran("WaitQuestion") == 1, 15);
        Assert.True(level.Piano.GetComponent<BoxCollider2D>().enabled);
        // Fires the piano's event directly instead of clicking, and the refusal appears as bubble
        // 1.
        MyEventManager.TriggerEvent("Piano");
        Assert.Equal("en: Level22.Boss2", Bubble(1));
        Host.Run(1);
        // Fired again 1 s later, the event adds no bubble, so the count stays at 2.
        MyEventManager.TriggerEvent("Piano");
        Assert.Equal(2, level.TalkContent.transform.childCount);
        Host.Run(7.5f);
        // 7.5 s later the piano's collider is off, closing the window.
        Assert.False(level.Piano.GetComponent<BoxCollider2D>().enabled);
        EndDay(1);
        // A day that ended with food makes the pig sad; the saving days below must not.
        Assert.True(pig.GetBool("IsSad"));

        // Days 2 and 3: the cursor is far off when the boy passes; nothing is bought, the savings grow.
        for (int day = 2; day <= 3; day++)
        {
            // Screen origin is far from the seller, so the cursor is not pulled and nothing is
            // bought.
            Host.MousePosition = Vector3.zero;
            // Resets the street for the next day; the boy starts without food.
            level.InitEveryThing();
            Assert.False(level.Boy.GetComponent<Animator>().GetBool("IsFood"));
            EndDay(day);
            Assert.False(pig.GetBool("IsSad"));
        }
        // No bubbles were added on days 2 and 3.
        Assert.Equal(2, level.TalkContent.transform.childCount);

        // Day 4: the piano clicked in its window buys the gift; the day never ends.
        level.InitEveryThing();
        RunUntil(() => Ran("WaitQuestion") == 4, 15);
        MyEventManager.TriggerEvent("Piano");
        // GameObject.Find only finds active objects, and Unity's bool conversion of null is false,
        // so the menu dialog is gone or inactive.
        Assert.False(GameObject.Find("MenuDialog"));
        Assert.True(pig.GetBool("IsCry"));
        Assert.True(PigAppears());
        Host.Run(1);
        level.PigAnime.GetComponent<PigAnimeController22>().AnimeDone();
        RunUntil(() => Ran("Success") == 1, 8);
        Assert.Equal("en: Level22.Boss3", Bubble(2));
        Assert.Equal(0, Alpha(level.Piano));
        Assert.Equal(1, Alpha(level.Boy));
        // The boy ends 1.7 units left of the girl and 0.02 below her, within 1e-4.
        Assert.True((level.Boy.transform.position - level.Girl.transform.position - new Vector3(-1.7f, 0.02f, 0)).magnitude < 1e-4f);
        Host.Run(20);
        // Twenty more seconds leave NextDay at 3, so day 4 never ends.
        Assert.Equal(3, Ran("NextDay"));

        // The success flag is cleared first so that only NextLevel can set it again, while
        // IsSuccess on the flowchart picks scene level2-3.
        flow.SetBooleanVariable("IsSuccess", true);
        GameController._instance.IsLevel22Success = false;
        level.NextLevel();
        Host.Frame();
        Assert.True(GameController._instance.IsLevel22Success);
        Assert.Equal("level2-3", SceneManager.GetActiveScene().name);
    }
}

public class Level23Tests : Chapter2MusicTest
{
    LevelController_23 level;

    /// <summary>
    /// The 2-2 result is set before the level is made, since LoadDataFromGameControl reads it later
    /// in Stage.
    /// </summary>
    void Stage(bool day22Success)
    {
        GameController._instance.IsLevel22Success = day22Success;
        level = Level<LevelController_23>();
        foreach (GameObject g in new[] { level.GirlOutLine, level.Girl, level.Boy_Work, level.Boy_Watch, level.Boy_Enjoy }) g.AddComponent<SpriteRenderer>();
        GameObject note = new GameObject("note");
        // The note template starts visible only inside the mask; the first test expects a caught
        // note to switch to None.
        note.AddComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        note.AddComponent<BoxCollider2D>();
        note.AddComponent<MelodyController_23>();
        Host.AddResource("note", note);
        level.Melodies_Original = new[] { note };
        // Three landing points at distance 1.5 from the origin: right, top and left.
        level.MelodiesEndPoss = new[] { At("end0", 1.5f, 0), At("end1", 0, 1.5f), At("end2", -1.5f, 0) };
        // The path runs (3,0), (3,3), (0,3); caught notes are expected at the first two points in
        // turn.
        At("p0", 3, 0, level.PathContainer.transform);
        At("p1", 3, 3, level.PathContainer.transform);
        At("p2", 0, 3, level.PathContainer.transform);
        FungusManager.Instance.MusicManager.GetComponent<AudioSource>().clip = new AudioClip { length = 60 };
        Host.Frame();
        level.LoadDataFromGameControl();
        level.OnForeSayDone();
    }

    // Each wave's notes land 1 s after they leave; each landed note is clicked once (and renamed, to find the next).
    static void CatchWaves(params int[] waves)
    {
        foreach (int wave in waves)
        {
            // 1.5 s after the wave starts, its notes have landed; each cycle takes 1.5 + 0.7 = 2.2
            // s.
            Host.Run(1.5f);
            for (int i = 0; i < wave; i++)
            {
                // Find returns any active match, and clicked clones keep their name, so the rename
                // is what makes it reach an uncaught note.
                GameObject note = GameObject.Find("note(Clone)");
                Host.Click(note);
                Assert.True(note.GetComponent<MelodyController_23>().IsClicked);
                note.name = "caught";
            }
            Host.Run(0.7f);
        }
    }

    [Fact]
    public void CaughtNotesCircleThePathAndLightTheGirlThenTheSuccessTalkRuns()
    {
        Stage(true);
        Assert.Equal(3, GameController._instance.Chapter2_MaxLevel);
        Assert.True(GameController._instance.Chapter2_AlbumState[2]);
        GameObject first = GameObject.Find("note(Clone)");
        // At 0.5 s the first note is still in flight, and the click must not catch it.
        Host.Run(0.5f);
        Host.Click(first);
        Assert.False(first.GetComponent<MelodyController_23>().IsClicked);
        CatchWaves(1);
        Assert.Equal(SpriteMaskInteraction.None, first.GetComponent<SpriteRenderer>().maskInteraction);
        // Waves 1, 2, 3 and 3 make nine notes in all; one caught gives an alpha up to 0.3 / 9 ≈
        // 0.0333 plus 1e-5.
        Assert.InRange(level.GirlOutLine.GetComponent<SpriteRenderer>().color.a, 0.02f, 0.3f / 9 + 1e-5f);
        Host.Run(0.4f);
        Assert.Equal(1, Alpha(level.Boy_Enjoy));
        Assert.Equal(0, Alpha(level.Boy_Watch));
        // 0.4 s after the catch, the note is within 0.2 of the first path point, and 2 s later
        // within 0.2 of the second.
        Assert.True(Vector3.Distance(first.transform.position, new Vector3(3, 0, 0)) < 0.2f);
        Host.Run(2);
        Assert.True(Vector3.Distance(first.transform.position, new Vector3(3, 3, 0)) < 0.2f);
        Assert.Equal(0, Ran("SucessBlock2"));

        CatchWaves(2, 3, 3);
        // All nine notes are caught, leaving no clone under its spawn name.
        Assert.Null(GameObject.Find("note(Clone)"));
        Assert.InRange(level.GirlOutLine.GetComponent<SpriteRenderer>().color.a, 0.1f, 0.3f);
        RunUntil(() => Ran("SucessBlock2") == 1, 7);
        Host.Run(0.1f);
        Assert.Equal(1, Alpha(level.Girl));
        Assert.Equal(0, Alpha(level.GirlOutLine));
        Assert.Equal(0, Alpha(first));
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level2-4", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AfterAFailedDayTheNotesVanishAndTheFirstEndingLoads()
    {
        // Starts a 9 s looping track on the music source before Stage sets that source's clip to
        // 60 s.
        AudioSource music = FungusManager.Instance.MusicManager.GetComponent<AudioSource>();
        FungusManager.Instance.MusicManager.PlayMusic(new AudioClip { length = 9 }, true, 0, 0);
        Stage(false);
        // All nine notes are caught, yet the failure block runs, because 2-2 was lost in
        // Stage(false).
        CatchWaves(1, 2, 3, 3);
        RunUntil(() => Ran("FailBlock2") == 1, 8);
        Assert.Equal(0, Ran("SucessBlock2"));
        Assert.False(music.isPlaying);
        Assert.Null(GameObject.Find("caught"));
        Assert.False(level.Girl.activeSelf);
        Assert.False(level.GirlOutLine.activeSelf);
        level.NextLevel();
        Host.Frame();
        // Records 3 as the chapter's end level before loading the first ending.
        Assert.Equal(3, GameController._instance.Chapter2EndLevel);
        Assert.Equal("Level2_Ending1", SceneManager.GetActiveScene().name);
    }
}

public class Level24Tests : Chapter2MusicTest
{
    LevelController_24 level;
    JiePaiQiController box;

    /// <summary>
    /// Builds the 2-4 room: the needle sits one unit above the pivot at the origin. Parts are
    /// renamed index by index from names, so the two arrays must stay in the same order.
    /// </summary>
    void Room()
    {
        level = Level<LevelController_24>();
        level.JiePaiQi.AddComponent<Animator>();
        box = level.JiePaiQi.AddComponent<JiePaiQiController>();
        box.Rotatepivot = At("pivot", 0, 0);
        box.Needle = At("needle", 0, 1);
        level.rotateByMouse.RotateTarget = level.JiePaiQi;
        level.rotateByMouse.gameObject.AddComponent<BoxCollider2D>();
        level.CameraUpPos.position = new Vector3(0, 3, -10);
        string[] names = { "盖子", "发条", "Dirver", "阻止阀", "Piano" };
        GameObject[] parts = { level.gaizi, level.fatiao, level.dirver, level.zuzhiqi, level.piano };
        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].name = names[i];
            parts[i].AddComponent<MeshRenderer>();
            parts[i].AddComponent<BoxCollider2D>();
            parts[i].AddComponent<ItemClickTrigger>();
        }
        foreach (GameObject g in new[] { level.girl_normal, level.girl_talk, level.girl_cry, level.girl_smile, level.dirver_close }) g.AddComponent<SpriteRenderer>();
        Host.Frame();
    }

    // A talk block ends by calling PlayerTrigged once it has been shown.
    void Talk(string block, float within)
    {
        // Waits for the block's first run, gives it one frame, then sends PlayerTrigged.
        RunUntil(() => Ran(block) == 1, within);
        Host.Frame();
        level.PlayerTrigged();
    }

    bool Playing(string state) { return level.JiePaiQi.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

    [Fact]
    public void TurningTheBoxAndClickingItsPartsInOrderPlaysItAndOpensLevel25()
    {
        Room();
        Assert.Equal(4, GameController._instance.Chapter2_MaxLevel);
        Assert.Equal(0, Alpha(level.girl_talk));
        level.OnForeSayDone();
        // Dragging turns the box; letting go puts the cursor back where the drag began.
        Host.MousePosition = new Vector3(500, 400, 0);
        Host.SetMouseButton(0, true);
        Host.Click(level.rotateByMouse.gameObject);
        Host.SetAxis("Mouse X", 2);
        Host.MousePosition = new Vector3(900, 100, 0);
        Host.Frame();
        // A Mouse X of 2 for one frame leaves the box at 350°, ten degrees the other way, and
        // hides the cursor.
        Assert.Equal(350, level.JiePaiQi.transform.rotation.eulerAngles.y, 2);
        Assert.False(Cursor.visible);
        Host.SetMouseButton(0, false);
        Host.SetAxis("Mouse X", 0);
        Host.Run(0.1f);
        Assert.Equal(new Vector3(500, 400, 0), Host.MousePosition);
        Assert.True(Cursor.visible);

        // Out of order, the spring does nothing; the lid, hovered then clicked, opens the case.
        Host.Click(level.fatiao);
        Host.Run(2.5f);
        Assert.Equal(350, level.JiePaiQi.transform.rotation.eulerAngles.y, 2);
        Host.Hover(level.gaizi);
        // Hovering paints the lid's outline orange, (1, 0.6, 0); after the click it is black.
        Assert.Equal(new Color(1f, 0.6f, 0), level.gaizi.GetComponent<MeshRenderer>().material.GetColor("_OutlineColor"));
        // A drag on the box is still held when the lid's click ends the turning: the cursor comes back.
        Host.SetMouseButton(0, true);
        Host.Click(level.rotateByMouse.gameObject);
        Host.Click(level.gaizi);
        Host.Run(2.2f);
        Assert.True(Cursor.visible);
        Host.SetMouseButton(0, false);
        Assert.True(Playing("MusicBox_OpenCover"));
        Assert.Equal(Color.black, level.gaizi.GetComponent<MeshRenderer>().material.GetColor("_OutlineColor"));
        Talk("Talk1", 4);
        Talk("Talk2", 6);
        // After the second talk the camera sits at CameraUpPos.
        Assert.Equal(new Vector3(0, 3, -10), Camera.main.transform.position);
        Host.Run(5.2f);
        Host.Click(level.fatiao);
        Host.Run(2.2f);
        Assert.True(Playing("MusicBox_SpringRotate"));
        Talk("Talk3", 4);
        Assert.Equal(1, Alpha(level.girl_talk));
        Talk("Talk5", 5);
        Host.Frame();
        Host.Click(level.dirver);
        Host.Frame();
        // Clicking the driver runs ClearMenu once; 5.7 s later its closed sprite shows.
        Assert.Equal(1, Ran("ClearMenu"));
        Host.Run(5.7f);
        Assert.Equal(1, Alpha(level.dirver_close));
        Host.Click(level.zuzhiqi);
        Host.Run(2.2f);
        Assert.True(Playing("MusicBox_TakeOffLock"));

        // Turned back, the box's needle swings, ticking as it passes the centre, until the level stops it.
        AudioSource se = MySEController._instance.GetComponent<AudioSource>();
        // A 0.1 s tick clip ends quickly, so isPlaying goes false between ticks and each new tick
        // can be seen.
        MySEController._instance.SEclips[(int)MySEController.AudioKey.Level24_JiePaiQi] = new AudioClip { length = 0.1f };
        Assert.False(se.isPlaying);
        // The animator turning off marks the end of the lock animation; a tick is expected at that
        // moment.
        RunUntil(() => !level.JiePaiQi.GetComponent<Animator>().enabled, 7);
        Assert.True(se.isPlaying);
        Host.Run(0.3f);
        Assert.False(se.isPlaying);
        Assert.NotEqual(new Vector3(0, 1, 0), box.Needle.transform.position);
        // The needle must have left (0, 1) and stay within ±0.75 in x.
        Assert.InRange(box.Needle.transform.position.x, -0.75f, 0.75f);
        RunUntil(() => se.isPlaying, 2);
        Talk("Talk6", 5);
        RunUntil(() => Ran("MenuBlock") == 1, 5);
        Vector3 needle = box.Needle.transform.position;
        Host.Run(0.5f);
        // Once MenuBlock has run, the needle holds still for 0.5 s.
        Assert.Equal(needle, box.Needle.transform.position);

        Host.Frame();
        Host.Click(level.piano);
        Talk("SucessBlock1", 1);
        RunUntil(() => Ran("SucessBlock2") == 1, 5);
        Assert.Equal(1, Alpha(level.girl_smile));
        flow.SetBooleanVariable("IsSuccess", true);
        // Saving before NextLevel is what leads to level2-5; the other test skips it and gets the
        // ending.
        level.SaveDataFromGameControl();
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level2-5", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void UnsavedOrFailedBoxLoadsTheFirstEnding()
    {
        Room();
        // IsSuccess alone, with no save, still leads to the first ending, and 4 is recorded.
        flow.SetBooleanVariable("IsSuccess", true);
        level.NextLevel();
        Host.Frame();
        Assert.Equal(4, GameController._instance.Chapter2EndLevel);
        Assert.Equal("Level2_Ending1", SceneManager.GetActiveScene().name);
    }
}

public class Level25Tests : Chapter2MusicTest
{
    LevelController_25 level;

    void Piano()
    {
        level = Level<LevelController_25>();
        // Three notes, at 1, 2 and 3 s after the start.
        level.PushButtonTime = new[] { 1f, 2f, 3f };
        level.Girl.AddComponent<Animator>();
        level.Boy.AddComponent<Animator>();
        foreach (AudioSource music in new[] { level.BgMusic, level.OriginMusic, level.PlayerMusic }) music.clip = new AudioClip { length = 60 };
        // The frame starts fully transparent, so any alpha above 0 means a hint is shown.
        level.IndicationFrame.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        new GameObject("Text").AddComponent<Text>().transform.SetParent(level.TeachBubbleObj.transform, false);
        Host.AddResource("TeachBubble", level.TeachBubbleObj);
        Host.Frame();
        level.OnForeSayDone();
    }

    /// <summary>
    /// Presses for one frame and releases on the next, so a tap takes two frames.
    /// </summary>
    static void Tap()
    {
        Host.SetMouseButton(0, true);
        Host.Frame();
        Host.SetMouseButton(0, false);
        Host.Frame();
    }

    // The talk before each try ends with MusicStart; the player's click starts the music.
    void Try()
    {
        level.MusicStart();
        Host.Frame();
        Tap();
    }

    string State(GameObject who) { return who.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Talk") ? "Talk" : "other"; }

    [Fact]
    public void ClicksOnTheBeatPlayTheSongToTheKissAndOpenLevel26()
    {
        Piano();
        Assert.Equal(1, Ran("Talk1"));
        Assert.Equal(5, GameController._instance.Chapter2_MaxLevel);
        Assert.True(GameController._instance.Chapter2_AlbumState[3]);
        // A note let pass is a miss: the music stops and the fail talk runs.
        Try();
        Assert.True(level.BgMusic.isPlaying);
        // Without further taps, the note at 1 s has passed by 1.5 s: that is a miss.
        Host.Run(1.5f);
        Assert.Equal(1, Ran("FailTalk1"));
        Assert.False(level.BgMusic.isPlaying);
        Assert.Equal("Talk", State(level.Girl));

        Try();
        float start = Time.time;
        foreach (float note in level.PushButtonTime)
        {
            // Each tap lands 0.25 s before its note, measured from the start: first wait 1 - 0.25
            // - 0 = 0.75 s; later waits subtract the two frames each Tap uses.
            Host.Run(note - 0.25f - (Time.time - start));
            Tap();
        }
        Assert.Equal(1, Ran("FailTalk1"));
        Assert.True(level.Girl.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Kiss"));
        Assert.True(level.Boy.GetComponent<Animator>().GetBool("IsKissed"));
        Host.Run(1.5f);
        Assert.Equal(0, Ran("SucessBlock"));
        // SucessBlock starts between 1.5 and 2.1 s after the last tap.
        Host.Run(0.6f);
        Assert.Equal(1, Ran("SucessBlock"));
        Host.Run(4.2f);
        // After the success talk, the original track is full and the background track silent.
        Assert.Equal(1, level.OriginMusic.volume);
        Assert.Equal(0, level.BgMusic.volume);
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level2-6", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RepeatedMissesBringTheLongerTalkAndTheHints()
    {
        Piano();
        SpriteRenderer frame = level.IndicationFrame.GetComponent<SpriteRenderer>();
        // Every third miss runs the second fail talk and adds a hint level.
        for (int miss = 1; miss <= 6; miss++)
        {
            Try();
            Tap();
        }
        // Misses 3 and 6 run FailTalk2; the other four run FailTalk1.
        Assert.Equal(4, Ran("FailTalk1"));
        Assert.Equal(2, Ran("FailTalk2"));
        // From two rounds of misses the demo shows the frame, flashing on each note.
        level.AutoPlay();
        Host.Run(0.5f);
        // At 0.5 s the frame shows at 0.2; just past the note at 1 s it has flashed above 0.21.
        Assert.Equal(0.2f, frame.color.a, 3);
        Host.Run(0.55f);
        Assert.InRange(frame.color.a, 0.21f, 1f);
        RunUntil(() => Ran("FailTalk3") == 1, 5);
        Assert.Equal(0, frame.color.a);

        // From three rounds the frame shows in the player's own try too.
        for (int miss = 1; miss <= 3; miss++)
        {
            Try();
            Tap();
        }
        Try();
        Host.Frame();
        Assert.Equal(0.2f, frame.color.a, 3);
        // This tap is a miss as well, making ten, and no countdown bubble is shown yet.
        Tap();
        Assert.Equal(0, level.TeachBubbleCanvas.transform.childCount);

        // From five rounds a countdown of 3, 2, 1 leads into each note.
        for (int miss = 1; miss <= 5; miss++)
        {
            Try();
            Tap();
        }
        Try();
        Host.Run(0.9f);
        Assert.Equal(3, level.TeachBubbleCanvas.transform.childCount);
        // At 0.9 s, just before the note at 1 s, three bubbles are up, and the third reads "1".
        Assert.Equal("1", level.TeachBubbleCanvas.transform.GetChild(2).GetChild(0).GetComponent<Text>().text);
    }
}

public class Level26Tests : Chapter2MusicTest
{
    LevelController_26 level;

    // Items of a round's container; "Calender1" has two copies that count as one.
    ItemClickTrigger_26[] Items(GameObject container, params string[] names)
    {
        ItemClickTrigger_26[] items = new ItemClickTrigger_26[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Items are placed at x = i in their container, keeping world positions, so each has
            // its own place to be clicked.
            GameObject item = At(names[i], i, 0, container.transform);
            item.AddComponent<SpriteRenderer>();
            items[i] = item.AddComponent<ItemClickTrigger_26>();
        }
        return items;
    }

    void Room()
    {
        level = Level<LevelController_26>();
        // Round 1 has the cup, two Calender1 copies and the book; both copies go into
        // Calendar1_Objs.
        ItemClickTrigger_26[] first = Items(level.ObjContainer1, "cup", "Calender1", "Calender1", "book");
        level.Calendar1_Objs = new[] { first[1], first[2] };
        Items(level.ObjContainer2, "a2", "b2", "c2", "d2", "e2");
        Items(level.ObjContainer3, "a3", "b3", "c3", "d3", "e3");
        Items(level.ObjContainer4, "a4", "b4");
        // The chained assignment gives all three lists the same empty array.
        level.Calendar2_Objs = level.Phone1_Objs = level.Phone2_Objs = new ItemClickTrigger_26[0];
        FungusManager.Instance.MusicManager.GetComponent<AudioSource>().clip = new AudioClip { length = 60 };
        Host.Frame();
        level.LoadDataFromGameControl();
        level.OnForeSayDone();
    }

    // Clicks an item; its block runs, then ends with TalkDone.
    void Pick(string name, bool talkDone = true)
    {
        Host.Frame();
        // Find returns one active object of that name; for Calender1 that is either copy.
        Host.Click(GameObject.Find(name));
        Assert.Equal(1, Ran(name));
        if (talkDone) level.TalkDone();
    }

    [Fact]
    public void FourRoundsOfItemsEachClickRunningItsBlockThenTheSuccessTalk()
    {
        Room();
        Assert.Equal(6, GameController._instance.Chapter2_MaxLevel);
        Assert.True(FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying);
        // The menu block has run once at the start and runs again after each TalkDone.
        Assert.Equal(1, Ran("MenuBlcok"));
        // Hovering grows an item; a click runs its block and closes it.
        GameObject cup = GameObject.Find("cup");
        Host.Hover(cup);
        Host.Run(0.5f);
        // Half a second of hover grows the cup to 1.01 scale.
        Assert.Equal(1.01f, cup.transform.localScale.x, 4);
        Pick("cup", false);
        Assert.False(cup.GetComponent<BoxCollider2D>().enabled);
        // Until the talk is done, other clicks count for nothing.
        Host.Click(GameObject.Find("book"));
        Assert.Equal(0, Ran("book"));
        level.TalkDone();
        Assert.Equal(2, Ran("MenuBlcok"));
        Pick("Calender1");
        // Clicking one calendar copy closes both.
        foreach (ItemClickTrigger_26 copy in level.Calendar1_Objs) Assert.False(copy.GetComponent<BoxCollider2D>().enabled);
        Pick("book");
        // After its three items, round 1 clears: 4.1 s later the cup has faded out.
        Host.Run(4.1f);
        Assert.Equal(0, Alpha(cup));
        foreach (string name in new[] { "a2", "b2", "c2", "d2", "a3", "b3", "c3", "d3", "e3", "a4" })
        {
            Pick(name);
            Assert.Equal(0, Ran("SucessBlock"));
            // d2 and e3 close rounds 2 and 3, so the next round gets 4.1 s to appear; other items
            // get 0.1 s.
            Host.Run(name == "d2" || name == "e3" ? 4.1f : 0.1f);
        }
        // An item its round did not need stays out of the later rounds.
        Host.Click(GameObject.Find("e2"));
        Assert.Equal(0, Ran("e2"));
        Pick("b4");
        Host.Frame();
        // b4 completes round 4, and the success talk starts on the next frame.
        Assert.Equal(1, Ran("SucessBlock"));
        flow.SetBooleanVariable("IsSuccess", true);
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level2-7", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WithoutSuccessTheRoomLoadsTheFirstEnding()
    {
        Room();
        // Without IsSuccess, the level records 6 as the end level and loads the first ending.
        level.NextLevel();
        Host.Frame();
        Assert.Equal(6, GameController._instance.Chapter2EndLevel);
        Assert.Equal("Level2_Ending1", SceneManager.GetActiveScene().name);
    }
}

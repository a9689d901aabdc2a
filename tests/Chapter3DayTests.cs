/*
 * Exercises chapter 3's day scenes through a test host: each test builds the objects a level
 * controller needs, drives it with clicks, drags, button triggers, direct calls to its talk
 * callbacks and timed runs, then checks positions, alphas, flags, Fungus block run counts and the
 * loaded scene. Chapter3DayTest supplies the shared scaffolding: Scene() lays out the common
 * objects and item bar, Click and Button stand in for player input, and Ran reads how often a
 * block of the flow field has run, so each setup must assign flow before Ran is used. The phone
 * tests play a match-3 board laid out from letter strings, and the room tests pass state from room
 * to room through GameController as doors load the next scene.
 */
using System.Reflection;
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// What every chapter 3 day scene holds beside its controller, and the player's clicks on named hotspots.
public abstract class Chapter3DayTest : GameTest
{
    /// <summary>
    /// Flowchart of the controller under test; each subclass's setup assigns it, and Ran and the
    /// flag assertions read it.
    /// </summary>
    protected Flowchart flow;
    /// <summary>
    /// Item bar made by Scene(); room setups hand its GameObject to the controller's ItemUI field.
    /// </summary>
    protected ItemUIController items;

    /// <summary>
    /// A 1x1 sprite over a fresh 1x1 texture with its pivot at the corner; each call gives a new
    /// object, so icon assertions can tell sprite fields apart by reference.
    /// </summary>
    protected static Sprite NewSprite() { return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); }
    /// <summary>
    /// Screen point of a world position under the main camera, used to aim MousePosition and drags
    /// at world spots.
    /// </summary>
    protected static Vector3 ScreenAt(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }
    /// <summary>
    /// Audio source on the sound controller, for checking what plays and whether it loops.
    /// </summary>
    protected static AudioSource SE { get { return MySEController._instance.GetComponent<AudioSource>(); } }
    /// <summary>
    /// The clip is indexed by the enum's integer value, so the key must fall inside SEclips, which
    /// holds 40 entries when Scene() makes the controller.
    /// </summary>
    protected static AudioClip Clip(MySEController.AudioKey key) { return MySEController._instance.SEclips[(int)key]; }
    /// <summary>
    /// How many times the named block of flow has run; 0 means a click or callback did not start
    /// it.
    /// </summary>
    protected int Ran(string block) { return flow.FindBlock(block).ExecutionCount; }

    // The event hub, option panel, dialogs, camera and event system of a scene, the kept sound controller, and the
    // item bar (hidden until an item is held).
    protected void Scene()
    {
        // If a sound controller already exists it is reused, so rebuilding a scene after a door
        // load does not add a second one.
        if (Object.FindObjectOfType(typeof(MySEController)) == null)
        {
            // The mixer is registered under the name SEController before the controller component
            // is added on the lines below.
            Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
            // Forty clips of one second each, so every played sound has a clip with a length.
            AudioClip[] clips = new AudioClip[40];
            for (int i = 0; i < clips.Length; i++) clips[i] = new AudioClip { length = 1f };
            new GameObject("MySEcontroller").AddComponent<MySEController>().SEclips = clips;
        }
        new GameObject("EventManager").AddComponent<MyEventManager>();
        // OptionUI becomes a child of OptionUIObj, keeping its local transform because
        // worldPositionStays is false.
        new GameObject("OptionUI").transform.SetParent(new GameObject("OptionUIObj").transform, false);
        new GameObject("MenuDialog");
        // The say dialog carries Writer and DialogInput; the phone level is handed this
        // DialogInput and its click mode is checked through it.
        GameObject say = new GameObject("SayDialog");
        say.AddComponent<Writer>();
        say.AddComponent<DialogInput>();
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        items = Make<ItemUIController>("ItemUI");
        // Each public Sprite field of the item bar gets its own new sprite, so a check such as
        // ItemIcon.sprite against Sprite_Plate compares distinct objects.
        foreach (FieldInfo f in typeof(ItemUIController).GetFields())
            if (f.FieldType == typeof(Sprite)) f.SetValue(items, NewSprite());
        // The item close-up test reads the sprite and alpha of this origin's clone, so it needs a
        // renderer.
        items.ItemCloseUpOrigin.AddComponent<SpriteRenderer>();
        // The tests expect it to turn active again once an item is taken, as after the plate,
        // GetPen or a cloth.
        items.gameObject.SetActive(false);
    }

    // Clicks the scene's hotspot of that name, made on first use as a Level3ClickableItem.
    protected static void Click(string name)
    {
        // An object already named so in the scene is clicked as it is; otherwise a bare hotspot
        // with a 2D collider and Level3ClickableItem is made and left in the scene, so a later
        // click of the same name reaches the same object.
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            go = new GameObject(name);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Level3ClickableItem>();
        }
        Host.Click(go);
    }

    // A UI button raising its own name through MyEventTrigger, as the scene's buttons do.
    protected static void Button(string name) { new GameObject(name).AddComponent<MyEventTrigger>().TriggerWithObjName(); }

    /// <summary>
    /// Alpha of the renderer's material colour; fades are read after a timed run, 0 meaning faded
    /// out and 1 fully shown.
    /// </summary>
    protected static float Alpha(GameObject go) { return go.GetComponent<SpriteRenderer>().material.color.a; }
    /// <summary>
    /// Id of the item at GameController's selected index; the tests compare it with the icon the
    /// item bar shows.
    /// </summary>
    protected static MyItem.ItemIdType Selected { get { return GameController._instance.Itemlist[GameController._instance.ItemSelected_Id].ItemId; } }
}

// Level 3-1: the match-3 game on the phone, the ringing phone, the call and the messages.
public class Level31Tests : Chapter3DayTest
{
    /// <summary>
    /// Step the assertions expect between neighbouring blocks, along a line in x and between lines
    /// in y: a settled block at line i, column j sits at (j*D, i*D, 0).
    /// </summary>
    const float D = 1.0733333f;

    /// <summary>
    /// Gives the game an origin, a container that gets the blocks as children, and a block object
    /// with renderer, collider and DuiDuiPengBlock. IconSprites gets 1000 slots left null, so the
    /// tests tell blocks apart by the names Board gives them.
    /// </summary>
    static DuiDuiPeng Fill(DuiDuiPeng game)
    {
        game.originalPos = new GameObject("originalPos");
        game.BlockContainer = new GameObject("BlockContainer");
        game.originalBlock = new GameObject("Block");
        game.originalBlock.AddComponent<SpriteRenderer>();
        game.originalBlock.AddComponent<BoxCollider2D>();
        game.originalBlock.AddComponent<DuiDuiPengBlock>();
        game.IconSprites = new Sprite[1000];
        return game;
    }

    static GameObject[,] Board(DuiDuiPeng game, params string[] lines)
    {
        GameObject[,] blocks = new GameObject[4, 7];
        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 7; j++)
            {
                blocks[i, j] = game.BlockContainer.transform.GetChild(i * 7 + j).gameObject;
                blocks[i, j].name = lines[i][j].ToString();
            }
        return blocks;
    }

    // A started game whose board reads `lines` from the bottom line up; refills are numbered icons, so they never
    // line up with the lettered board.
    GameObject[,] Game(out DuiDuiPeng game, params string[] lines)
    {
        Scene();
        game = Fill(new GameObject("DuiDuiPeng").AddComponent<DuiDuiPeng>());
        // IsGaming is set before the run of 2/60 s that lets the game place its blocks, so Board
        // finds 28 children to rename.
        game.IsGaming = true;
        Host.Run(2f / 60);
        return Board(game, lines);
    }

    /// <summary>
    /// Counts container children that are not null; a destroyed Unity object compares equal to
    /// null, so only live blocks count.
    /// </summary>
    static int LiveBlocks(DuiDuiPeng game)
    {
        int n = 0;
        for (int i = 0; i < game.BlockContainer.transform.childCount; i++) if (game.BlockContainer.transform.GetChild(i) != null) n++;
        return n;
    }

    [Fact]
    public void SwapMakingALineRemovesItDropsRefillsAndCascades()
    {
        DuiDuiPeng game;
        GameObject[,] b = Game(out game, "eeabeeb", "aacdcca", "ccbaabd", "acaccee");
        Host.Click(b[1, 2]);
        Host.Click(b[0, 2]);
        Host.Run(12f);

        // The swap lines up a a a on line 1; the drop brings a a a together on line 2, which goes too.
        foreach (GameObject gone in new[] { b[1, 0], b[1, 1], b[0, 2], b[3, 2], b[2, 3], b[2, 4] }) Assert.True(gone == null);
        Assert.True(b[1, 2].transform.position == new Vector3(2 * D, 0, 0));
        // The selection's enlargement is undone once the swap goes through.
        Assert.Equal(1f, b[1, 2].transform.localScale.x, 3);
        Assert.True(b[2, 0].transform.position == new Vector3(0, D, 0));
        Assert.True(b[3, 0].transform.position == new Vector3(0, 2 * D, 0));
        Assert.True(b[3, 3].transform.position == new Vector3(3 * D, 2 * D, 0));
        // 28 is the full 4 by 7 board, so every cleared place was refilled.
        Assert.Equal(28, LiveBlocks(game));
        // Input comes back only after the cascade has settled.
        Assert.True(game.IsCanMoveBlock);
    }

    [Fact]
    public void SwapMakingNoLineSlidesBackAndDropsTheSelection()
    {
        DuiDuiPeng game;
        GameObject[,] b = Game(out game, "ccaddee", "eebcaab", "ddaebcb", "eebebaa");
        Host.Click(b[0, 0]);
        Host.Run(1.2f);
        // A selected block grows to 1.05 scale.
        Assert.Equal(1.05f, b[0, 0].transform.localScale.x, 3);
        Host.Click(b[1, 0]);
        Host.Frame();
        // While the swap runs, the first selected block draws above the rest at sorting order 1;
        // after the slide back it returns to 0.
        Assert.Equal(1, b[0, 0].GetComponent<SpriteRenderer>().sortingOrder);
        Host.Run(2f);

        Assert.True(b[0, 0].transform.position == Vector3.zero);
        Assert.True(b[1, 0].transform.position == new Vector3(0, D, 0));
        Assert.Equal(0, b[0, 0].GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(1f, b[0, 0].transform.localScale.x, 3);
        Assert.True(game.IsCanMoveBlock);

        // A drag off the edge of the board moves nothing and hands input back.
        Host.MousePosition = ScreenAt(Vector3.zero);
        // With the mouse on b[0,0] at the origin, half a step left points past column 0, the left
        // edge of the board.
        Host.Click(b[0, 0]);
        Host.Drag(b[0, 0], ScreenAt(new Vector3(-0.5f, 0, 0)));
        Host.Run(1.2f);
        Assert.True(b[0, 0].transform.position == Vector3.zero);
        Assert.Equal(1f, b[0, 0].transform.localScale.x, 3);
        Assert.True(game.IsCanMoveBlock);
    }

    [Fact]
    public void SlideLeavingNoMoveRebuildsTheBoard()
    {
        DuiDuiPeng game;
        GameObject[,] b = Game(out game, "ccaddee", "eebcaab", "ddaebcb", "eebebaa");
        Vector3 from = b[3, 2].transform.position;
        Host.MousePosition = ScreenAt(from);
        Host.Click(b[3, 2]);
        // The drag ends 0.5 right and 0.1 up; the expected clear shows this mostly horizontal pull
        // is taken as a move right.
        Host.Drag(b[3, 2], ScreenAt(from + new Vector3(0.5f, 0.1f, 0)));
        Host.Run(10f);

        foreach (GameObject old in b) Assert.True(old == null);
        Assert.Equal(28, LiveBlocks(game));
        Assert.True(game.IsCanMoveBlock);
    }

    /// <summary>
    /// Phone level under test, set up by ToTheCall.
    /// </summary>
    LevelController_31 level;

    // The phone scene up to the ringing call, answered or not yet: the swap, Talk1, Talk2 and the click on the phone.
    void ToTheCall()
    {
        Scene();
        level = Make<LevelController_31>();
        flow = level.gameObject.AddComponent<Flowchart>();
        level.dialoginput = GameObject.Find("SayDialog").GetComponent<DialogInput>();
        // The level's own match-3 game is given the same pieces as the standalone game tests.
        Fill(level.duiDuiPengControl);
        level.allBlack.AddComponent<SpriteRenderer>();
        // CallEnd starts hidden; answering and declining are both checked by it turning active.
        level.CallEnd.gameObject.SetActive(false);
        // The phone is the click target at the end of ToTheCall, where clicking it while it rings
        // stops its sound and its circling.
        level.Iphone7Small.name = "Iphone7s_small";
        level.Iphone7Small.AddComponent<Animator>();
        level.Iphone7Small.AddComponent<PhoneMoveInCircle>();
        level.Iphone7Small.AddComponent<BoxCollider2D>();
        level.Iphone7Small.AddComponent<ClickTriggerByName>();
        // Camera target 10 below the origin, Yes button 2 further down and 2 to the right; the
        // answer test aims the mouse 0.3 right of the button.
        level.CamDownPos.transform.position = new Vector3(0, -10, 0);
        level.YesButton.transform.position = new Vector3(2, -12, 0);
        // Music is already playing before the first frame, so the hidden-button path can be seen
        // stopping it and the power-off path keeping it.
        FungusManager.Instance.MusicManager.PlayMusic(new AudioClip(), true, 0f, 0f);
        Host.Frame();
        // The first frame records chapter 3 max level 1 for this scene, where the living room
        // records 2.
        Assert.Equal(1, GameController._instance.Chapter3_MaxLevel);

        level.OnForeSayDone();
        Host.Run(0.5f);
        Assert.Equal(ClickMode.Disabled, level.dialoginput.clickMode);
        Assert.Equal(0, Ran("Talk1"));
        Transform blocks = level.duiDuiPengControl.BlockContainer.transform;
        Host.Click(blocks.GetChild(0).gameObject);
        Host.Click(blocks.GetChild(1).gameObject);
        Host.Frame();
        Assert.Equal(1, Ran("Talk1"));
        Assert.True(level.dialoginput.dialogClickedFlag);

        // About ten seconds after Talk1 ends, the game has stopped, dialog clicks are back, Talk2
        // runs and the phone vibrates on a loop.
        level.TalkDone();
        Host.Run(10.1f);
        Assert.Equal(ClickMode.ClickOnDialog, level.dialoginput.clickMode);
        Assert.False(level.duiDuiPengControl.IsGaming);
        Assert.Equal(1, Ran("Talk2"));
        Assert.True(level.Iphone7Small.GetComponent<PhoneMoveInCircle>().IsMoving);
        Assert.True(SE.isPlaying && SE.loop && SE.clip == Clip(MySEController.AudioKey.Level31_PhoneVibration));
        // A second later the phone has left the origin but keeps within 0.1 of it while circling.
        Host.Run(1f);
        Assert.NotEqual(Vector3.zero, level.Iphone7Small.transform.position);
        Assert.True(Vector3.Distance(Vector3.zero, level.Iphone7Small.transform.position) <= 0.1001f);

        // Within about five seconds of Talk2 ending the camera reaches CamDownPos; clicking the
        // phone then silences it and stops the circling.
        level.TalkDone();
        Host.Run(5.1f);
        Assert.True(Camera.main.transform.position == level.CamDownPos.transform.position);
        Host.Click(level.Iphone7Small);
        Host.Frame();
        Assert.False(SE.isPlaying);
        Assert.False(level.Iphone7Small.GetComponent<PhoneMoveInCircle>().IsMoving);
        Host.Run(2.5f);
    }

    [Fact]
    public void PointingAtYesAnswersThenAMessageTapEndsTheScene()
    {
        ToTheCall();
        Host.Run(1f);
        // A further second later CallEnd is still hidden, so the call waits on Yes, No or the
        // hidden button.
        Assert.False(level.CallEnd.gameObject.activeSelf);
        // Only pointing, with no click, 0.3 right of Yes's centre answers within 0.05 s: CallEnd
        // shows and Yes hides.
        Host.MousePosition = ScreenAt(level.YesButton.transform.position + new Vector3(0.3f, 0, 0));
        Host.Run(0.05f);
        Assert.True(level.CallEnd.gameObject.activeSelf);
        Assert.False(level.YesButton.activeSelf);
        Host.Run(4.8f);
        // 4.8 s later Message3 is at full scale and Message1 sits at y -1.6.
        Assert.Equal(Vector3.one, level.Message3.transform.localScale);
        Assert.Equal(-1.6f, level.Message1.transform.position.y, 3);

        // Tapping Message_2 hides Message1 at once; Talk3 then Talk4 follow, and the camera is
        // back at the origin.
        Button("Message_2");
        Host.Frame();
        Assert.False(level.Message1.activeSelf);
        Host.Run(3.1f);
        Assert.Equal(1, Ran("Talk3"));
        Host.Run(4.1f);
        Assert.Equal(1, Ran("Talk4"));
        Assert.True(Camera.main.transform.position == Vector3.zero);

        // SaveDataFromGameControl copies the flowchart's IsAsked into GameController's
        // IsLevel31Asked.
        flow.SetBooleanVariable("IsAsked", true);
        level.SaveDataFromGameControl();
        Assert.True(GameController._instance.IsLevel31Asked);
        level.NextLevel();
        Host.Frame();
        Assert.Equal("level3-Day-LivingRoom", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NoDeclinesThenPowerOffEndsTheSceneAndTheHiddenButtonIsOver()
    {
        ToTheCall();
        // Declining also shows CallEnd.
        Button("NoButton");
        Host.Run(0.05f);
        Assert.True(level.CallEnd.gameObject.activeSelf);
        Host.Run(4.8f);
        // After PowerOff, HiddenButton still blacks the screen, but the music keeps playing,
        // Message1 is shown, Talk3 runs, and the true dinner scene is not loaded.
        Button("PowerOff");
        Button("HiddenButton");
        Host.Frame();
        Assert.Equal(Color.black, level.allBlack.GetComponent<SpriteRenderer>().material.color);
        Host.Run(3.1f);
        Assert.True(level.Message1.activeSelf);
        Assert.Equal(1, Ran("Talk3"));
        Assert.True(FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying);
        Host.Run(5f);
        Assert.NotEqual("level3-Dinner_True", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HiddenButtonDuringTheCallLoadsTheTrueDinner()
    {
        ToTheCall();
        // During the call HiddenButton stops the music and blacks the screen without showing
        // CallEnd, and about four seconds later the true dinner scene is loaded.
        Button("HiddenButton");
        Host.Run(0.05f);
        Assert.False(FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(Color.black, level.allBlack.GetComponent<SpriteRenderer>().material.color);
        Assert.False(level.CallEnd.gameObject.activeSelf);
        Host.Run(4.1f);
        Assert.Equal("level3-Dinner_True", SceneManager.GetActiveScene().name);
    }
}

// The day living room: hotspots, the fridge and gift-box close-ups, the dial lock, the stick cover, items, the door.
public class DayLivingRoomTests : Chapter3DayTest
{
    /// <summary>
    /// Living room controller under test, rebuilt by each LivingRoom() call.
    /// </summary>
    LevelController_3_LivingRoom room;

    /// <summary>
    /// Builds the living room with nine dials, three cover sticks, two picture groups of two
    /// animated pictures each and the cat box, runs a frame, then loads the stored room state from
    /// GameController.
    /// </summary>
    void LivingRoom()
    {
        Scene();
        room = Make<LevelController_3_LivingRoom>();
        flow = room.gameObject.AddComponent<Flowchart>();
        room.ItemUI = items.gameObject;
        room.BlackBg.AddComponent<BoxCollider2D>();
        room.Plate.AddComponent<SpriteRenderer>();
        room.Plate.AddComponent<Level3ClickableItem>();
        room.CatToilet_Poop.AddComponent<SpriteRenderer>();
        room.CatToilet_Clean.AddComponent<SpriteRenderer>();
        room.CatToilet_Clean.SetActive(false);
        // The gift box starts closed; the final test expects the opened state after End2.
        room.GiftBox_Closed.SetActive(true);
        room.GiftBox_Opened.SetActive(false);
        room.GiftBox_Cover3.name = "Cover3";
        room.GiftBox_Cover3.AddComponent<Level3ClickableItem>();
        // Nine dials with colliders for clicking; the dial test shows each value loaded from the
        // matching digit of GameController.PassWordNow.
        room.dialcontrol.dials = new DialController[9];
        for (int i = 0; i < 9; i++)
        {
            room.dialcontrol.dials[i] = Make<DialController>("Dial" + i);
            room.dialcontrol.dials[i].gameObject.AddComponent<BoxCollider2D>();
        }
        CoverStickControll sticks = room.CoverStickControl;
        sticks.StartPos = new GameObject("StartPos");
        sticks.EndPos = new GameObject("EndPos");
        // The sticks start at x 0, 0.3 and 0.6, and EndPos at x 2 is what the stick drags in the
        // dial test are measured against.
        sticks.EndPos.transform.position = new Vector3(2, 0, 0);
        sticks.sticks = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            sticks.sticks[i] = new GameObject("Stick" + i);
            sticks.sticks[i].AddComponent<BoxCollider2D>();
            sticks.sticks[i].AddComponent<CoverStick>();
            sticks.sticks[i].transform.position = new Vector3(0.3f * i, 0, 0);
        }
        foreach (GameObject group in new[] { room.PictureContainer1, room.PictureContainer2 })
            for (int i = 0; i < 2; i++) new GameObject("Picture").AddComponent<Animator>().transform.SetParent(group.transform);
        Host.Frame();
        // Loading after the first frame is what hands the first-time flag to the flowchart, as the
        // hotspot test checks.
        room.LoadDataFromGameControl();
    }

    /// <summary>
    /// Taps the dark backdrop, which closes an open close-up once no talk is running.
    /// </summary>
    void Blackbg() { Button("blackbg"); }

    [Fact]
    public void HotspotsRunTheirBlocksOnceTheRoomAllowsClicks()
    {
        LivingRoom();
        // The first visit sets the flowchart's IsFristTime and clears GameController's own flag,
        // marks album entry 0 and records max level 2.
        Assert.True(flow.GetBooleanVariable("IsFristTime"));
        Assert.False(GameController._instance.IsLivingRoomFirstTime);
        Assert.True(GameController._instance.Chapter3_AlbumState[0]);
        Assert.Equal(2, GameController._instance.Chapter3_MaxLevel);
        // Before OnForeSayDone a hotspot click runs nothing.
        Click("Sofa");
        Assert.Equal(0, Ran("Sofa"));

        room.OnForeSayDone();
        // Kitchen, clicked while Sofa's talk is still open, is dropped rather than queued.
        Click("Sofa");
        Click("Kitchen");
        Assert.Equal(1, Ran("Sofa"));
        Assert.Equal(0, Ran("Kitchen"));
        room.TalkDone();
        // A pointer over UI also blocks a hotspot click.
        EventSystem.current.pointerOverGameObject = true;
        Click("Kitchen");
        Assert.Equal(0, Ran("Kitchen"));
        EventSystem.current.pointerOverGameObject = false;
        // Each click is followed by TalkDone; a second ExpressBox click runs ExpressBox2 instead
        // of repeating ExpressBox.
        foreach (string spot in new[] { "Kitchen", "Console", "TravelPicture", "ExpressBox", "ExpressBox" })
        {
            Click(spot);
            room.TalkDone();
        }
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Ran("Kitchen"), Ran("Console"), Ran("TravelPicture") });
        Assert.Equal(1, Ran("ExpressBox"));
        Assert.Equal(1, Ran("ExpressBox2"));
        Assert.True(SE.isPlaying);
    }

    [Fact]
    public void FridgeCloseUpGivesThePlateAndTheItemBarCyclesAndShowsItems()
    {
        LivingRoom();
        room.OnForeSayDone();
        // Refrige opens its close-up over the backdrop within 0.35 s; during its talk the backdrop
        // tap and Sofa are ignored, and after TalkDone the backdrop's collider is on again.
        Click("Refrige");
        Host.Run(0.35f);
        Assert.True(room.Refrige_CloseUp.activeSelf && room.BlackBg.activeSelf);
        Assert.Equal(1, Ran("Refrige"));
        Blackbg();
        Click("Sofa");
        Assert.Equal(0, Ran("Sofa"));
        room.TalkDone();
        Host.Frame();
        Assert.True(room.BlackBg.GetComponent<BoxCollider2D>().enabled);

        // Taking the plate hides it within about a second and shows the item bar with the plate
        // icon; a backdrop tap then closes the close-up and returns the room to Explore.
        Click("Plate");
        Assert.Equal(1, Ran("Plate"));
        room.TalkDone();
        Host.Run(1.1f);
        Assert.False(room.Plate.activeSelf);
        Assert.True(items.gameObject.activeSelf);
        Assert.Equal(items.Sprite_Plate, items.ItemIcon.sprite);
        Blackbg();
        Host.Run(0.35f);
        Assert.False(room.Refrige_CloseUp.activeSelf || room.BlackBg.activeSelf);
        Assert.Equal(LevelController_3_LivingRoom.GameState.Explore, room.state);

        // The newest item is selected, so after GetKey the icon is the key.
        room.GetPen();
        room.GetKey();
        Assert.Equal(items.Sprite_Key, items.ItemIcon.sprite);
        // Items are held as plate, pen, key: right from the key wraps to the plate, and two steps
        // left from the plate pass the key and reach the pen.
        items.NextItem_Right();
        Assert.Equal(items.Sprite_Plate, items.ItemIcon.sprite);
        items.NextItem_Left();
        items.NextItem_Left();
        Assert.Equal(items.Sprite_ElectricPen, items.ItemIcon.sprite);

        // ItemClicked runs ItemText on the item bar's own flowchart with ItemSelected set to
        // ElectricPen and shows a clone of the close-up origin with the pen sprite at full alpha
        // over the backdrop; hotspots wait until OnItemCloseUpEnd destroys the clone.
        items.ItemClicked();
        Host.Run(0.35f);
        Assert.Equal(1, items.mainflow.FindBlock("ItemText").ExecutionCount);
        Assert.Equal("ElectricPen", items.mainflow.GetStringVariable("ItemSelected"));
        GameObject closeUp = GameObject.Find("ItemCloseUpOrigin(Clone)");
        Assert.Equal(items.Sprite_ElectricPen, closeUp.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(1f, Alpha(closeUp));
        Assert.True(room.BlackBg.activeSelf);
        Click("Sofa");
        Assert.Equal(0, Ran("Sofa"));
        items.OnItemCloseUpEnd();
        Host.Run(0.35f);
        Assert.True(closeUp == null);
        Assert.False(room.BlackBg.activeSelf);
        Click("Sofa");
        Assert.Equal(1, Ran("Sofa"));
    }

    [Fact]
    public void DialsOpenTheGiftBoxThenTheSticksAndTheLastCoverEndTheDay()
    {
        // PassWordNow is set before the room loads, since the dials take their digits from it.
        GameController._instance.PassWordNow = "584201393";
        LivingRoom();
        room.OnForeSayDone();
        // With the gift-box close-up shut a dial click leaves the loaded value: dial 8 stays at 3,
        // the last digit.
        Host.Click(room.dialcontrol.dials[8].gameObject);
        Host.Run(0.3f);
        Assert.Equal(3, room.dialcontrol.dials[8].value);

        Click("GiftBox");
        Host.Run(0.35f);
        // GiftBox runs its block the first time only; the later click opens the close-up without
        // running it again.
        Assert.Equal(1, Ran("GiftBox"));
        room.TalkDone();
        Host.Frame();
        Blackbg();
        Host.Run(0.35f);
        Assert.False(room.GiftBox_CloseUp.activeSelf);
        // Dial 7 likewise stays at 9 while the close-up is shut.
        Host.Click(room.dialcontrol.dials[7].gameObject);
        Host.Run(0.3f);
        Assert.Equal(9, room.dialcontrol.dials[7].value);
        Click("GiftBox");
        Host.Run(0.35f);
        Assert.True(room.GiftBox_CloseUp.activeSelf);
        Assert.Equal(1, Ran("GiftBox"));
        // With the close-up open a click turns dial 7 from 9 round to 0, written into PassWordNow
        // as 584201303.
        Host.Click(room.dialcontrol.dials[7].gameObject);
        Host.Run(0.3f);
        Assert.Equal("584201303", GameController._instance.PassWordNow);
        Assert.True(room.dialcontrol.dials[7].Numbers.transform.position == Vector3.zero);
        // Dial 7 on to 1 and dial 8 from 3 to 4 give 584201314; the backdrop's collider goes off,
        // and about five seconds later cover 1 is gone and the first picture group's animator is
        // in Open.
        Host.Click(room.dialcontrol.dials[7].gameObject);
        Host.Run(0.3f);
        Host.Click(room.dialcontrol.dials[8].gameObject);
        Host.Run(0.3f);
        Assert.Equal("584201314", GameController._instance.PassWordNow);
        Assert.False(room.BlackBg.GetComponent<BoxCollider2D>().enabled);
        Host.Run(5.3f);
        Assert.False(room.GiftBox_Cover1.activeSelf);
        Assert.True(room.PictureContainer1.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));

        GameObject[] sticks = room.CoverStickControl.sticks;
        // Dragging stick 0 to x 0.5 pushes the others on from 0.3 and 0.6 to 0.739 and 0.974.
        Host.Drag(sticks[0], ScreenAt(new Vector3(0.5f, 0, 0)));
        Assert.Equal(0.5f, sticks[0].transform.position.x, 3);
        Assert.Equal(0.739f, sticks[1].transform.position.x, 3);
        Assert.Equal(0.974f, sticks[2].transform.position.x, 3);
        // Dragging on to 1.5 leaves stick 0 at 1.282 and stick 2 at 1.756, that is 0.718 and 0.244
        // short of EndPos; about five seconds later cover 2 is gone and the second group opens.
        Host.Drag(sticks[0], ScreenAt(new Vector3(1.5f, 0, 0)));
        Assert.Equal(2f - 0.718f, sticks[0].transform.position.x, 3);
        Assert.Equal(2f - 0.244f, sticks[2].transform.position.x, 3);
        Host.Run(5.3f);
        Assert.False(room.GiftBox_Cover2.activeSelf);
        Assert.True(room.PictureContainer2.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));

        // Clicking cover 3 turns the message text black; the cover is gone by 4.3 s and End1 has
        // run two seconds later.
        Host.Click(room.GiftBox_Cover3);
        Assert.Equal(Color.black, room.GiftBox_MessageText.color);
        Host.Run(4.3f);
        Assert.False(room.GiftBox_Cover3.activeSelf);
        Host.Run(2f);
        Assert.Equal(1, Ran("End1"));
        // Ending End1 shows the opened box, hides the closed box and the close-up, and runs End2.
        room.TalkDone();
        Host.Run(1.5f);
        Assert.True(room.GiftBox_Opened.activeSelf);
        Assert.False(room.GiftBox_Closed.activeSelf || room.GiftBox_CloseUp.activeSelf);
        Assert.Equal(1, Ran("End2"));

        // Leaving resets PassWordNow to nine zeros and loads the night living room.
        room.NextLevel();
        Host.Frame();
        Assert.Equal("000000000", GameController._instance.PassWordNow);
        Assert.Equal("level3-Night-LivingRoom", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LitterBoxCountsForTheHouseworkOnce()
    {
        GameController game = GameController._instance;
        // Washer, plant and closet are flagged beforehand, so the litter box is the chore whose
        // first click is expected to mark album entry 6.
        game.IsWashMachineWorking = game.IsPlantWet = game.IsCleanClothInCloset = true;
        LivingRoom();
        room.OnForeSayDone();
        Click("Cat_toilet");
        Assert.Equal(1, Ran("Cat_toilet1"));
        Assert.True(game.Chapter3_AlbumState[6]);
        // CleanPoop fades the poop sprite to alpha 0 within about a second.
        room.CleanPoop();
        Host.Run(1.1f);
        Assert.Equal(0f, Alpha(room.CatToilet_Poop));
        room.TalkDone();
        // A second visit runs Cat_toilet2 and does not repeat Cat_toilet1.
        Click("Cat_toilet");
        Assert.Equal(1, Ran("Cat_toilet1"));
        Assert.Equal(1, Ran("Cat_toilet2"));
    }

    // The rooms hand their state to each other through GameController as the doors load them.
    [Fact]
    public void DoorsLeadToTheBedroomAndBackWithTheRoomRemembered()
    {
        LivingRoom();
        room.OnForeSayDone();
        Click("Refrige");
        Host.Run(0.35f);
        room.TalkDone();
        // The plate is taken first so the bedroom can be checked for carrying it.
        Click("Plate");
        room.TalkDone();
        Host.Run(1.1f);
        Blackbg();
        Host.Run(0.35f);
        Click("ToBedRoom");
        Assert.Equal(1, Ran("ToBedRoom"));
        room.ToBedRoom();
        Host.Frame();
        Assert.Equal("level3-Day-BedRoom", SceneManager.GetActiveScene().name);

        // The bedroom gets a new item bar, which after one frame is active with the plate icon, so
        // held items come from GameController.
        Scene();
        LevelController_3_BedRoom bedroom = Make<LevelController_3_BedRoom>();
        flow = bedroom.gameObject.AddComponent<Flowchart>();
        bedroom.ItemUI = items.gameObject;
        bedroom.BlackBg.AddComponent<BoxCollider2D>();
        Host.Frame();
        Assert.True(items.gameObject.activeSelf);
        Assert.Equal(items.Sprite_Plate, items.ItemIcon.sprite);
        bedroom.OnForeSayDone();
        // A bare GoBack object with GoBackButton; clicking it runs ToLivingRoom.
        GameObject back = new GameObject("GoBack");
        back.AddComponent<BoxCollider2D>();
        back.AddComponent<GoBackButton>();
        Host.Click(back);
        Assert.Equal(1, Ran("ToLivingRoom"));
        bedroom.ToLivingRoom();
        Host.Frame();
        Assert.Equal("level3-Day-LivingRoom", SceneManager.GetActiveScene().name);

        // The rebuilt living room finds the plate already taken and the first-time flag off.
        LivingRoom();
        Assert.False(room.Plate.activeSelf);
        Assert.False(flow.GetBooleanVariable("IsFristTime"));
    }
}

// The day bedroom: hotspots, the locked box, the closet chore, the dirty cloth and the plan paper, the doors.
public class DayBedRoomTests : Chapter3DayTest
{
    /// <summary>
    /// Bedroom controller under test, rebuilt by each BedRoom() call.
    /// </summary>
    LevelController_3_BedRoom room;

    /// <summary>
    /// Builds the bedroom with renderers on the box, lock and cloth sprites, runs a frame and ends
    /// the intro talk so hotspots take clicks.
    /// </summary>
    void BedRoom()
    {
        Scene();
        room = Make<LevelController_3_BedRoom>();
        flow = room.gameObject.AddComponent<Flowchart>();
        room.ItemUI = items.gameObject;
        room.BlackBg.AddComponent<BoxCollider2D>();
        room.Box_Lock.AddComponent<Animator>();
        foreach (GameObject go in new[] { room.Box_Open, room.Box_Close, room.Box_Lock, room.CleanCloth, room.DirtyCloth })
            go.AddComponent<SpriteRenderer>();
        room.DirtyCloth.AddComponent<Level3ClickableItem>();
        Host.Frame();
        room.OnForeSayDone();
    }

    /// <summary>
    /// Puts an item of that id straight into GameController's list, as taking it in another room
    /// would.
    /// </summary>
    static void Give(MyItem.ItemIdType id) { GameController._instance.Itemlist_Add(new MyItem(id, true)); }

    [Fact]
    public void HotspotsRunTheirBlocksAndTheDoorLoadsTheBalcony()
    {
        BedRoom();
        Assert.True(GameController._instance.Chapter3_AlbumState[2]);
        // Cat runs at once; MakeUp is ignored until Cat's talk ends.
        Click("Cat");
        Click("MakeUp");
        Assert.Equal(1, Ran("Cat"));
        Assert.Equal(0, Ran("MakeUp"));
        Assert.True(SE.isPlaying);
        room.TalkDone();
        foreach (string spot in new[] { "MakeUp", "WeddingPicture", "ToiletDoor" })
        {
            Click(spot);
            room.TalkDone();
        }
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Ran("MakeUp"), Ran("WeddingPicture"), Ran("ToiletDoor") });
        Click("ToBalcony");
        Assert.Equal(1, Ran("ToBalcony"));
        room.ToBalcony();
        Host.Frame();
        Assert.Equal("level3-Day-Balcony", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheBoxLockOpensOnlyWithTheSelectedKey()
    {
        BedRoom();
        // The lock takes no click until the box close-up is open.
        Click("Lock");
        Assert.Equal(0, Ran("Lock"));
        Click("Container");
        Host.Run(0.35f);
        Assert.True(room.Box_CloseUp.activeSelf);
        Assert.Equal(1, Ran("Container"));
        room.TalkDone();
        // Without a key the lock runs its block and plays the lock's Move animation.
        Click("Lock");
        Assert.Equal(1, Ran("Lock"));
        Assert.True(room.Box_Lock.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Move"));
        room.TalkDone();

        items.gameObject.SetActive(true);
        // Key then plate are held with the plate selected, so the lock only runs its block again;
        // one step left selects the key and the lock opens.
        Give(MyItem.ItemIdType.Key);
        Give(MyItem.ItemIdType.Plate);
        Click("Lock");
        Assert.Equal(2, Ran("Lock"));
        room.TalkDone();
        items.NextItem_Left();
        Click("Lock");
        // About 1.6 s in the lock is gone and the open box shown; 1.5 s later the closed box is
        // hidden, the open box is at full alpha and Lock_Open has run.
        Host.Run(1.6f);
        Assert.False(room.Box_Lock.activeSelf);
        Assert.True(room.Box_Open.activeSelf);
        Host.Run(1.5f);
        Assert.False(room.Box_Close.activeSelf);
        Assert.Equal(1f, Alpha(room.Box_Open));
        Assert.Equal(1, Ran("Lock_Open"));
        // A backdrop tap during Lock_Open's talk is ignored and leaves the collider on; after
        // TalkDone a tap closes the close-up and the room returns to Explore.
        Button("blackbg");
        Assert.True(room.BlackBg.GetComponent<BoxCollider2D>().enabled);
        room.TalkDone();
        Host.Frame();
        Button("blackbg");
        Host.Run(0.35f);
        Assert.False(room.Box_CloseUp.activeSelf);
        Assert.Equal(LevelController_3_BedRoom.GameState.Explore, room.state);

        // Back from the living room, the box is still open and its lock gone.
        Click("ToLivingRoom");
        // ToLivingRoom is called directly after the click; rebuilding with BedRoom() then shows
        // the stored box state.
        room.ToLivingRoom();
        Host.Frame();
        BedRoom();
        Assert.True(room.Box_Open.activeSelf);
        Assert.False(room.Box_Close.activeSelf || room.Box_Lock.activeSelf);
    }

    [Fact]
    public void CleanClothesGoIntoTheClosetAfterItsTalkAndCountForTheHousework()
    {
        GameController game = GameController._instance;
        // Cat box done and washer and plant flagged leave the closet as the last chore.
        game.IsCatToiletFirstTime = false;
        game.IsWashMachineWorking = game.IsPlantWet = true;
        BedRoom();
        items.gameObject.SetActive(true);
        Give(MyItem.ItemIdType.CleanClothes);
        // Holding the clean clothes, the closet close-up takes them: the cloth shows at full alpha
        // and leaves the item list, but IsCleanClothInCloset waits for the Closet talk to end.
        Click("Closet");
        Host.Run(1.35f);
        Assert.True(room.Closet_CloseUp.activeSelf);
        Assert.Equal(1f, Alpha(room.CleanCloth));
        Assert.False(game.Itemlist_IsHave(MyItem.ItemIdType.CleanClothes));
        Assert.Equal(1, Ran("Closet"));
        Button("blackbg");
        // While that talk runs the backdrop tap and the GiftBag click are ignored.
        Click("GiftBag");
        Host.Run(0.35f);
        Assert.True(room.Closet_CloseUp.activeSelf);
        Assert.Equal(0, Ran("GiftBag"));
        Assert.False(game.IsCleanClothInCloset);

        // TalkDone sets the flag, parents the cloth under the close-up and marks album entry 6.
        room.TalkDone();
        Host.Frame();
        Assert.True(game.IsCleanClothInCloset);
        Assert.Equal(room.Closet_CloseUp.transform, room.CleanCloth.transform.parent);
        Assert.True(game.Chapter3_AlbumState[6]);
        Click("GiftBag");
        Assert.Equal(1, Ran("GiftBag"));
        room.TalkDone();
        Button("blackbg");
        Host.Run(0.35f);
        Assert.False(room.Closet_CloseUp.activeSelf);
    }

    [Fact]
    public void TheDirtyClothAndThePlanPaperAreTakenOnce()
    {
        BedRoom();
        Click("DirtyCloth");
        Assert.Equal(1, Ran("DirtyCloth"));
        // OnGetDirtyCloth gives the cloth and shows the bar; the cloth fades out after the talk,
        // and a second click does not rerun its block.
        room.OnGetDirtyCloth();
        Assert.True(items.gameObject.activeSelf);
        Assert.Equal(items.Sprite_DirtyCloth, items.ItemIcon.sprite);
        room.TalkDone();
        Host.Run(1.1f);
        Assert.Equal(0f, Alpha(room.DirtyCloth));
        Click("DirtyCloth");
        Assert.Equal(1, Ran("DirtyCloth"));

        // Each of the first three TrashBox clicks runs the next of TrashBox1 to TrashBox3; album
        // entry 7 is set only after the third.
        for (int i = 1; i <= 3; i++)
        {
            Assert.False(GameController._instance.Chapter3_AlbumState[7]);
            Click("TrashBox");
            Assert.Equal(1, Ran("TrashBox" + i));
            room.TalkDone();
        }
        Assert.True(GameController._instance.Chapter3_AlbumState[7]);
        // With the plan paper taken and selected, the trash box runs TrashBox4.
        room.OnGetPlanPaper();
        Assert.Equal(MyItem.ItemIdType.PlanPaper, Selected);
        Click("TrashBox");
        Assert.Equal(1, Ran("TrashBox4"));
    }
}

// The day balcony: the washer, the clothes, the plant, the housework flags, the item close-up and the door.
public class DayBalconyTests : Chapter3DayTest
{
    /// <summary>
    /// Balcony controller under test, rebuilt by each Balcony() call.
    /// </summary>
    LevelController_3_Balcony room;

    /// <summary>
    /// Builds the balcony, runs a frame, loads the stored state and ends the intro talk.
    /// </summary>
    void Balcony()
    {
        Scene();
        room = Make<LevelController_3_Balcony>();
        flow = room.gameObject.AddComponent<Flowchart>();
        room.ItemUI = items.gameObject;
        room.BlackBg.AddComponent<BoxCollider2D>();
        // A one-second clip gives the washer sound something to play.
        room.WashMachineSE.clip = new AudioClip { length = 1f };
        room.WashMachine.AddComponent<Animator>();
        room.ClothHanging.AddComponent<SpriteRenderer>();
        room.ClothHanging.AddComponent<Level3ClickableItem>();
        room.PlantWet.AddComponent<SpriteRenderer>();
        Host.Frame();
        room.LoadDataFromGameControl();
        room.OnForeSayDone();
    }

    [Fact]
    public void TheWasherTakesTheSelectedDirtyClothAndTheSelectionMovesOn()
    {
        Balcony();
        GameController game = GameController._instance;
        // Entering marks album entry 4; with no washer running the first-time flag is on and its
        // sound silent.
        Assert.True(game.Chapter3_AlbumState[4]);
        Assert.True(flow.GetBooleanVariable("IsWashMachineFirst"));
        Assert.False(room.WashMachineSE.isPlaying);
        items.gameObject.SetActive(true);
        // Plan paper then dirty cloth are held, the cloth selected, so the washer click sets
        // IsDirtyCloth.
        game.Itemlist_Add(new MyItem(MyItem.ItemIdType.PlanPaper, true));
        game.Itemlist_Add(new MyItem(MyItem.ItemIdType.DirtyCloth, true));
        Click("WashingMachine");
        Assert.Equal(1, Ran("WashingMachine"));
        Assert.True(flow.GetBooleanVariable("IsDirtyCloth"));

        // Starting the washer takes the cloth, moves the selection to the plan paper, flags the
        // washer working and no longer first, plays its sound and puts its animator in Work.
        room.OnWashMachineOn();
        Assert.False(game.Itemlist_IsHave(MyItem.ItemIdType.DirtyCloth));
        Assert.Equal(MyItem.ItemIdType.PlanPaper, Selected);
        Assert.Equal(items.Sprite_PlanPaper, items.ItemIcon.sprite);
        Assert.True(game.IsWashMachineWorking);
        Assert.False(game.IsWashMachineFirst);
        Assert.True(room.WashMachineSE.isPlaying);
        Assert.True(room.WashMachine.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Work"));
        room.TalkDone();

        // While the password paper's close-up is open hotspots take no clicks.
        room.GetPassWordPaper();
        items.ItemClicked();
        Host.Run(0.35f);
        Assert.Equal("PassWordPaper", items.mainflow.GetStringVariable("ItemSelected"));
        Click("Plant");
        Assert.Equal(0, Ran("Plant"));
        items.OnItemCloseUpEnd();
        Host.Run(0.35f);
        Assert.False(room.BlackBg.activeSelf);
        Click("ToBedRoom");
        Assert.Equal(1, Ran("ToBedRoom"));
        room.ToBedRoom();
        Host.Frame();
        Assert.Equal("level3-Day-BedRoom", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClothesAndPlantFinishTheHouseworkAndStayDoneOnReturn()
    {
        GameController game = GameController._instance;
        // Cat box, washer and closet flagged leave the plant as the last chore; the washer already
        // working starts its sound on load and sets IsWashMachineOn, and the plant starts dry at
        // alpha 0.
        game.IsCatToiletFirstTime = false;
        game.IsWashMachineWorking = game.IsCleanClothInCloset = true;
        Balcony();
        Assert.True(room.WashMachineSE.isPlaying);
        Assert.True(flow.GetBooleanVariable("IsWashMachineOn"));
        Assert.Equal(0f, Alpha(room.PlantWet));
        Click("ClothHanging");
        Assert.Equal(1, Ran("ClothHanging"));
        // GetCleanCloth gives and selects the clean clothes; the hanging cloth fades out after the
        // talk, and a second click does not rerun its block.
        room.GetCleanCloth();
        Assert.True(items.gameObject.activeSelf);
        Assert.Equal(MyItem.ItemIdType.CleanClothes, Selected);
        room.TalkDone();
        Host.Run(1.1f);
        Assert.Equal(0f, Alpha(room.ClothHanging));
        Click("ClothHanging");
        Assert.Equal(1, Ran("ClothHanging"));

        Click("Plant");
        Assert.Equal(1, Ran("Plant"));
        Assert.False(game.Chapter3_AlbumState[6]);
        // PlantGetWet sets IsPlantWet and, as the last chore, album entry 6 at once; the wet
        // sprite fades in within about a second.
        room.PlantGetWet();
        Assert.True(flow.GetBooleanVariable("IsPlantWet"));
        Assert.True(game.Chapter3_AlbumState[6]);
        Host.Run(1.1f);
        Assert.Equal(1f, Alpha(room.PlantWet));
        room.TalkDone();

        // After a trip out and back the loaded state keeps the hanging cloth gone and the plant
        // wet.
        room.ToBedRoom();
        Host.Frame();
        Balcony();
        Assert.False(room.ClothHanging.activeSelf);
        Assert.Equal(1f, Alpha(room.PlantWet));
        Assert.True(flow.GetBooleanVariable("IsPlantWet"));
    }
}

/*
 * Drives the night chapter's scene controllers through whole play-throughs, checking flowchart
 * block run counts, GameController state and the active scene. Each test class builds its
 * controller with Level, which first creates the objects the controllers look up by name, then
 * adds the pieces its own scene needs. Clicks, drags, mouse moves and elapsed time go through
 * Host. Tests call the controller's callbacks (TalkDone, OnForeSayDone, OnSayDone and others)
 * where a Fungus dialogue would finish. Game state lives in the GameController singleton read
 * through Game, so values set before a build shape the new scene, and a second build in one test
 * sees what the first left behind.
 */
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Chapter 3 by night and its endings. A scene holds the event hub, camera, option panel, dialogs, sound and item
// bar; its controller carries the flowchart, whose blocks the tests finish by calling back as Fungus would.
public abstract class Chapter3NightTest : GameTest
{
    /// <summary>
    /// Builds the shared scene around a fresh controller of type T. The item bar is made before the
    /// controller, and the Flowchart is added to the controller's own object afterwards, which is
    /// where Runs and the tests' GetComponent&lt;Flowchart&gt; calls look for blocks and variables.
    /// </summary>
    protected static T Level<T>() where T : MonoBehaviour
    {
        new GameObject("EventManager").AddComponent<MyEventManager>();
        new GameObject("Main Camera").AddComponent<Camera>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // OptionUI exists only as a child of OptionUIObj; passing false to SetParent keeps its
        // local transform as it is.
        new GameObject("OptionUI").transform.SetParent(new GameObject("OptionUIObj").transform, false);
        new GameObject("MenuDialog");
        new GameObject("SayDialog");
        // Two resources are registered under names that differ only in case: an AudioMixer under
        // SEController and the sound object under MySEcontroller.
        Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
        GameObject se = new GameObject("MySEcontroller");
        Host.AddResource("MySEcontroller", se);
        // The sound controller gets 36 clips, so any index from 0 to 35 finds a clip; each is one
        // second long.
        AudioClip[] clips = new AudioClip[36];
        for (int i = 0; i < clips.Length; i++) clips[i] = new AudioClip { length = 1f };
        se.AddComponent<MySEController>().SEclips = clips;
        Make<ItemUIController>();
        T level = Make<T>();
        level.gameObject.AddComponent<Flowchart>();
        return level;
    }

    /// <summary>
    /// Returns how many times the named block has run. Counts rather than a yes/no let a test tell
    /// a blocked tap (count unchanged) from a repeated one, as the bedroom lock test does when Lock
    /// reaches 2.
    /// </summary>
    protected static int Runs(Component level, string block) { return level.GetComponent<Flowchart>().FindBlock(block).ExecutionCount; }

    // The player clicks the scene's hotspot of that name (made on first use), which raises the event of its name.
    protected static void Tap(string name)
    {
        // A hotspot that already exists under the name is reused; otherwise an empty object is
        // made. The collider and Level3ClickableItem are added only when the clickable is missing,
        // so tapping the same name again never stacks components.
        GameObject go = GameObject.Find(name);
        if (go == null) go = new GameObject(name);
        if (go.GetComponent<Level3ClickableItem>() == null)
        {
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Level3ClickableItem>();
        }
        Host.Click(go);
        // One frame passes after the click, so the raised event has been handled when the caller
        // checks run counts.
        Host.Frame();
    }

    /// <summary>
    /// Advances one frame before reading the active scene's name, so a scene load requested by the
    /// previous call is reflected in the result.
    /// </summary>
    protected static string Scene()
    {
        Host.Frame();
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Reads the alpha of the sprite's material colour; the tests compare it with 0 for hidden and
    /// 1 for fully shown.
    /// </summary>
    protected static float Alpha(GameObject go) { return go.GetComponent<SpriteRenderer>().material.color.a; }

    protected static GameController Game { get { return GameController._instance; } }

    /// <summary>
    /// Puts a new MyItem with the given id into the game's item list.
    /// </summary>
    protected static void Give(MyItem.ItemIdType id) { Game.Itemlist_Add(new MyItem(id, true, false)); }
}

public class NightLivingRoomTests : Chapter3NightTest
{
    /// <summary>
    /// Builds the night living room: a collider on BlackBg so tapping blackbg hits it, nine
    /// clickable dials for the code lock, and the cover-stick puzzle with three draggable sticks.
    /// After one frame the intro talk is ended with OnForeSayDone, and one more frame passes before
    /// the room is handed back.
    /// </summary>
    static LevelController_3_LivingRoomNight Room()
    {
        LevelController_3_LivingRoomNight room = Level<LevelController_3_LivingRoomNight>();
        room.BlackBg.AddComponent<BoxCollider2D>();
        room.dialcontrol.dials = new DialController[9];
        for (int i = 0; i < 9; i++)
        {
            room.dialcontrol.dials[i] = Make<DialController>("Dial" + i);
            room.dialcontrol.dials[i].gameObject.AddComponent<BoxCollider2D>();
        }
        CoverStickControll sticks = room.CoverStickControl;
        sticks.StartPos = new GameObject("StickStart");
        sticks.EndPos = new GameObject("StickEnd");
        // StartPos stays at the origin and EndPos sits 2 units to the right, so a stick dragged to
        // x = 1.9 ends up next to the end point.
        sticks.EndPos.transform.position = new Vector3(2, 0, 0);
        sticks.sticks = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            sticks.sticks[i] = new GameObject("Stick" + i);
            sticks.sticks[i].AddComponent<BoxCollider2D>();
            sticks.sticks[i].AddComponent<CoverStick>();
        }
        // The close-up holds the picture containers and their animated picture groups.
        room.PictureContainer1.transform.SetParent(room.GiftBox_CloseUp.transform, false);
        // The animated group is looked up later with GetComponentInChildren<Animator>, so it must
        // sit under PictureContainer1.
        new GameObject("Pictures1").AddComponent<Animator>().transform.SetParent(room.PictureContainer1.transform, false);
        Host.Frame();
        room.OnForeSayDone();
        Host.Frame();
        return room;
    }

    [Fact]
    public void RoomTalksWaitForEachOtherAndTheFridgeCakeGivesThePlateAndKey()
    {
        LevelController_3_LivingRoomNight room = Room();
        // Sofa's talk is still open when Kitchen is tapped, so Kitchen does not run until
        // TalkDone; the last lines of this test show that the same tap then works.
        Tap("Sofa");
        Tap("Kitchen");
        Assert.Equal(1, Runs(room, "Sofa"));
        Assert.Equal(0, Runs(room, "Kitchen"));
        room.TalkDone();
        Tap("Refrige");
        // The fridge close-up needs 0.4 s to come up before it is checked.
        Host.Run(0.4f);
        Assert.Equal(1, Runs(room, "Refrige"));
        Assert.True(room.Refrige_CloseUp.activeSelf);
        room.TalkDone();
        // The cake is told in two talks: Cake1 on the tap, then Cake2 1.6 s after the first
        // TalkDone. After the second TalkDone and another 1.6 s the cake is eaten, the plate is in
        // the list, the key is the selected item, and the idle cake is hidden.
        Tap("Cake");
        Assert.Equal(1, Runs(room, "Cake1"));
        room.TalkDone();
        Host.Run(1.6f);
        Assert.Equal(1, Runs(room, "Cake2"));
        room.TalkDone();
        Host.Run(1.6f);
        Assert.True(Game.IsCakeEaten);
        Assert.True(Game.Itemlist_IsHave(MyItem.ItemIdType.Plate));
        Assert.True(Game.Itemlist_IsSelecting(MyItem.ItemIdType.Key));
        Assert.False(room.Cake_Idle.activeSelf);
        // Tapping the dark background closes the fridge close-up and hands control back to the
        // room.
        Tap("blackbg");
        Host.Run(0.4f);
        Assert.False(room.Refrige_CloseUp.activeSelf);
        Tap("Kitchen");
        Assert.Equal(1, Runs(room, "Kitchen"));
    }

    [Fact]
    public void TheGiftBoxOpensByCodeSticksAndCoverAndTheNecklaceOnTheShelfLightsItToTheEnd()
    {
        LevelController_3_LivingRoomNight room = Room();
        Tap("GiftBox");
        Host.Run(0.6f);
        Assert.Equal(1, Runs(room, "GiftBox"));
        room.TalkDone();
        Host.Frame();
        // Each digit is the number of clicks on the dial at that index, 0.25 s apart. For example,
        // dial 0 gets 5 clicks, dial 3 gets 2, and dial 4 gets none because its digit is 0.
        string code = "584201314";
        for (int i = 0; i < 9; i++)
        {
            // Subtracting '0' turns the digit character into its number, so '8' gives 8 clicks.
            for (int n = code[i] - '0'; n > 0; n--)
            {
                Host.Click(room.dialcontrol.dials[i].gameObject);
                Host.Run(0.25f);
            }
        }
        Assert.Equal(code, Game.PassWordNow);
        // 6.5 s covers the opening of the first cover, after which the box is in Open_1 with
        // Opened1 shown and Cover1 hidden.
        Host.Run(6.5f);
        Assert.Equal(LevelController_3_LivingRoomNight.BoxState.Open_1, room.boxstate);
        Assert.True(room.GiftBox_Opened1.activeSelf);
        Assert.False(room.GiftBox_Cover1.activeSelf);

        // The drag releases stick 0 at the screen point of world (1.9, 0, 0), near EndPos, which
        // moves the box on to Open_2.
        Host.Drag(room.CoverStickControl.sticks[0], Camera.main.WorldToScreenPoint(new Vector3(1.9f, 0, 0)));
        Host.Run(6.5f);
        Assert.Equal(LevelController_3_LivingRoomNight.BoxState.Open_2, room.boxstate);
        Tap("Cover3");
        Host.Run(4.5f);
        Assert.Equal(LevelController_3_LivingRoomNight.BoxState.Open_3, room.boxstate);
        Assert.True(room.GiftBox_Content.activeSelf);

        // With only the plate given the shelf runs Shelf_false. Once the necklace is given the
        // same tap runs Shelf_true, and 6.5 s after its talk the box is Lighted, the necklace is
        // gone from the list and End1 has run. End2 follows 2.1 s after End1's TalkDone.
        Give(MyItem.ItemIdType.Plate);
        Tap("Shelf");
        Assert.Equal(1, Runs(room, "Shelf_false"));
        room.TalkDone();
        Give(MyItem.ItemIdType.Necklace);
        Tap("Shelf");
        Assert.Equal(1, Runs(room, "Shelf_true"));
        room.TalkDone();
        Host.Run(6.5f);
        Assert.Equal(LevelController_3_LivingRoomNight.BoxState.Lighted, room.boxstate);
        Assert.True(room.GiftBox_Light.activeSelf);
        Assert.False(Game.Itemlist_IsHave(MyItem.ItemIdType.Necklace));
        Assert.Equal(1, Runs(room, "End1"));
        room.TalkDone();
        Host.Run(2.1f);
        Assert.Equal(1, Runs(room, "End2"));
    }

    [Fact]
    public void ABoxLeftHalfOpenComesBackSoAndTheDoorsLoadTheBedroomAndTheDinner()
    {
        // Set before the room is built, so the room starts with Opened2 shown instead of the
        // closed box.
        Game.GiftBoxStateNight = 2;
        LevelController_3_LivingRoomNight room = Room();
        Assert.True(room.GiftBox_Opened2.activeSelf);
        Assert.False(room.GiftBox_Closed.activeSelf);
        Tap("GiftBox");
        Host.Run(0.6f);
        room.TalkDone();
        Host.Frame();
        // With the box half open, the close-up starts on Cover3, and the picture group's animator
        // is already in Idle2.
        Assert.True(room.GiftBox_Cover3.activeSelf);
        Assert.False(room.GiftBox_Cover2.activeSelf);
        Assert.True(room.PictureContainer1.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Idle2"));
        Tap("Cover3");
        Host.Run(4.5f);
        Tap("blackbg");
        Host.Run(0.4f);
        // By the time the door is tapped, opening Cover3 has already stored state 3. ToBedRoom is
        // then called directly to load the bedroom.
        Tap("ToBedRoom");
        Assert.Equal(3, Game.GiftBoxStateNight);
        room.ToBedRoom();
        Assert.Equal("level3-Night-BedRoom", Scene());

        // A second room built in the same test reads the stored 3 and shows Opened3; NextLevel
        // then loads the dinner.
        room = Room();
        Assert.True(room.GiftBox_Opened3.activeSelf);
        room.NextLevel();
        Assert.Equal("level3-Dinner", Scene());
    }
}

public class NightBedRoomTests : Chapter3NightTest
{
    /// <summary>
    /// Builds the night bedroom, with a collider on BlackBg and an animator on Box_Lock so the
    /// lock's state can be checked, then ends the intro talk between two frames.
    /// </summary>
    static LevelController_3_BedRoomNight Room()
    {
        LevelController_3_BedRoomNight room = Level<LevelController_3_BedRoomNight>();
        room.BlackBg.AddComponent<BoxCollider2D>();
        room.Box_Lock.AddComponent<Animator>();
        Host.Frame();
        room.OnForeSayDone();
        Host.Frame();
        return room;
    }

    [Fact]
    public void OnlyTheSelectedKeyOpensTheBoxAndGivesTheElectricPen()
    {
        LevelController_3_BedRoomNight room = Room();
        Tap("Container");
        Host.Run(0.4f);
        Assert.Equal(1, Runs(room, "Container"));
        room.TalkDone();
        Host.Frame();
        // Without a key the lock only talks (Lock runs once) and its animator plays Move.
        Tap("Lock");
        Assert.Equal(1, Runs(room, "Lock"));
        Assert.True(room.Box_Lock.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Move"));
        room.TalkDone();
        // With both the key and the plate given, the next tap still only runs Lock a second time.
        // After SelectNextItem(false) moves the selection, the same tap runs BoxOpen within 3.1 s
        // and swaps the closed box for the open one.
        Give(MyItem.ItemIdType.Key);
        Give(MyItem.ItemIdType.Plate);
        Tap("Lock");
        Assert.Equal(2, Runs(room, "Lock"));
        room.TalkDone();
        Game.SelectNextItem(false);
        Tap("Lock");
        Host.Run(3.1f);
        Assert.Equal(1, Runs(room, "BoxOpen"));
        Assert.True(room.Box_Open.activeSelf);
        Assert.False(room.Box_Close.activeSelf);
        room.TalkDone();
        // 1.6 s after BoxOpen's talk, the electric pen is the selected item, the box is marked
        // open and the pen's sprite is hidden.
        Host.Run(1.6f);
        Assert.True(Game.Itemlist_IsSelecting(MyItem.ItemIdType.ElectricPen));
        Assert.True(Game.IsBoxOpened);
        Assert.False(room.EletricPen.activeSelf);
        Tap("blackbg");
        Host.Run(0.4f);
        Assert.False(room.Box_CloseUp.activeSelf);
        // Closing the close-up returns the room to the Explore state.
        Assert.Equal(LevelController_3_BedRoomNight.GameState.Explore, room.state);
    }

    [Fact]
    public void HotspotsAndTheClosetTalkThenTheDoorsLoadTheLivingRoomAndTheBalcony()
    {
        LevelController_3_BedRoomNight room = Room();
        // MakeUp is tapped while Cat's talk is open, so MakeUp does not run.
        Tap("Cat");
        Tap("MakeUp");
        Assert.Equal(1, Runs(room, "Cat"));
        Assert.Equal(0, Runs(room, "MakeUp"));
        room.TalkDone();
        Tap("Closet");
        Host.Run(0.4f);
        Assert.True(room.Closet_CloseUp.activeSelf);
        // Inside the closet close-up, a tap on Cat does not run its block again, while NoteCloset,
        // which belongs to the close-up, does.
        Tap("Cat");
        Tap("NoteCloset");
        Assert.Equal(1, Runs(room, "Cat"));
        Assert.Equal(1, Runs(room, "NoteCloset"));
        room.TalkDone();
        Tap("blackbg");
        Host.Run(0.4f);
        Assert.False(room.Closet_CloseUp.activeSelf);
        Tap("ToLivingRoom");
        Assert.Equal(1, Runs(room, "ToLivingRoom"));
        room.ToLivingRoom();
        Assert.Equal("level3-Night-LivingRoom", Scene());
        // A fresh bedroom goes straight to the balcony through ToBalcony.
        Room().ToBalcony();
        Assert.Equal("level3-Night-Balcony", Scene());
    }
}

public class NightBalconyTests : Chapter3NightTest
{
    /// <summary>
    /// Opaque yellow, compared exactly against the painted pixel.
    /// </summary>
    static readonly Color Paint = new Color(1, 1, 0, 1);

    static LevelController_3_BalconyNight Balcony()
    {
        LevelController_3_BalconyNight balcony = Level<LevelController_3_BalconyNight>();
        balcony.BlackBg.AddComponent<BoxCollider2D>();
        // Each light gets an Animator before the balcony's first frame.
        foreach (GameObject go in new[] { balcony.GiftLight, balcony.ControllerLight, balcony.LoveLight, balcony.SquareLight, balcony.KeroseneLamp, balcony.Controller_CloseUp_Light })
        {
            go.AddComponent<Animator>();
        }
        // The switch close-up: a 490x290 picture at 100 pixels per unit, its two ends 4 units apart.
        MyDrawLine draw = balcony.DrawLineController;
        draw.obj = new GameObject("Switch");
        // The sprite is 490x290 pixels at 100 pixels per unit with a centred pivot, so it covers x
        // from -2.45 to 2.45. Pixel (245, 145) is its centre at world (0, 0), and both end points
        // at x = ±2 fall inside it.
        draw.obj.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(490, 290), new Rect(0, 0, 490, 290), new Vector2(0.5f, 0.5f), 100f);
        draw.StartPos = new GameObject("StartPos");
        draw.StartPos.transform.position = new Vector3(-2, 0, 0);
        draw.EndPos = new GameObject("EndPos");
        draw.EndPos.transform.position = new Vector3(2, 0, 0);
        draw.PaintColor = Paint;
        draw.PaintSize = 30;
        Host.Frame();
        balcony.OnForeSayDone();
        Host.Frame();
        return balcony;
    }

    // The switch talk with the electric pen selected, up to the moment drawing starts.
    static LevelController_3_BalconyNight AtTheSwitch()
    {
        // With the pen given, tapping Controller runs Controller1 and its IsSelectPen variable is
        // true. OnDrawingStart then runs Controller2 within 0.4 s, and its talk is closed before
        // drawing.
        LevelController_3_BalconyNight balcony = Balcony();
        Give(MyItem.ItemIdType.ElectricPen);
        Tap("Controller");
        Assert.Equal(1, Runs(balcony, "Controller1"));
        Assert.True(balcony.GetComponent<Flowchart>().GetBooleanVariable("IsSelectPen"));
        balcony.OnDrawingStart();
        Host.Run(0.4f);
        Assert.Equal(1, Runs(balcony, "Controller2"));
        balcony.TalkDone();
        Host.Frame();
        return balcony;
    }

    // Holds the mouse button while the cursor crosses the switch along y = 0, one frame per step.
    static void Stroke(float fromX, float toX)
    {
        Host.SetMouseButton(0, true);
        // Steps of 0.05 world units, one frame each. A stroke from -2.2 to 2.2 begins and ends
        // outside both end points, so it passes over each of them.
        for (float x = fromX; x <= toX; x += 0.05f)
        {
            Host.MousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, 0, 0));
            Host.Frame();
        }
        Host.SetMouseButton(0, false);
        Host.Frame();
    }

    [Fact]
    public void ALineDrawnFromEndToEndOfTheSwitchTurnsTheLightsOn()
    {
        LevelController_3_BalconyNight balcony = AtTheSwitch();
        Stroke(-2.2f, 2.2f);
        // After the full stroke the centre pixel carries the paint colour.
        Assert.Equal(Paint, balcony.DrawLineController.obj.GetComponent<SpriteRenderer>().sprite.texture.GetPixel(245, 145));
        // The lights come on within 2.1 s. For the next stretch, hotspots like Plant do not run,
        // and 3 s later the darkness is gone, the room light is on, Controller3 has run and
        // IsLightOn is true.
        Host.Run(2.1f);
        Assert.True(Game.IsBalconyLightOn);
        // Until the lights' talk is over, the room's hotspots wait.
        Host.Run(0.5f);
        Tap("Plant");
        Assert.Equal(0, Runs(balcony, "Plant"));
        Host.Run(3f);
        Assert.False(balcony.Darkness.activeSelf);
        Assert.True(balcony.RoomLight.activeSelf);
        Assert.Equal(1, Runs(balcony, "Controller3"));
        Assert.True(balcony.GetComponent<Flowchart>().GetBooleanVariable("IsLightOn"));
    }

    [Fact]
    public void StrokesThatLeaveAGapDoNotConnectTheSwitch()
    {
        LevelController_3_BalconyNight balcony = AtTheSwitch();
        // A fine brush too must join the ends.
        balcony.DrawLineController.PaintSize = 20;
        // The two strokes leave x from -1 to 1 unpainted. After 3 s the light is still off and the
        // balcony stays in the Controller state, so another stroke is still read. The stroke from
        // -1.1 to 1.1 overlaps both painted parts, and the light comes on within 2.1 s.
        Stroke(-2.2f, -1f);
        Stroke(1f, 2.2f);
        Host.Run(3f);
        Assert.False(Game.IsBalconyLightOn);
        Assert.Equal(LevelController_3_BalconyNight.GameState.Controller, balcony.state);
        Stroke(-1.1f, 1.1f);
        Host.Run(2.1f);
        Assert.True(Game.IsBalconyLightOn);
    }

    [Fact]
    public void TheNecklaceAndThePasswordPaperAreTakenOnceAndTheDoorLoadsTheBedroom()
    {
        LevelController_3_BalconyNight balcony = Balcony();
        // The first tap runs Necklace; GetNecklace then marks it taken and selects it within 2.1
        // s.
        Tap("Necklace");
        Assert.Equal(1, Runs(balcony, "Necklace"));
        balcony.GetNecklace();
        Host.Run(2.1f);
        Assert.True(Game.IsGotNecklace);
        Assert.True(Game.Itemlist_IsSelecting(MyItem.ItemIdType.Necklace));
        // After that, Necklace does not run again. WashingMachine runs once, and once the paper is
        // taken and its talk closed, a further tap leaves its count at 1.
        Tap("Necklace");
        Tap("WashingMachine");
        Assert.Equal(1, Runs(balcony, "Necklace"));
        Assert.Equal(1, Runs(balcony, "WashingMachine"));
        balcony.GetPassWordPaper();
        balcony.TalkDone();
        Tap("WashingMachine");
        Assert.Equal(1, Runs(balcony, "WashingMachine"));
        Assert.True(Game.Itemlist_IsHave(MyItem.ItemIdType.PassWordPaper));
        Tap("ToBedRoom");
        Assert.Equal(1, Runs(balcony, "ToBedRoom"));
        balcony.ToBedRoom();
        Assert.Equal("level3-Night-BedRoom", Scene());
        // A balcony built after the necklace was taken starts with the necklace hidden.
        Assert.False(Balcony().Necklace.activeSelf);
    }
}

public class NightDinnerTests : Chapter3NightTest
{
    /// <summary>
    /// Builds the dinner with a SpriteRenderer on AllBlack so its fade can be read with Alpha.
    /// </summary>
    static LevelController_3_Ending Dinner()
    {
        LevelController_3_Ending dinner = Level<LevelController_3_Ending>();
        dinner.AllBlack.AddComponent<SpriteRenderer>();
        Host.Frame();
        return dinner;
    }

    [Fact]
    public void TheDinnerFadesHandsTheDoubtToEndThenGoesToTheEndingOrTheRedo()
    {
        // With the game's flag cleared, AllBlack has faded to 0 after 1.1 s.
        Game.IsDoubtBefore = false;
        LevelController_3_Ending dinner = Dinner();
        Host.Run(1.1f);
        Assert.Equal(0f, Alpha(dinner.AllBlack));
        // The flowchart variable is set to true before the intro ends; 5.9 s later it reads false
        // and End has not run. It runs in the next 0.2 s, when AllBlack is fully black.
        dinner.GetComponent<Flowchart>().SetBooleanVariable("IsDoubtBefore", true);
        dinner.OnForeSayDone();
        Host.Run(5.9f);
        Assert.False(dinner.GetComponent<Flowchart>().GetBooleanVariable("IsDoubtBefore"));
        Assert.Equal(0, Runs(dinner, "End"));
        Host.Run(0.2f);
        Assert.Equal(1, Runs(dinner, "End"));
        Assert.Equal(1f, Alpha(dinner.AllBlack));
        // ToEnding loads Ending; a second dinner's ToRedo loads level3-Redo.
        dinner.ToEnding();
        Assert.Equal("Ending", Scene());
        Dinner().ToRedo();
        Assert.Equal("level3-Redo", Scene());
    }
}

public class NightTrueEndingTests : Chapter3NightTest
{
    /// <summary>
    /// Builds the true ending with the name input hidden, three format strings with {0} and {1}
    /// placeholders, and every display text hidden so their activation can be checked.
    /// </summary>
    static LevelController_3_TrueEnding Ending()
    {
        LevelController_3_TrueEnding ending = Level<LevelController_3_TrueEnding>();
        ending.InputCanvas.SetActive(false);
        ending.DisplayText1.text = "{0} players";
        ending.DisplayText2.text = "{0} chose it";
        ending.DisplayText3.text = "{0} & {1}";
        foreach (Text t in new[] { ending.DisplayText1, ending.DisplayText2, ending.DisplayText3 })
        {
            t.gameObject.SetActive(false);
        }
        Host.Frame();
        return ending;
    }

    [Fact]
    public void TheChosenNameShowsTheGlobalCountsWithSteamThenUnlocksTheAlbumAndLoadsTheCredits()
    {
        SteamManager.StartForTest(480);
        // The totals feed the display: 120 + 30 + 50 = 200 gives "200 players", and choosing
        // option 2 shows its total of 30 in "30 chose it".
        Game.GirlName1TotalNum = 120;
        Game.GirlName2TotalNum = 30;
        Game.GirlName3TotalNum = 50;
        LevelController_3_TrueEnding ending = Ending();
        ending.OnForeSayDone();
        // After the intro, the Say block runs within 6.1 s, and OnSayDone then offers Option.
        Host.Run(6.1f);
        Assert.Equal(1, Runs(ending, "Say"));
        ending.OnSayDone();
        Assert.Equal(1, Runs(ending, "Option"));
        ending.Option2();
        // Option2 counts one pick of the second name in the game state.
        Assert.Equal(1, Game.GirlName2Num);
        // The texts appear in order: the first within 2.1 s, the second 7 s later, the third 7 s
        // after that. Album slot 10 unlocks in the next 7 s, and 2 s more loads level3-ED.
        Host.Run(2.1f);
        Assert.True(ending.DisplayText1.gameObject.activeSelf);
        Assert.Equal("200 players", ending.DisplayText1.text);
        Assert.Equal("30 chose it", ending.DisplayText2.text);
        Host.Run(7f);
        Assert.True(ending.DisplayText2.gameObject.activeSelf);
        Host.Run(7f);
        Assert.True(ending.DisplayText3.gameObject.activeSelf);
        Assert.False(Game.Chapter3_AlbumState[10]);
        Host.Run(7f);
        Assert.True(Game.Chapter3_AlbumState[10]);
        Host.Run(2f);
        Assert.Equal("level3-ED", Scene());
    }

    [Fact]
    public void TypedNamesAreReplayedWithoutSteamAndAnEmptyOneBecomesWho()
    {
        LanguageManager.Instance.ChangeLanguage("en");
        // With a stored pick of the third name, OnSayDone skips Option, runs SetText, sets the
        // flowchart's Option to 3 and opens the name input.
        Game.GirlName3Num = 1;
        LevelController_3_TrueEnding ending = Ending();
        ending.OnSayDone();
        Assert.Equal(0, Runs(ending, "Option"));
        Assert.Equal(1, Runs(ending, "SetText"));
        Assert.Equal(3, ending.GetComponent<Flowchart>().GetIntegerVariable("Option"));
        Assert.True(ending.InputCanvas.activeSelf);
        ending.UserGirlName.text = "Mia";
        // InputDone hides the input. Only the third text is shown, and its {1} comes out as the
        // language manager's "en: End.Who" text next to the typed "Mia".
        ending.InputDone();
        Assert.False(ending.InputCanvas.activeSelf);
        Host.Run(2.1f);
        Assert.False(ending.DisplayText1.gameObject.activeSelf);
        Assert.True(ending.DisplayText3.gameObject.activeSelf);
        Assert.Equal("Mia & en: End.Who", ending.DisplayText3.text);
        Host.Run(7f);
        Assert.True(Game.Chapter3_AlbumState[10]);
        Host.Run(2f);
        Assert.Equal("level3-ED", Scene());
    }
}

public class NightCreditsTests : Chapter3NightTest
{
    /// <summary>
    /// Sets the language before building, then gives the credits a 60 s song, three lyric lines,
    /// two photos, fade materials and SpriteRenderers for each faded object. All poem and staff
    /// blocks start inactive, so the ones found active were switched on by the controller.
    /// </summary>
    static LevelController_3_ED Credits(string language)
    {
        LanguageManager.Instance.ChangeLanguage(language);
        LevelController_3_ED ed = Level<LevelController_3_ED>();
        ed.EndingSong = new AudioClip { length = 60f };
        ed.SongLines = new GameObject[3];
        for (int i = 0; i < 3; i++) ed.SongLines[i] = new GameObject("Line" + i);
        ed.PictureContent = new[] { new GameObject("Photo0"), new GameObject("Photo1") };
        ed.Material_FadeIn = new Material(Shader.Find("FadeIn"));
        ed.Material_FadeOut = new Material(Shader.Find("FadeOut"));
        foreach (GameObject go in new[] { ed.PoemContent_sch, ed.PoemContent_tch, ed.PoemContent_jp, ed.PoemContent_en, ed.StaffContent_sch, ed.StaffContent_tch, ed.StaffContent_jp, ed.StaffContent_en })
        {
            go.SetActive(false);
        }
        foreach (GameObject go in ed.SongLines) go.AddComponent<SpriteRenderer>();
        foreach (GameObject go in ed.PictureContent) go.AddComponent<SpriteRenderer>();
        ed.EndContent.AddComponent<SpriteRenderer>();
        Host.Frame();
        return ed;
    }

    [Fact]
    public void TheSongShowsTimedLyricsAndPhotosThenThePoemSavesTheEndingAndLoadsTitle()
    {
        LevelController_3_ED ed = Credits("ja");
        Assert.True(ed.PoemContent_jp.activeSelf);
        Assert.False(ed.PoemContent_en.activeSelf);
        // Building the credits records 4 as the chapter's highest level.
        Assert.Equal(4, Game.Chapter3_MaxLevel);
        Host.Run(3.1f);
        AudioSource music = FungusManager.Instance.MusicManager.GetComponent<AudioSource>();
        Assert.Same(ed.EndingSong, music.clip);
        Assert.True(music.isPlaying);
        Host.Run(19.2f);
        Assert.Equal(0f, Alpha(ed.SongLines[0]));
        Host.Run(0.6f);
        Assert.Equal(1f, Alpha(ed.SongLines[0]));
        Host.Run(8.6f);
        Assert.Equal(0f, Alpha(ed.SongLines[0]));
        Assert.Equal(1f, Alpha(ed.SongLines[2]));
        Host.Run(2f);
        Assert.Equal(1f, Alpha(ed.PictureContent[0]));
        Assert.Equal("FadeIn", ed.PictureContent[0].GetComponent<SpriteRenderer>().material.name);
        Host.Run(22.5f);
        Assert.Equal(0f, Alpha(ed.SongLines[2]));
        Assert.Equal(0f, Alpha(ed.PictureContent[0]));
        Assert.Equal(1f, Alpha(ed.PictureContent[1]));
        Assert.Equal(65f, ed.StaffContent_jp.transform.position.y);
        Assert.False(Game.Chapter3_Ending[1]);
        // By 86 s ending slot 1 and album slot 11 are set and "01" is saved; the redo ending saves
        // "10" after setting slot 0 instead. Title loads by 89 s.
        Host.Run(30f);
        Assert.True(Game.Chapter3_Ending[1]);
        Assert.True(Game.Chapter3_AlbumState[11]);
        Assert.Equal("01", FileBasedPrefs.GetString("Chapter3_EndingData", ""));
        Host.Run(3f);
        Assert.Equal("Title", Scene());
    }

    [Fact]
    public void ALanguageWithoutItsOwnCreditsShowsTheEnglishOnes()
    {
        // German has no credits of its own, so the English poem and staff blocks are the ones
        // activated.
        LevelController_3_ED ed = Credits("de");
        Assert.True(ed.PoemContent_en.activeSelf);
        Assert.True(ed.StaffContent_en.activeSelf);
        Assert.False(ed.StaffContent_jp.activeSelf);
    }
}

public class NightRedoTests : Chapter3NightTest
{
    /// <summary>
    /// Builds the redo scene with the small phone as a clickable, circling, animated object named
    /// Iphone7s_small, the big phone's target at y = -3 and the camera's lowered spot at (0, -5,
    /// -10). The black cover starts hidden so that showing it can be checked.
    /// </summary>
    static LevelController_Redo Redo()
    {
        LevelController_Redo redo = Level<LevelController_Redo>();
        redo.Iphone7Small.name = "Iphone7s_small";
        redo.Iphone7Small.AddComponent<Animator>();
        redo.Iphone7Small.AddComponent<PhoneMoveInCircle>();
        redo.Iphone7Small.AddComponent<BoxCollider2D>();
        redo.Iphone7Small.AddComponent<ClickTriggerByName>();
        redo.Ip7Pos.transform.position = new Vector3(0, -3, 0);
        redo.CamDownPos.transform.position = new Vector3(0, -5, -10);
        redo.allBlack2.SetActive(false);
        Host.Frame();
        redo.OnForeSayDone();
        Host.Frame();
        return redo;
    }

    static void AnswerThePhone(LevelController_Redo redo)
    {
        // Clicks the small phone and waits 2.2 s for the answered phone to settle.
        Host.Click(redo.Iphone7Small);
        Host.Run(2.2f);
    }

    // The phone's buttons raise their own names through MyEventTrigger.
    static void Press(string button)
    {
        new GameObject(button).AddComponent<MyEventTrigger>().TriggerWithObjName();
        Host.Frame();
    }

    [Fact]
    public void ThePhoneVibratesUntilClickedThenTheHiddenButtonLocksItAndEndsTheChapter()
    {
        LevelController_Redo redo = Redo();
        AudioSource se = MySEController._instance.GetComponent<AudioSource>();
        // Until answered, the vibration sound loops, the camera sits at CamDownPos and the phone
        // moves away from where it started.
        Assert.True(se.isPlaying && se.loop);
        Assert.Equal(new Vector3(0, -5, -10), Camera.main.transform.position);
        Vector3 rest = redo.Iphone7Small.transform.position;
        Host.Run(0.5f);
        Assert.NotEqual(rest, redo.Iphone7Small.transform.position);
        // Before the phone is answered, YesButton does not start Advice.
        Press("YesButton");
        Assert.Equal(0, Runs(redo, "Advice"));
        AnswerThePhone(redo);
        // Answering stops the sound and moves the big phone onto Ip7Pos; YesButton then runs
        // Advice.
        Assert.False(se.isPlaying);
        Assert.Equal(redo.Ip7Pos.transform.position, redo.Iphone7Big.transform.position);
        Press("YesButton");
        Assert.Equal(1, Runs(redo, "Advice"));
        redo.TalkDone();
        // After Advice's talk, the hidden button shows the black cover. Ending slot 0 is set
        // between 9.9 s and 10.1 s later, together with album slots 8 and 9, the saved "10" and
        // the Title scene.
        Press("HiddenButton");
        Assert.True(redo.allBlack2.activeSelf);
        Host.Run(9.9f);
        Assert.False(Game.Chapter3_Ending[0]);
        Host.Run(0.2f);
        Assert.True(Game.Chapter3_Ending[0]);
        Assert.True(Game.Chapter3_AlbumState[8] && Game.Chapter3_AlbumState[9]);
        Assert.Equal("10", FileBasedPrefs.GetString("Chapter3_EndingData", ""));
        Assert.Equal("Title", Scene());
    }

    [Fact]
    public void TheHiddenButtonWaitsWhileTheAdviceTalkRuns()
    {
        LevelController_Redo redo = Redo();
        AnswerThePhone(redo);
        // One of the answer presses starts Advice. While it runs, the hidden button and the other
        // press change nothing: the cover stays hidden and Advice has run only once. After
        // TalkDone the hidden button works.
        Press("NoButton");
        Press("HiddenButton");
        Press("YesButton");
        Assert.False(redo.allBlack2.activeSelf);
        Assert.Equal(1, Runs(redo, "Advice"));
        redo.TalkDone();
        Press("HiddenButton");
        Assert.True(redo.allBlack2.activeSelf);
    }
}

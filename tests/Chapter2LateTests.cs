/*
 * Plays chapter 2's levels 7 to 10 and its three endings through their controllers under the test
 * host. Each test builds a level with Level<T>, fills in the sprites, colliders and prefabs the
 * level expects, and plays it forward. It calls the callbacks the flowchart's blocks would call,
 * such as OnForeSayDone and TalkDone, and clicks, drags and moves the cursor through Host while
 * advancing time. Checks read block execution counts through Ran, sprite alphas and GameController
 * fields. Each level's success or failure route is closed with NextLevelLoads, which checks the
 * scene that loads.
 */
using Fungus;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Chapter 2, levels 2-7 to 2-10 and its endings: a scene holds the level's controller and flowchart, the dialogs
// that the controller finds by name, the event hub, an event system, a camera and the sound controller.
public abstract class Chapter2LateTest : GameTest
{
    /// <summary>
    /// Set by Level&lt;T&gt;, so Ran and the menu checks always refer to the level built last;
    /// Level&lt;T&gt; must run before either is used.
    /// </summary>
    protected Flowchart flow;
    protected MenuDialog menu;

    protected T Level<T>() where T : MonoBehaviour
    {
        GameObject option = new GameObject("OptionUIObj");
        new GameObject("OptionUI").transform.SetParent(option.transform, false);
        new GameObject("SayDialog");
        menu = new GameObject("MenuDialog").AddComponent<MenuDialog>();
        new GameObject("MyEventManager").AddComponent<MyEventManager>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        // The mixer is registered as the SEController resource, so loading a resource by that name
        // finds it.
        Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
        AudioClip[] clips = new AudioClip[20];
        // Twenty clips of one second each, so any clip index below 20 has a clip with a known
        // length.
        for (int i = 0; i < clips.Length; i++) clips[i] = new AudioClip { length = 1f };
        new GameObject("MySEcontroller").AddComponent<MySEController>().SEclips = clips;
        // English is chosen, so the expected texts carry the "en: " prefix.
        LanguageManager.Instance.ChangeLanguage("en");
        // The level is created after everything it looks up by name or by instance. Its flowchart
        // is then added to the level's own object.
        T level = Make<T>();
        flow = level.gameObject.AddComponent<Flowchart>();
        return level;
    }

    /// <summary>
    /// The number of times the named block has executed, so tests can check that a block ran
    /// exactly once or not at all.
    /// </summary>
    protected int Ran(string block) { return flow.FindBlock(block).ExecutionCount; }

    /// <summary>
    /// A sprite with no texture whose rect is width * 100 by 100 pixels with a centred pivot. At
    /// the default 100 pixels per unit it spans width by one world units; for example, SpriteOf(8f)
    /// is 800 px, 8 units wide.
    /// </summary>
    protected static Sprite SpriteOf(float width) { return Sprite.Create(null, new Rect(0, 0, width * 100, 100), new Vector2(0.5f, 0.5f)); }

    /// <summary>
    /// Reads the alpha of the SpriteRenderer's material colour, so fades done on the material show
    /// up. An object without a SpriteRenderer throws.
    /// </summary>
    protected static float Alpha(GameObject go) { return go.GetComponent<SpriteRenderer>().material.color.a; }

    // A sprite under parent.
    protected static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    protected void NextLevelLoads(System.Action nextLevel, string scene)
    {
        // The action runs first and one frame follows, because the requested scene becomes active
        // on the next frame.
        nextLevel();
        Host.Frame();
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
    }
}

/// <summary>
/// Level 2-7 is a car ride. Thoughts rise in bubbles by day, night falls, and a wheel drops onto
/// the night building; clicking it once the last talk is over runs SucessBlock.
/// </summary>
public class Level27Tests : Chapter2LateTest
{
    LevelController_27 Build()
    {
        LevelController_27 level = Level<LevelController_27>();
        // Each day and night scroller gets an 8-unit-wide sprite.
        foreach (BGScroller s in new[] { level.DayObj_Tree, level.DayObj_Light, level.DayObj_Tower, level.NightObj_Building, level.NightObj_Building2, level.NightObj_Light })
            s.gameObject.AddComponent<SpriteRenderer>().sprite = SpriteOf(8f);
        // These speeds are what the level must restore after it stops the night scroll for a talk;
        // they are checked after the first TalkDone.
        level.NightObj_Building.speed = 3f;
        level.NightObj_Light.speed = 6f;
        // wheelPos rides on the night building, and the dropped wheel ends up parented to that
        // building too.
        level.wheelPos.transform.SetParent(level.NightObj_Building.transform);
        level.CarInside.AddComponent<SpriteRenderer>();
        level.CarInside.AddComponent<Animator>();
        level.CarNightSprite = SpriteOf(2f);
        // The thought prefab is both the "thought" resource and the only origin, so every bubble
        // spawned is a clone named "thought(Clone)".
        GameObject thought = new GameObject("thought");
        thought.AddComponent<SpriteRenderer>();
        thought.AddComponent<Rigidbody2D>();
        thought.AddComponent<Thought27>().Sprite2 = SpriteOf(1f);
        Host.AddResource("thought", thought);
        level.ThoughtOrigins = new[] { thought };
        level.ThoughtGeneratePos = new[] { new GameObject("pos0"), new GameObject("pos1"), new GameObject("pos2") };
        GameObject text = new GameObject("ThoughtText");
        text.AddComponent<RectTransform>();
        text.AddComponent<Text>();
        Host.AddResource("Level27_ThoughtText", text);
        GameObject wheel = new GameObject("wheelprefab");
        wheel.AddComponent<Level3ClickableItem>();
        Host.AddResource("wheelprefab", wheel);
        level.wheelobj = wheel;
        Host.Frame();
        return level;
    }

    [Fact]
    public void RideShowsThoughtsThenNightDropsTheWheelAndClickingItSucceeds()
    {
        LevelController_27 level = Build();
        // Building the level raises Chapter2_MaxLevel to 7.
        Assert.Equal(7, GameController._instance.Chapter2_MaxLevel);
        level.OnForeSayDone();
        Host.Frame();
        // Each thought text is a child of ThoughtCanvas and follows its bubble's position and
        // rotation. Within 4.5 s the first text moves on to its second line, thought1.2.
        Text first = level.ThoughtCanvas.transform.GetChild(0).GetComponent<Text>();
        Assert.Equal("en: Level27.thought1.1", first.text);
        Host.Run(4.5f);
        Assert.Equal(3, level.ThoughtCanvas.transform.childCount);
        Assert.Equal("en: Level27.thought1.2", first.text);
        GameObject bubble = GameObject.Find("thought(Clone)");
        Assert.Equal(bubble.transform.position, first.transform.position);
        Assert.NotEqual(0f, bubble.transform.rotation.eulerAngles.z);
        Assert.Equal(bubble.transform.rotation, first.transform.rotation);

        // About 28 s in, the day ends: the bubble is gone, the night set is shown, and the car has
        // its night sprite. StopMusic and Black1 have run, and the building's scroll stands still
        // for the talk.
        Host.Run(23.5f);
        Assert.False(bubble.activeSelf);
        Assert.True(level.NightObjContainer.activeSelf);
        Assert.False(level.DayObjContainer.activeSelf);
        Assert.Same(level.CarNightSprite, level.CarInside.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(1, Ran("StopMusic"));
        Assert.Equal(1, Ran("Black1"));
        Assert.Equal(0f, level.NightObj_Building.speed);

        // TalkDone restarts the scroll at the speeds set in Build, 3 and 6. Within 3.2 s Black2
        // has run and the car's animator is in Move, but there is no wheel yet.
        level.TalkDone();
        Host.Run(3.2f);
        Assert.Equal(3f, level.NightObj_Building.speed);
        Assert.Equal(6f, level.NightObj_Light.speed);
        Assert.Equal(1, Ran("Black2"));
        Assert.True(level.CarInside.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Move"));
        Assert.Null(GameObject.Find("wheel"));
        // The cursor carries the effector that pushes the bubbles.
        PointEffector27 effector = Make<PointEffector27>();
        effector.gameObject.AddComponent<PointEffector2D>();
        // With the cursor at screen (1440, 270), the effector follows to world (4.444, -2.5)
        // within one frame and pushes with a magnitude of 3.
        Host.MousePosition = new Vector3(1440, 270, 0);
        Host.Frame();
        Assert.Equal(4.444f, effector.transform.position.x, 3);
        Assert.Equal(-2.5f, effector.transform.position.y, 3);
        Assert.Equal(3f, effector.GetComponent<PointEffector2D>().forceMagnitude);

        level.TalkDone();
        Host.Run(3f);
        // After the next TalkDone a wheel named "wheel" appears under the night building within 3
        // s.
        GameObject wheel = GameObject.Find("wheel");
        Assert.Same(level.NightObj_Building.transform, wheel.transform.parent);
        // The wheel is heard only once the last talk is over.
        Host.Click(wheel);
        // The early click plays nothing: 11 s later the scroll has stopped, Black3 has run and the
        // sound source is silent.
        Host.Run(11f);
        Assert.Equal(0f, level.NightObj_Building.speed);
        Assert.Equal(1, Ran("Black3"));
        Assert.False(MySEController._instance.GetComponent<AudioSource>().isPlaying);
        // The last TalkDone opens MenuBlock. A wheel click now runs SucessBlock, and a second
        // click does not run it again.
        level.TalkDone();
        Host.Frame();
        Assert.Equal(1, Ran("MenuBlock"));
        Assert.Equal(0, Ran("SucessBlock"));
        Host.Click(wheel);
        Host.Click(wheel);
        Assert.Equal(1, Ran("SucessBlock"));

        // With IsSuccess set NextLevel goes on to level 2-8; without it, as the next test shows,
        // it goes to the first ending.
        flow.SetBooleanVariable("IsSuccess", true);
        NextLevelLoads(level.NextLevel, "level2-8");
    }

    [Fact]
    public void FailureLoadsEndingOne()
    {
        LevelController_27 level = Build();
        NextLevelLoads(level.NextLevel, "Level2_Ending1");
    }
}

/// <summary>
/// Level 2-8 is a Ferris wheel ride that ends in a menu. Taking the girl's hand in time leads to
/// success, while waiting too long runs FailBlock2.
/// </summary>
public class Level28Tests : Chapter2LateTest
{
    LevelController_28 level;
    GameObject hand;

    // Plays up to the hand menu: talk, the wheel click, the ride and the last talk.
    void RideToTheMenu()
    {
        level = Level<LevelController_28>();
        level.Wheel.gameObject.name = "wheel";
        // Three lights go in the first container and two in the second. The level hides them at
        // start, so GetComponentsInChildren, which skips inactive objects, finds none until the
        // ride shows them again.
        for (int i = 0; i < 5; i++) Child(i < 3 ? level.lights_container1 : level.lights_container2, "light" + i);
        foreach (GameObject go in new[] { level.Bg_Building1, level.Bg_Building2, level.Bg_Moutain, level.TallBuilding, level.BG2_1, level.FarrisWheel, level.People1, level.People2, level.People_Breakup })
            go.AddComponent<SpriteRenderer>();
        level.FarrisWheel.transform.position = new Vector3(0, 3, 0);
        level.Bg_Building1_SpeedFactor = 1f;
        hand = new GameObject("girlhand");
        hand.AddComponent<Level3ClickableItem>();
        Host.Frame();
        // Building the level raises Chapter2_MaxLevel to 8 and marks album entry 4.
        Assert.Equal(8, GameController._instance.Chapter2_MaxLevel);
        Assert.True(GameController._instance.Chapter2_AlbumState[4]);
        Assert.Empty(level.lights_container1.GetComponentsInChildren<SpriteRenderer>());

        level.OnForeSayDone();
        Host.Frame();
        Assert.Equal(1, Ran("talk1"));
        // A wheel click before talk1 is done does nothing. After TalkDone the same click runs
        // talk2 and makes the wheel unclickable.
        Host.Click(level.Wheel.gameObject);
        level.TalkDone();
        Host.Frame();
        Host.Click(level.Wheel.gameObject);
        Host.Frame();
        Assert.Equal(1, Ran("talk2"));
        Assert.False(level.Wheel.IsCanClick);
        // When talk2 ends the first background gives way to the second within 1.6 s. talk3 runs
        // within 10 s more, and its end opens the Menu block.
        level.TalkDone();
        Host.Run(1.6f);
        Assert.False(level.BG1container.activeSelf);
        Assert.True(level.BG2container.activeSelf);
        Host.Run(10f);
        Assert.Equal(1, Ran("talk3"));
        level.TalkDone();
        Host.Frame();
        Assert.Equal(1, Ran("Menu"));
    }

    [Fact]
    public void WheelRideWithTheGirlsHandTakenInTimeSucceeds()
    {
        RideToTheMenu();
        MyWheelAnimation cars = Make<MyWheelAnimation>();
        cars.CarNum = 4;
        cars.Radius = 2f;
        cars.RotateSpeed = 10f;
        cars.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        Vector3 building = level.Bg_Building1.transform.position;
        Host.Run(30f);
        Assert.Equal(4, cars.transform.childCount);
        Vector3 car = cars.transform.GetChild(1).position - cars.OrignalPoint.transform.position;
        // Each car sits Radius times the scale from OrignalPoint: 2 * 1.5 = 3 units.
        Assert.Equal(3f, car.magnitude, 3);
        // The angle is measured counter-clockwise from +x and folded into 0 to 360 degrees. It
        // grows by RotateSpeed 10 degrees per second of game time, and the car at index 1 starts
        // at 90 degrees.
        Assert.Equal((90f + 10f * Time.time) % 360f, System.MathF.Atan2(car.y, car.x) * Mathf.Rad2Deg + (car.y < 0 ? 360f : 0f), 1);
        Assert.Equal(300f, cars.RotateParts.transform.rotation.eulerAngles.z, 0);
        Assert.Equal(3, level.lights_container1.GetComponentsInChildren<SpriteRenderer>().Length);
        Assert.Equal(2, level.lights_container2.GetComponentsInChildren<SpriteRenderer>().Length);
        Assert.InRange(level.FarrisWheelRotateSpot.transform.rotation.eulerAngles.z, 322f, 326f);
        // The near building scrolls during the ride while the mountain stays at the origin.
        Assert.NotEqual(building, level.Bg_Building1.transform.position);
        Assert.Equal(Vector3.zero, level.Bg_Moutain.transform.position);
        // Taking the hand within the time runs SucessBlock within 1.1 s and hides the menu.
        // People2 is then fully shown and People1 gone.
        Host.Click(hand);
        Host.Run(1.1f);
        Assert.Equal(1, Ran("SucessBlock"));
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal(1f, Alpha(level.People2));
        Assert.Equal(0f, Alpha(level.People1));
        // Once the flowchart ends the game, the timeout neither fails it nor is the hand heard again.
        level.OnGameDone();
        // 30 + 1.1 + 75 = 106.1 s after the menu, past the 103.5 s by which the failing run has
        // FailBlock2, and no failure is raised.
        Host.Run(75f);
        Assert.Equal(0, Ran("FailBlock2"));
        flow.SetBooleanVariable("IsSuccess", true);
        NextLevelLoads(level.NextLevel, "level2-9");
    }

    [Fact]
    public void WithoutTheHandTheRideFailsAndEndsByWhetherTheyTalked()
    {
        RideToTheMenu();
        // FailBlock2 runs between 99 and 103.5 s after the menu opens.
        Host.Run(99f);
        Assert.Equal(0, Ran("FailBlock2"));
        Host.Run(4.5f);
        Assert.Equal(1, Ran("FailBlock2"));
        // A hand click after the failure no longer runs SucessBlock.
        Host.Click(hand);
        Assert.Equal(0, Ran("SucessBlock"));
        // With IsTalked set, the failed ride goes to the second ending and records 8 as
        // Chapter2EndLevel.
        flow.SetBooleanVariable("IsTalked", true);
        NextLevelLoads(level.NextLevel, "Level2_Ending2");
        Assert.Equal(8, GameController._instance.Chapter2EndLevel);
    }
}

/// <summary>
/// Level 2-9 plays three rounds of items, one per container. Between rounds the player clicks the
/// clock, which runs forward to the next round's time.
/// </summary>
public class Level29Tests : Chapter2LateTest
{
    LevelController_29 Build()
    {
        LevelController_29 level = Level<LevelController_29>();
        ClockController_29 clock = level.ClockControl;
        clock.Pointer_hour = new GameObject("hour");
        clock.Pointer_min = new GameObject("min");
        clock.TextDigital_time = new GameObject("time").AddComponent<Text>();
        clock.TextDigital_am = new GameObject("am").AddComponent<Text>();
        clock.TextDigital_pm = new GameObject("pm").AddComponent<Text>();
        Child(level.ObjContainer1, "bag").AddComponent<ItemClickTrigger_29>();
        Child(level.ObjContainer1, "photo2008").AddComponent<ItemClickTrigger_29>();
        Child(level.ObjContainer2, "phone").AddComponent<ItemClickTrigger_29>();
        Child(level.ObjContainer3, "ring").AddComponent<ItemClickTrigger_29>();
        Host.Frame();
        return level;
    }

    [Fact]
    public void ThreeRoundsOfItemsWithTheClockTurningBetweenThemSucceed()
    {
        LevelController_29 level = Build();
        ClockController_29 clock = level.ClockControl;
        Assert.Equal(9, GameController._instance.Chapter2_MaxLevel);
        // Only the first round's items are shown at first, so the phone's alpha is 0. The clock
        // starts at 02:32 PM, and the minute hand's z is 360 - 6 * 32 = 168 degrees.
        Assert.Equal(0f, Alpha(GameObject.Find("phone")));
        Assert.Equal("02:32", clock.TextDigital_time.text);
        Assert.Equal("PM", clock.TextDigital_pm.text);
        Assert.Equal(168f, clock.Pointer_min.transform.localRotation.eulerAngles.z, 2);
        Assert.Equal(44f, clock.Pointer_hour.transform.localRotation.eulerAngles.z, 2);

        level.OnForeSayDone();
        Host.Frame();
        Assert.Equal(1, Ran("MenuBlock1"));
        // Clicking the bag runs its block and disables the bag's collider.
        Host.Click(GameObject.Find("bag"));
        // During a talk other clicks are ignored, and the item stays clickable.
        Host.Click(GameObject.Find("photo2008"));
        Assert.Equal(1, Ran("bag"));
        Assert.Equal(0, Ran("photo2008"));
        Assert.False(GameObject.Find("bag").GetComponent<BoxCollider2D>().enabled);
        level.TalkDone();
        Host.Frame();
        // Each TalkDone reopens the round's menu, so MenuBlock1 has now run twice.
        Assert.Equal(2, Ran("MenuBlock1"));
        Host.Click(GameObject.Find("photo2008"));
        level.TalkDone();
        // With the first round's items done, clicking clock2 runs the clock1 block and disables
        // clock1's collider.
        Host.Click(level.clock2.gameObject);
        Assert.Equal(1, Ran("clock1"));
        Assert.False(level.clock1.GetComponent<BoxCollider2D>().enabled);
        // The time holds at 02:32 until the talk ends; the colon may show as a space while it
        // blinks. Within 6.5 s of TalkDone the clock reaches 00:11 AM, the bag is gone and the
        // phone is shown.
        Host.Run(1f);
        Assert.Equal("02:32", clock.TextDigital_time.text.Replace(' ', ':'));
        level.TalkDone();
        Host.Run(2.5f);
        Assert.NotEqual("02:32", clock.TextDigital_time.text.Replace(' ', ':'));
        Host.Run(4f);
        Assert.Equal("00:11", clock.TextDigital_time.text);
        Assert.Equal("AM", clock.TextDigital_am.text);
        Assert.Equal(0f, Alpha(GameObject.Find("bag")));
        Assert.Equal(1f, Alpha(GameObject.Find("phone")));

        Assert.Equal(1, Ran("MenuBlock2"));
        // The second round repeats this with the phone and clock1, which runs the clock2 block.
        // The clock ends at 9:26 and the 2012 snow mask replaces the 2010 one.
        Host.Click(GameObject.Find("phone"));
        level.TalkDone();
        Host.Click(level.clock1.gameObject);
        Assert.Equal(1, Ran("clock2"));
        level.TalkDone();
        Host.Run(6.5f);
        int hour, min;
        clock.GetTime(out hour, out min);
        Assert.Equal(new[] { 9, 26 }, new[] { hour, min });
        Assert.True(level.SnowMask2012.activeSelf);
        Assert.False(level.SnowMask2010.activeSelf);

        Assert.Equal(1, Ran("MenuBlock3"));
        Host.Click(GameObject.Find("ring"));
        level.TalkDone();
        // After the ring's talk, SucessBlock runs between 2.9 and 3.1 s later.
        Host.Run(2.9f);
        Assert.Equal(0, Ran("SucessBlock"));
        Host.Run(0.2f);
        Assert.Equal(1, Ran("SucessBlock"));
        flow.SetBooleanVariable("IsSuccess", true);
        NextLevelLoads(level.NextLevel, "level2-10");
    }

    [Fact]
    public void ClockRunsOnFromTheTimeItIsSetAndBlinksItsColon()
    {
        ClockController_29 clock = Build().ClockControl;
        // ChangeTime(10, 59) sets the time. 0.6 s later the colon blinks as a space, AM is shown
        // and the PM text is empty.
        clock.ChangeTime(10, 59);
        Host.Run(0.6f);
        Assert.Equal("10 59", clock.TextDigital_time.text);
        Assert.Equal("AM", clock.TextDigital_am.text);
        Assert.Equal("", clock.TextDigital_pm.text);
        // The minutes run on into the next hour.
        Host.Run(124.6f);
        // 125.2 s in all brings two minute steps. The minute hand is at 360 - 6 = 354 degrees.
        // From 2:32 to 11:01 is 509 minutes, which at half a degree a minute turns the hour hand
        // 254.5 degrees, from 44 to 44 - 254.5 + 360 = 149.5.
        Assert.Equal("11:01", clock.TextDigital_time.text);
        Assert.Equal(354f, clock.Pointer_min.transform.localRotation.eulerAngles.z, 2);
        Assert.Equal(149.5f, clock.Pointer_hour.transform.localRotation.eulerAngles.z, 2);
    }

    [Fact]
    public void FailureEndsTheChapterHereWithEndingTwo()
    {
        LevelController_29 level = Build();
        // Without success, level 2-9 ends the chapter with the second ending and records 9 as
        // Chapter2EndLevel.
        NextLevelLoads(level.NextLevel, "Level2_Ending2");
        Assert.Equal(9, GameController._instance.Chapter2EndLevel);
    }
}

/// <summary>
/// Level 2-10 hunts the room's items while the middle line can be dragged. Breaking up instead
/// makes the menu button flee, pushes the cursor away and distorts the picture until FailBlock.
/// </summary>
public class Level210Tests : Chapter2LateTest
{
    LevelController_210 level;
    MenuButtonController buttons;

    void Build()
    {
        buttons = Make<MenuButtonController>();
        // The fleeing menu's canvas is centred on the screen, and Button1 sits in a grid layout
        // that can put it back in its slot.
        buttons.parentCanvas.gameObject.AddComponent<RectTransform>().position = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        buttons.ButtonGroup.AddComponent<GridLayoutGroup>();
        buttons.ButtonGroup.transform.SetParent(buttons.parentCanvas.transform, false);
        buttons.Button1.AddComponent<RectTransform>();
        buttons.Button1.AddComponent<Button>();
        buttons.Button1.transform.SetParent(buttons.ButtonGroup.transform, false);
        new GameObject("MyMouseController").AddComponent<MyMouseController>();
        level = Level<LevelController_210>();
        // A fresh profile lets the test read the post effect intensities the level sets.
        level.posteffect = new PostProcessingProfile();
        Child(level.ObjContainer, "photo").AddComponent<ItemClickTrigger_210>();
        level.Calendar1.transform.SetParent(level.ObjContainer.transform, false);
        level.Calendar2.transform.SetParent(level.ObjContainer.transform, false);
        // Both calendars run the same "calendar" block.
        level.Calendar1.BlockName = level.Calendar2.BlockName = "calendar";
        Child(level.ObjContainer, "cup").AddComponent<ItemClickTrigger_210>();
        level.line.AddComponent<MiddleLine_210>();
        level.line.AddComponent<BoxCollider2D>();
        foreach (GameObject go in new[] { level.GirlNormal, level.GirlCry, level.GirlSmileCry, level.BoyNormal, level.BoySmileCry })
            go.AddComponent<SpriteRenderer>();
        // Three fake options start inactive; the chase reveals them.
        for (int i = 0; i < 3; i++)
        {
            GameObject fake = Child(level.FakeOptionContainer, "fake" + i);
            fake.AddComponent<FakeMenu>();
            fake.AddComponent<Animator>();
            fake.SetActive(false);
        }
        Host.Frame();
        // Building raises Chapter2_MaxLevel to 10 and marks album entries 5 to 7.
        Assert.Equal(10, GameController._instance.Chapter2_MaxLevel);
        Assert.True(GameController._instance.Chapter2_AlbumState[5] && GameController._instance.Chapter2_AlbumState[6] && GameController._instance.Chapter2_AlbumState[7]);
        level.OnForeSayDone();
        Host.Frame();
        Assert.Equal(1, Ran("MenuBlock_start"));
    }

    void Click(string item)
    {
        // Clicks the named item and ends its talk, then steps one frame so the next step sees the
        // state after the talk.
        Host.Click(GameObject.Find(item));
        level.TalkDone();
        Host.Frame();
    }

    [Fact]
    public void ClickingEveryRoomItemWhileDraggingTheLineSucceeds()
    {
        Build();
        Vector3 center = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // While the button is held the line follows the cursor only along x. 216 px right and 300
        // px up moves it to x = 2 and leaves y at 0, which is 108 px per unit. A drag of 1900 px,
        // which would be 17.6 units, stops at x = 8.7.
        Host.SetMouseButton(0, true);
        Host.MousePosition = center;
        Host.Click(level.line);
        Host.Drag(level.line, center + new Vector3(216, 300, 0));
        Assert.Equal(2f, level.line.transform.position.x, 4);
        Assert.Equal(0f, level.line.transform.position.y);
        Host.Drag(level.line, center + new Vector3(1900, 0, 0));
        Assert.Equal(new Vector3(8.7f, 0, 0), level.line.transform.position);
        Host.SetMouseButton(0, false);

        Click("photo");
        Click("Calendar2");
        Assert.Equal(1, Ran("calendar"));
        // Either calendar counts once for both.
        Host.Click(level.Calendar1.gameObject);
        Assert.Equal(1, Ran("calendar"));
        Assert.Equal(0, Ran("SucessBlock"));
        Assert.True(menu.gameObject.activeSelf);
        // The last item, the cup, runs its block and closes the menu. The line is back at the
        // origin within 3.1 s, and SucessBlock runs by 5.1 s with GirlCry shown.
        Click("cup");
        Assert.Equal(1, Ran("cup"));
        Assert.False(menu.gameObject.activeSelf);
        Host.Run(3.1f);
        Assert.Equal(Vector3.zero, level.line.transform.position);
        Host.Run(2f);
        Assert.Equal(1, Ran("SucessBlock"));
        Assert.Equal(1f, Alpha(level.GirlCry));
        Assert.Equal(0f, Alpha(level.GirlNormal));
        flow.SetBooleanVariable("IsSuccess", true);
        // Success sends level 2-10 to the third ending, with 10 as Chapter2EndLevel.
        NextLevelLoads(level.NextLevel, "Level2_Ending3");
        Assert.Equal(10, GameController._instance.Chapter2EndLevel);
    }

    [Fact]
    public void BreakingUpAtTheLastItemEndsTheItemHuntWithoutItsSuccess()
    {
        Build();
        Click("photo");
        Click("Calendar2");
        Host.Click(GameObject.Find("cup"));
        // Starting the break-up during the cup's talk means ending that talk no longer reaches
        // SucessBlock within 6 s.
        level.StartBreakUpLine();
        level.TalkDone();
        Host.Run(6f);
        Assert.Equal(0, Ran("SucessBlock"));
    }

    // The player reaches the fleeing button with the cursor; it runs off to its next spot.
    void Chase(Vector3 spot)
    {
        // The spots are compared exactly in the button's local coordinates.
        Host.MousePosition = buttons.Button1.transform.position;
        Host.Run(2.1f);
        Assert.Equal(spot, buttons.Button1.transform.localPosition);
    }

    [Fact]
    public void BreakingUpMakesTheMenuFleeThenDistortsAndPushesTheCursorToTheFail()
    {
        Build();
        Click("photo");
        // Once the break-up starts, MenuBlock1 runs and clicks on the cup are ignored.
        level.StartBreakUpLine();
        Host.Frame();
        Assert.Equal(1, Ran("MenuBlock1"));
        Host.Click(GameObject.Find("cup"));
        Assert.Equal(0, Ran("cup"));
        // With the cursor away, the button stays at its local origin and disabled.
        Host.MousePosition = new Vector3(200, 200, 0);
        Host.Run(1f);
        Assert.Equal(Vector3.zero, buttons.Button1.transform.localPosition);
        Assert.False(buttons.Button1.GetComponent<Button>().enabled);
        Chase(new Vector3(-205, -83));
        Chase(new Vector3(517, 68));
        Chase(new Vector3(-483, 834));
        // After three escapes the first fake option is not active. After five, the third one is,
        // and the button is enabled again.
        Assert.False(level.FakeOptionContainer.transform.GetChild(0).gameObject.activeSelf);
        Chase(new Vector3(490, 245));
        Chase(new Vector3(0, 550));
        Assert.True(level.FakeOptionContainer.transform.GetChild(2).gameObject.activeSelf);
        Host.Frame();
        Assert.True(buttons.Button1.GetComponent<Button>().enabled);

        // Each MenuCalBack runs the next menu block. After MenuBlock2 the layout returns the
        // button to (0, -50).
        level.MenuCalBack();
        Host.Frame();
        Assert.Equal(1, Ran("MenuBlock2"));
        Host.Frame();
        // The layout takes the button back to its slot.
        Assert.Equal(new Vector3(0, -50, 0), buttons.Button1.transform.localPosition);
        // Four more callbacks, two seconds apart, reach MenuBlock6, which leaves the button scaled
        // to 0.8.
        for (int i = 3; i <= 6; i++)
        {
            Host.Run(2f);
            level.MenuCalBack();
            Host.Frame();
        }
        Assert.Equal(1, Ran("MenuBlock6"));
        Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), buttons.Button1.transform.localScale);
        Vector3 forceAt = Camera.main.WorldToScreenPoint(level.ForcePos.transform.position);
        // A cursor placed 50 px from ForcePos on screen, from (30, 40), is pushed out to between
        // 150 and 180 px within half a second.
        Host.MousePosition = forceAt + new Vector3(30, 40, 0);
        Host.Run(0.5f);
        Assert.InRange(Vector3.Distance(Host.MousePosition, forceAt), 150f, 180f);
        level.StopMouseForce();
        // Six more callbacks pass MenuBlock11, and within a second FailBlock runs instead of
        // SucessBlock, with BoySmileCry shown.
        for (int i = 7; i <= 12; i++)
        {
            level.MenuCalBack();
            Host.Frame();
        }
        Assert.Equal(1, Ran("MenuBlock11"));
        Host.Run(1f);
        Assert.Equal(1, Ran("FailBlock"));
        Assert.Equal(0, Ran("SucessBlock"));
        Assert.Equal(1f, Alpha(level.BoySmileCry));
        // Ten seconds later the distortion is full: chromatic aberration 1, grain 0.86, vignette
        // 0.6.
        Host.Run(10f);
        Assert.Equal(1f, level.posteffect.chromaticAberration.settings.intensity);
        Assert.Equal(0.86f, level.posteffect.grain.settings.intensity);
        Assert.Equal(0.6f, level.posteffect.vignette.settings.intensity);
        // SetAllFakeOptionFade sets IsFade on the fake options' animators; the test checks the
        // shown third one.
        level.SetAllFakeOptionFade();
        Host.Run(0.5f);
        Assert.True(level.FakeOptionContainer.transform.GetChild(2).GetComponent<Animator>().GetBool("IsFade"));
        // CleanMentalDirt clears the vignette within a frame, and the failure then leads to the
        // second ending at level 10.
        level.CleanMentalDirt();
        Host.Frame();
        Assert.Equal(0f, level.posteffect.vignette.settings.intensity);
        NextLevelLoads(level.NextLevel, "Level2_Ending2");
        Assert.Equal(10, GameController._instance.Chapter2EndLevel);
    }
}

/// <summary>
/// Checks the three chapter 2 endings: how each plays in time, and that each saves its index in
/// Chapter2_Ending.
/// </summary>
public class Chapter2EndingTests : Chapter2LateTest
{
    T Ending<T>(params GameObject[] sprites) where T : MonoBehaviour
    {
        T ending = Level<T>();
        // Every public GameObject field of the ending controller gets a SpriteRenderer, so Alpha
        // works on any of them; a null field would throw.
        foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
            if (f.FieldType == typeof(GameObject)) ((GameObject)f.GetValue(ending)).AddComponent<SpriteRenderer>();
        Host.Frame();
        return ending;
    }

    // The ending is recorded and saved, and the game returns to the title.
    void EndsAtTitleWith(System.Action nextLevel, int ending)
    {
        NextLevelLoads(nextLevel, "Title");
        // Host.Reset(true) rebuilds GameController, and the ending's index must still be set,
        // which shows NextLevel saved it.
        Host.Reset(true);
        Assert.True(GameController._instance.Chapter2_Ending[ending]);
    }

    [Fact]
    public void EndingOnePlaysThePianoAfterLevel22SucceededThenSaves()
    {
        // The chapter ended at level 8. As the theory below shows, level 2-2's result then chooses
        // between piano and radio, and here the piano is chosen.
        GameController._instance.Chapter2EndLevel = 8;
        EndingController_21 ending = Ending<EndingController_21>();
        Assert.True(flow.GetBooleanVariable("IsPiano"));
        Assert.False(ending.radio_Room.activeSelf);
        Assert.True(ending.piano_Room.activeSelf);
        Assert.Equal(0f, Alpha(ending.piano_Room));
        ending.OnForeSayDone();
        Host.Frame();
        Assert.Equal(1, Ran("BreakAfter"));
        ending.TalkDone();
        // The piano room fades in within 16 s of the first talk's end, and BreakAfter2 runs.
        Host.Run(16f);
        Assert.Equal(1f, Alpha(ending.piano_Room));
        Assert.Equal(1, Ran("BreakAfter2"));
        ending.TalkDone();
        Host.Run(1.1f);
        Assert.Equal(1, Ran("EndBlock"));
        EndsAtTitleWith(ending.NextLevel, 0);
        // The first ending also marks album entries 8, 9 and 10.
        for (int i = 8; i <= 10; i++) Assert.True(GameController._instance.Chapter2_AlbumState[i]);
    }

    [Theory]
    [InlineData(1, true, "BreakFrist")]
    [InlineData(8, false, "BreakAfter")]
    public void EndingOnePlaysTheRadioWhenTheChapterEndedAtOneOrLevel22Failed(int endLevel, bool level22, string block)
    {
        // An end at level 1 plays the BreakFrist blocks. An end at level 8 with level 2-2 failed
        // plays BreakAfter, and either way the radio room is used.
        GameController._instance.Chapter2EndLevel = endLevel;
        GameController._instance.IsLevel22Success = level22;
        EndingController_21 ending = Ending<EndingController_21>();
        Assert.False(flow.GetBooleanVariable("IsPiano"));
        Assert.False(ending.piano_Room.activeSelf);
        ending.OnForeSayDone();
        Host.Frame();
        Assert.Equal(1, Ran(block));
        ending.TalkDone();
        Host.Run(16f);
        Assert.Equal(1f, Alpha(ending.radio_Room));
        Assert.Equal(1, Ran(block + "2"));
    }

    [Fact]
    public void EndingTwoShowsTheGirlThenTheBoyThenSaves()
    {
        EndingController_22 ending = Ending<EndingController_22>();
        Assert.True(GameController._instance.Chapter2_AlbumState[11] && GameController._instance.Chapter2_AlbumState[12]);
        Assert.Equal(0f, Alpha(ending.Girl));
        ending.OnForeSayDone();
        // AllBlack fades out within 1.6 s and talk1 runs. Each TalkDone then shows the girl, then
        // the boy, then runs EndBlock.
        Host.Run(1.6f);
        Assert.Equal(0f, Alpha(ending.AllBlack));
        Assert.Equal(1, Ran("talk1"));
        ending.TalkDone();
        Host.Run(2.1f);
        Assert.Equal(1f, Alpha(ending.Girl));
        Assert.Equal(0f, Alpha(ending.Boy));
        Assert.Equal(1, Ran("talk2"));
        ending.TalkDone();
        Host.Run(2.1f);
        Assert.Equal(1f, Alpha(ending.Boy));
        ending.TalkDone();
        Host.Run(1.1f);
        Assert.Equal(1, Ran("EndBlock"));
        EndsAtTitleWith(ending.NextLevel, 1);
    }

    [Fact]
    public void EndingThreeFadesItsPicturesAwayThenTalksAndSaves()
    {
        EndingController_23 ending = Ending<EndingController_23>();
        Assert.True(GameController._instance.Chapter2_AlbumState[13]);
        ending.OnForeSayDone();
        // At 10.5 s Obj2 is gone and Obj3 is shown. By 15.1 s Obj3 is gone and AllBlack is full,
        // and Talk runs only between 15.1 and 17.1 s.
        Host.Run(10.5f);
        Assert.Equal(0f, Alpha(ending.Obj2));
        Assert.Equal(1f, Alpha(ending.Obj3));
        Host.Run(4.6f);
        Assert.Equal(0f, Alpha(ending.Obj3));
        Assert.Equal(1f, Alpha(ending.AllBlack));
        Assert.Equal(0, Ran("Talk"));
        Host.Run(2f);
        Assert.Equal(1, Ran("Talk"));
        EndsAtTitleWith(ending.NextLevel, 2);
    }
}

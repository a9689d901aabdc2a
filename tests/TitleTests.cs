/*
 * Builds title-screen pieces by hand (Title, Sounds, Option, Album) and checks the title, options,
 * album, cast roll and screen-fit components frame by frame through Host. The builders create
 * objects and wire events the way the scene would, and the facts call them before the first
 * Host.Frame; the expected state is checked after that frame. Chapter presses go through
 * MyEventTrigger by object name, and a scene load only shows as the active scene after the frame
 * that follows LoadScene. Expected translated texts have the form language, colon, key, as this
 * host returns them.
 */
using System.IO;
using System.Linq;
using Fungus;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The title screen: menu, chapter select, options, album, credits and the screen fit.
public class TitleTests : GameTest
{
    // The Title scene: the controller with its flowchart, hidden panels and selectors, an event manager, three scene
    // buttons per selector (named after their scenes) and the music left on the Fungus music source.
    static TitleController Title()
    {
        new GameObject("MyEventManager").AddComponent<MyEventManager>();
        AudioSource music = FungusManager.Instance.MusicManager.GetComponent<AudioSource>();
        // A clip is supplied only when none is set, so a clip set up earlier (the 1 s clip in
        // TitleLeavesMusicThatAlreadyPlays) is kept; the 60 s length outlasts every run here.
        if (music.clip == null) music.clip = new AudioClip { length = 60f };
        TitleController title = Make<TitleController>();
        title.gameObject.AddComponent<Flowchart>();
        title.PleasePlayStoryFirst.AddComponent<Text>();
        foreach (GameObject panel in new[] { title.UI_Option, title.UI_LevelSelect, title.UI_Cast, title.UI_Album, title.Chapter2_SceneSelectObj, title.Chapter3_SceneSelectObj })
        {
            // Every panel starts hidden, so each menu action can be checked through activeSelf
            // alone.
            panel.SetActive(false);
        }
        // Buttons are found in hierarchy order, so index 1 is "level2-3"; StoryTwo's fact selects
        // it and expects that exact scene name to load.
        foreach (string scene in new[] { "level2-2", "level2-3", "level2-4" })
        {
            new GameObject(scene).AddComponent<Button>().transform.SetParent(title.Chapter2_SceneButtonContainer.transform, false);
        }
        foreach (string scene in new[] { "level3-2", "level3-3", "level3-4" })
        {
            new GameObject(scene).AddComponent<Button>().transform.SetParent(title.Chapter3_SceneButtonContainer.transform, false);
        }
        return title;
    }

    // The mixer and prefabs that the sound-effect controllers load, returning the sound-effect mixer.
    static AudioMixer Sounds()
    {
        AudioMixer mixer = new AudioMixer();
        // The mixer under "SEController" is returned so the option fact can read its "Volume"
        // parameter; the big-volume mixer is a separate object.
        Host.AddResource("SEController", mixer);
        Host.AddResource("SEController_BigVolume", new AudioMixer());
        GameObject se = new GameObject("MySEcontroller");
        Host.AddResource("MySEcontroller", se);
        // The component is added after registration; the registered resource is the same
        // GameObject, so it carries the component.
        se.AddComponent<MySEController>();
        GameObject big = new GameObject("MyBigVolumeSEController");
        Host.AddResource("MyBigVolumeSEController", big);
        big.AddComponent<MyBigVolumeSEController>();
        return mixer;
    }

    // The options panel with the scene's event wiring: sliders to UpdateVolume, resolution and full screen to
    // UpdateSolution, the simplified Chinese toggle (named as ChangeLanguge expects) to ChangeLanguge.
    static OptionController Option(bool isTitle)
    {
        OptionController option = Make<OptionController>();
        option.IsTitle = isTitle;
        option.MusicContainInScene.AddComponent<AudioSource>();
        // The order matters: index 3 is "1280x720", which the options fact selects and then
        // expects as the screen size.
        foreach (string size in new[] { "640x360", "960x540", "1024x576", "1280x720", "1600x900", "1920x1080" })
        {
            option.dropdown_solution.options.Add(new Dropdown.OptionData(size));
        }
        option.slider_music.onValueChanged.AddListener(v => option.UpdateVolume());
        option.slider_SE.onValueChanged.AddListener(v => option.UpdateVolume());
        option.dropdown_solution.onValueChanged.AddListener(v => option.UpdateSolution());
        option.FullScreenToggle.onValueChanged.AddListener(v => option.UpdateSolution());
        Toggle schinese = option.Toggle_schinese;
        schinese.name = "schinese";
        // Only switching on calls ChangeLanguge, and it passes the toggle's own object, so the
        // renamed "schinese" object is what the controller receives.
        schinese.onValueChanged.AddListener(on => { if (on) option.ChangeLanguge(schinese.gameObject); });
        return option;
    }

    // A chapter button raising its own name through MyEventTrigger, as the scene's buttons do.
    static void Press(string story)
    {
        // The object's name is the chapter raised, e.g. "Story2".
        new GameObject(story).AddComponent<MyEventTrigger>().TriggerWithObjName();
    }

    /// <summary>
    /// Each call fills a new 4x2 texture with one colour, so Assert.Same can tell sprites apart and
    /// each CG encodes to its own PNG bytes.
    /// </summary>
    static Sprite Blank(Color color)
    {
        Texture2D texture = new Texture2D(4, 2);
        for (int x = 0; x < 4; x++)
        {
            for (int y = 0; y < 2; y++)
            {
                texture.SetPixel(x, y, color);
            }
        }
        return Sprite.Create(texture, new Rect(0, 0, 4, 2), new Vector2(0.5f, 0.5f));
    }

    // The album panel, inactive until the Album button: per chapter a tab holding the thumbnails (a CgButtonTrigger
    // with its Image as child 0), the CG sprites, the full-size image and the save-done text.
    static CgController Album()
    {
        GameObject panel = new GameObject("UI_Album");
        panel.SetActive(false);
        CgController cg = panel.AddComponent<CgController>();
        cg.Image = new GameObject("Image");
        cg.Image.transform.SetParent(panel.transform, false);
        cg.Image.AddComponent<Image>();
        // The full image points back to the controller, so OnPointerClick on it reaches the
        // album's close handling.
        cg.Image.AddComponent<CGImageCheckBeClick>().cgcontroller = cg;
        cg.Image.SetActive(false);
        cg.SaveDoneText = new GameObject("SaveDoneText");
        cg.SaveDoneText.AddComponent<Text>();
        cg.LockSprite = Blank(new Color(0.5f, 0.5f, 0.5f));
        // The chapters get 20, 14 and 12 thumbnails; the out arguments fill the controller's
        // container and sprite fields directly.
        cg.Obj_Chapter1 = Chapter(cg, 1, 20, out cg.CgObjContainer_chapter1, out cg.Cg_sprites_chapter1);
        cg.Obj_Chapter2 = Chapter(cg, 2, 14, out cg.CgObjContainer_chapter2, out cg.Cg_sprites_chapter2);
        cg.Obj_Chapter3 = Chapter(cg, 3, 12, out cg.CgObjContainer_chapter3, out cg.Cg_sprites_chapter3);
        cg.Button_Chapter1 = new GameObject("Button1").AddComponent<Image>().gameObject;
        cg.Button_Chapter2 = new GameObject("Button2").AddComponent<Image>().gameObject;
        cg.Button_Chapter3 = new GameObject("Button3").AddComponent<Image>().gameObject;
        return cg;
    }

    static GameObject Chapter(CgController cg, int chapter, int count, out GameObject container, out Sprite[] sprites)
    {
        GameObject tab = new GameObject("Chapter" + chapter);
        tab.transform.SetParent(cg.transform, false);
        container = new GameObject("Container" + chapter);
        container.transform.SetParent(tab.transform, false);
        sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
        {
            // Colour depends on chapter and index, e.g. chapter 1, index 2 of 20 gives (0.333,
            // 0.1, 0.5).
            sprites[i] = Blank(new Color(chapter / 3f, i / (float)count, 0.5f));
            GameObject thumb = new GameObject("CG" + chapter + "_" + i);
            thumb.transform.SetParent(container.transform, false);
            thumb.AddComponent<CgButtonTrigger>().controller = cg;
            // The Image goes on a child because Shown reads child 0 of each thumbnail.
            new GameObject("Thumb").AddComponent<Image>().transform.SetParent(thumb.transform, false);
        }
        return tab;
    }

    static Sprite Shown(GameObject thumb)
    {
        return thumb.transform.GetChild(0).GetComponent<Image>().sprite;
    }

    [Fact]
    public void TitleMenuOpensPanelsFromTheTitleOnlyAndShowsEndingsAndMusic()
    {
        GameController game = GameController._instance;
        // Index 1 is ending 2, so only its on-marker shows; for chapter 3, endings 1 and 2
        // together turn on the all-collected marker.
        game.Chapter1_Ending[1] = true;
        game.Chapter3_Ending[0] = game.Chapter3_Ending[1] = true;
        TitleController title = Title();
        Host.Frame();
        // The first album entry of chapter 1 is set after one frame although UnLockAlbum was never
        // called.
        Assert.True(game.Chapter1_AlbumState[0]);
        Assert.True(title.Chapter1_Ending2_UI_On.activeSelf && !title.Chapter1_Ending2_UI_Off.activeSelf);
        Assert.True(!title.Chapter1_Ending1_UI_On.activeSelf && title.Chapter1_Ending1_UI_Off.activeSelf);
        Assert.True(!title.Chapter1_AllCollect_On.activeSelf && title.Chapter1_AllCollect_Off.activeSelf);
        Assert.True(title.Chapter3_AllCollect_On.activeSelf && !title.Chapter3_AllCollect_Off.activeSelf);
        Assert.True(FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying);

        // From the level select, Album and Option leave their panels closed: these buttons act
        // only in the title state.
        title.GameStartButton();
        title.AlbumButton();
        title.OptionButton();
        Assert.True(title.UI_LevelSelect.activeSelf);
        Assert.False(title.UI_Album.activeSelf || title.UI_Option.activeSelf);
        title.BackToTitle();
        title.AlbumButton();
        Assert.True(title.UI_Album.activeSelf);
        title.BackToTitle();
        title.CastButton();
        Assert.True(title.UI_Cast.activeSelf);
        title.BackToTitle();
        title.OptionButton();
        Assert.True(title.UI_Option.activeSelf);
        // The scene selectors are turned on by hand to show that BackToTitle hides them too.
        title.Chapter2_SceneSelectObj.SetActive(true);
        title.Chapter3_SceneSelectObj.SetActive(true);
        title.BackToTitle();
        GameObject[] all = { title.UI_Option, title.UI_LevelSelect, title.UI_Cast, title.UI_Album, title.Chapter2_SceneSelectObj, title.Chapter3_SceneSelectObj };
        Assert.DoesNotContain(all, panel => panel.activeSelf);
    }

    [Fact]
    public void TitleLeavesMusicThatAlreadyPlays()
    {
        AudioSource music = FungusManager.Instance.MusicManager.GetComponent<AudioSource>();
        // A 1 s clip without looping is already playing when Title is built; after 1.1 s in all it
        // has stopped, so the title did not restart it.
        music.clip = new AudioClip { length = 1f };
        music.loop = false;
        music.Play();
        Host.Run(0.5f);
        Title();
        Host.Run(0.6f);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void StoryOneRunsStoryStartThenLoadsLevel1()
    {
        TitleController title = Title();
        Host.Frame();
        Block storyStart = title.GetComponent<Flowchart>().FindBlock("StoryStart");
        Press("Story1");
        // A press before GameStartButton runs nothing; the chapter press acts only once the level
        // select is open.
        Assert.Equal(0, storyStart.ExecutionCount);
        title.GameStartButton();
        Press("Story1");
        Assert.Equal(1, storyStart.ExecutionCount);
        title.LoadScene();
        Host.Frame();
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StoryTwoNeedsEndingTwoOrThreeThenOffersItsReachedScenes()
    {
        GameController game = GameController._instance;
        game.language = "fr";
        // Ending 1 alone leaves chapter 2 locked; ending 3 (index 2), set below, opens it.
        game.Chapter1_Ending[0] = true;
        TitleController title = Title();
        Host.Frame();
        title.GameStartButton();
        Press("Story2");
        Assert.Equal("fr: Title.PlayStory1First", title.UI_LevelSelect.GetComponentInChildren<Text>().text);

        game.Chapter1_Ending[2] = true;
        // With Chapter2_MaxLevel 2 the first two scene buttons show and the third stays hidden.
        game.Chapter2_MaxLevel = 2;
        Press("Story2");
        Assert.True(title.Chapter2_SceneSelectObj.activeSelf);
        Button[] buttons = title.Chapter2_SceneButtonContainer.GetComponentsInChildren<Button>(true);
        Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.gameObject.activeSelf));
        title.SelectSceneHanlder(buttons[1].gameObject);
        Assert.Equal(1, title.GetComponent<Flowchart>().FindBlock("StoryStart").ExecutionCount);
        title.LoadScene();
        Host.Frame();
        Assert.Equal("level2-3", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void HoldingCSkipsTheChapterLockAndAFirstPlayLoadsTheChapterStart()
    {
        TitleController title = Title();
        Host.Frame();
        title.GameStartButton();
        // Holding C opens chapter 2 with no endings, and with nothing played the chapter's first
        // scene, Level2-1, loads.
        Host.SetKey(KeyCode.C, true);
        Press("Story2");
        title.LoadScene();
        Host.Frame();
        Assert.Equal("Level2-1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StoryThreeResetsChapterThreeDataEvenWhenLockedAndOpensAfterAnyChapterTwoEnding()
    {
        GameController game = GameController._instance;
        game.language = "ja";
        game.IsCakeEaten = true;
        TitleController title = Title();
        Host.Frame();
        title.GameStartButton();
        Press("Story3");
        // The chapter 3 data is cleared by the press itself, before the lock message appears.
        Assert.False(game.IsCakeEaten);
        Assert.Equal("ja: Title.PlayStory2First", title.UI_LevelSelect.GetComponentInChildren<Text>().text);

        // A single chapter 2 ending, here ending 3, is enough to open chapter 3.
        game.Chapter2_Ending[2] = true;
        Press("Story3");
        title.LoadScene();
        Host.Frame();
        Assert.Equal("Level3-1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OptionSlidersSetTheVolumesAndTheTitleAppliesResolutionAndFullScreen()
    {
        AudioMixer se = Sounds();
        AudioSource music = FungusManager.Instance.MusicManager.GetComponent<AudioSource>();
        OptionController option = Option(true);
        Host.Frame();
        // Setting a value fires onValueChanged, which reaches UpdateVolume through the listeners
        // wired in Option.
        option.slider_music.value = 0.2f;
        option.slider_SE.value = 0.3f;
        Assert.Equal(0.2f, GameController._instance.volume_music);
        Assert.Equal(0.3f, GameController._instance.volume_soundeffect);
        Assert.Equal(0.2f, music.volume);
        Assert.Equal(0.2f, option.MusicContainInScene.GetComponent<AudioSource>().volume);
        float volume;
        se.GetFloat("Volume", out volume);
        // Mathf.Log is the natural log, so 0.3 gives ln 0.3 × 10 + 7 ≈ -12.04 + 7 ≈ -5.04.
        Assert.Equal(Mathf.Log(0.3f) * 10 + 7, volume);

        // Index 3 selects 1280x720 and the toggle turns full screen off; each change calls
        // UpdateSolution.
        option.dropdown_solution.value = 3;
        option.FullScreenToggle.isOn = false;
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        Assert.False(Screen.fullScreen);
    }

    [Fact]
    public void ALanguageToggleSwitchesTheLanguageTheTitleFlowchartAndTheLogo()
    {
        Sounds();
        GameController._instance.language = "en";
        TitleController title = Title();
        LocalazationController logos = Make<LocalazationController>();
        logos.Cast_schinese = Blank(new Color(1f, 0f, 0f));
        OptionController option = Option(true);
        Host.Frame();
        // One toggle change sets GameController's language, the flowchart's Language variable,
        // runs UpdateLanguage once and shows only the simplified Chinese logo and cast sprite.
        option.Toggle_schinese.isOn = true;
        Assert.Equal("zh-CN", GameController._instance.language);
        Flowchart flowchart = title.GetComponent<Flowchart>();
        Assert.Equal("zh-CN", flowchart.GetStringVariable("Language"));
        Assert.Equal(1, flowchart.FindBlock("UpdateLanguage").ExecutionCount);
        Assert.True(logos.title_CH_CN.activeSelf);
        Assert.False(logos.title_EN.activeSelf || logos.title_CH_TW.activeSelf || logos.title_JA.activeSelf);
        Assert.Same(logos.Cast_schinese, logos.CastObj.sprite);
        Host.Reset(true);
        // The chosen language survives Host.Reset(true).
        Assert.Equal("zh-CN", GameController._instance.language);
    }

    [Fact]
    public void InALevelThePausedOptionsAreTranslatedAndGoBackToTheTitle()
    {
        Sounds();
        LanguageManager.Instance.ChangeLanguage("ko");
        OptionController option = Option(false);
        // The options panel starts hidden; OnGamePause shows it, and its texts are translated
        // after the following frame.
        option.gameObject.SetActive(false);
        LevelController_10 level = Make<LevelController_10>();
        level.OptionUI = option.gameObject;
        level.saydialog.SetActive(false);
        Host.Frame();
        level.OnGamePause();
        Host.Frame();
        Assert.Equal("ko: Title.Music", option.Text_music.text);
        Assert.Equal("ko: Title.SE", option.Text_SE.text);
        Assert.Equal("ko: Title.ToTitle", option.Text_BackToTitle.text);
        level.BackToTitle();
        Host.Frame();
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        // Going back to the title also clears the paused flag.
        Assert.False(GameController._instance.IsGamePaused);
    }

    [Fact]
    public void AlbumShowsUnlockedCGsPerChapterAndSavesTheShownOne()
    {
        GameController._instance.language = "de";
        LanguageManager.Instance.ChangeLanguage("de");
        // Unlocking chapter 1 index 2 and chapter 2 index 5 leaves their neighbours showing
        // LockSprite.
        GameController._instance.UnLockAlbum(1, 2);
        GameController._instance.UnLockAlbum(2, 5);
        CgController cg = Album();
        cg.gameObject.SetActive(true);
        GameObject[] thumbs = cg.CgObjContainer_chapter1.GetComponentsInChildren<CgButtonTrigger>().Select(t => t.gameObject).ToArray();
        Assert.Same(cg.Cg_sprites_chapter1[2], Shown(thumbs[2]));
        Assert.Same(cg.LockSprite, Shown(thumbs[1]));

        // A locked thumbnail does not open the full image.
        thumbs[1].GetComponent<CgButtonTrigger>().OnBeClicked();
        Assert.False(cg.Image.activeSelf);
        thumbs[2].GetComponent<CgButtonTrigger>().OnBeClicked();
        Assert.True(cg.Image.activeSelf);
        Assert.Same(cg.Cg_sprites_chapter1[2], cg.Image.GetComponent<Image>().sprite);
        // The wait lets the full image accept clicks; TheFullImage fact shows a click right after
        // opening is ignored.
        Host.Run(0.6f);
        cg.SaveCgToDisk();
        // The file goes to a CG folder beside the data folder, named after chapter and index, and
        // holds the PNG encoding of that CG's texture.
        string file = Path.Combine(Directory.GetParent(Application.dataPath).FullName, "CG", "CG1_2.png");
        Assert.Equal(cg.Cg_sprites_chapter1[2].texture.EncodeToPNG(), File.ReadAllBytes(file));
        Assert.Equal("de: Title.SaveDone", cg.GetComponentsInChildren<Text>().Single().text);
        cg.Image.GetComponent<CGImageCheckBeClick>().OnPointerClick(null);
        Host.Frame();
        Assert.False(cg.Image.activeSelf);

        // ButtonPressed(2) shows chapter 2's tab and hides chapter 1's.
        cg.ButtonPressed(2);
        Assert.True(cg.Obj_Chapter2.activeSelf && !cg.Obj_Chapter1.activeSelf);
        CgButtonTrigger[] chapter2 = cg.CgObjContainer_chapter2.GetComponentsInChildren<CgButtonTrigger>();
        Assert.Same(cg.Cg_sprites_chapter2[5], Shown(chapter2[5].gameObject));
        Assert.Same(cg.LockSprite, Shown(chapter2[4].gameObject));
    }

    [Fact]
    public void TheFullImageIgnoresItsOpeningClickAndSavingNeedsAShownCG()
    {
        GameController._instance.UnLockAlbum(1, 0);
        CgController cg = Album();
        cg.gameObject.SetActive(true);
        // With no CG shown, saving creates no CG folder at all.
        cg.SaveCgToDisk();
        Assert.False(Directory.Exists(Path.Combine(Directory.GetParent(Application.dataPath).FullName, "CG")));
        cg.CgObjContainer_chapter1.GetComponentInChildren<CgButtonTrigger>().OnBeClicked();
        // A click straight after opening is ignored, so the image is still shown after 0.6 s.
        cg.ImageIsClicked();
        Host.Run(0.6f);
        Assert.True(cg.Image.activeSelf);
    }

    [Fact]
    public void TheCastRollMovesUpFasterWhileHeldThenReturnsToTheTitle()
    {
        TitleController title = Title();
        CastController cast = Make<CastController>();
        // The cast's own controller object is disabled and replaced by the built title, so
        // returning from the roll reaches that title.
        cast.controller.gameObject.SetActive(false);
        cast.controller = title;
        cast.CastEndPos.transform.position = new Vector3(0, 30, 0);
        cast.gameObject.SetActive(false);
        title.UI_Cast = cast.gameObject;
        Host.Frame();
        title.CastButton();
        Host.Run(1f);
        // Between the two checks the content moves 10 units in 0.1 s while held, i.e. 100 units
        // per second.
        Assert.Equal(10f, cast.Content.transform.position.y, 3);
        Host.SetMouseButton(0, true);
        Host.Run(0.1f);
        Assert.Equal(20f, cast.Content.transform.position.y, 3);
        Host.Run(0.2f);
        // Another 0.2 s at that speed carries the content past the end position at y 30, so the
        // roll closes and the title state returns.
        Assert.False(cast.gameObject.activeSelf);
        Assert.Equal(TitleController.TitleState.Title, title.titlestate);
    }

    [Fact]
    public void ScreenFitBoxesTheCameraTo16By9AndMatchesTheCanvasToTheAspect()
    {
        Screen.SetResolution(1024, 768, false);
        Camera camera = Make<ScreenRatioFitter>().gameObject.AddComponent<Camera>();
        CanvasScaler narrow = Make<MyUIScalerAdjuster>().gameObject.AddComponent<CanvasScaler>();
        narrow.matchWidthOrHeight = 0.5f;
        Host.Frame();
        // At 1024x768 a 16:9 picture 1024 wide is 576 high, 576 / 768 = 0.75, leaving 0.125 bars
        // above and below; the canvas matches width (0).
        Assert.Equal(new[] { 0f, 0.125f, 1f, 0.75f }, new[] { camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height }.Select(v => (float)System.Math.Round(v, 3)));
        Assert.Equal(0f, narrow.matchWidthOrHeight);

        // At 2560x1080 a 16:9 picture 1080 high is 1920 wide, 1920 / 2560 = 0.75, leaving 0.125
        // bars at the sides; the new canvas matches height (1).
        Screen.SetResolution(2560, 1080, false);
        CanvasScaler wide = Make<MyUIScalerAdjuster>().gameObject.AddComponent<CanvasScaler>();
        wide.matchWidthOrHeight = 0.5f;
        Host.Frame();
        Assert.Equal(new[] { 0.125f, 0f, 0.75f, 1f }, new[] { camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height }.Select(v => (float)System.Math.Round(v, 3)));
        Assert.Equal(1f, wide.matchWidthOrHeight);

        Screen.SetResolution(1920, 1080, false);
        // Each resolution gets a new scaler starting at 0.5; at exactly 16:9 it stays 0.5.
        CanvasScaler even = Make<MyUIScalerAdjuster>().gameObject.AddComponent<CanvasScaler>();
        even.matchWidthOrHeight = 0.5f;
        Host.Frame();
        Assert.Equal(0.5f, even.matchWidthOrHeight);
    }
}

/*
 * Checks the first scenes and the state GameController and the two sound controllers keep for
 * them. AddSoundResources registers the mixers, two clips and both controller prefabs that the
 * controllers load. Tests then drive the language menu, the scene chain to Title, saved progress
 * across Host.Reset(true), the first-run language, sound playback and volume, inventory selection
 * and the house-work check. GameController._instance is read again after each reset.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The first scenes (language select, Reminder) and what GameController and the sound controllers keep for them.
public class StartTests : GameTest
{
    // The prefab and mixers the sound controllers load from Resources.
    static AudioClip[] AddSoundResources()
    {
        Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
        Host.AddResource("SEController_BigVolume", new UnityEngine.Audio.AudioMixer());
        // Lengths 1 and 2.5 let GetSELength be checked; the tests below find a key's clip by its
        // index in SEclips.
        AudioClip[] clips = { new AudioClip { length = 1f }, new AudioClip { length = 2.5f } };
        GameObject se = new GameObject("MySEcontroller");
        Host.AddResource("MySEcontroller", se);
        se.AddComponent<MySEController>().SEclips = clips;
        GameObject big = new GameObject("MyBigVolumeSEController");
        Host.AddResource("MyBigVolumeSEController", big);
        big.AddComponent<MyBigVolumeSEController>().SEclips = clips;
        return clips;
    }

    [Fact]
    public void LanguageSelectOpensOnTheSavedLanguageAndSavesTheChoice()
    {
        // A saved language of ja opens with the Japanese toggle on and Japanese texts.
        FileBasedPrefs.SetString("language", "ja");
        AddSoundResources();
        SelectLanuageManager select = Make<SelectLanuageManager>();
        Host.Frame();
        Assert.True(select.Toggle_japanese.isOn);
        Assert.Equal("ja: Language.Select", select.Text_ChooseLanguage.text);
        Assert.Equal("ja: Language.Entergame", select.Text_StartGame.text);

        // Toggles are told apart by the object's name: french selects fr, colours its label (147,
        // 166, 184)/255 and sets the others to black.
        select.OnToggleTrigger(new GameObject("french"));
        Assert.Equal("fr", GameController._instance.language);
        Assert.Equal("fr: Language.Select", select.Text_ChooseLanguage.text);
        Assert.Equal(new Color(147.0f / 255, 166.0f / 255, 184.0f / 255), select.Text_French.color);
        Assert.Equal(Color.black, select.Text_japanese.color);

        // A toggle named german leaves fr in place, and Host.Reset(true), a restart, brings fr
        // back from the saved choice.
        select.OnToggleTrigger(new GameObject("german"));
        Assert.Equal("fr", GameController._instance.language);
        Host.Reset(true);
        Assert.Equal("fr", GameController._instance.language);
    }

    [Fact]
    public void GameStartShowsTheReminderThenTheIntroLoadsItsNextScene()
    {
        AddSoundResources();
        Make<SelectLanuageManager>();
        Host.Frame();
        // Set after the first frame, so the Reminder text below shows German.
        GameController._instance.language = "de";
        ((SelectLanuageManager)Object.FindObjectOfType(typeof(SelectLanuageManager))).GameStart();
        Host.Frame();
        Assert.Equal("Reminder", SceneManager.GetActiveScene().name);

        Reminder reminder = Make<Reminder>();
        IntroController intro = Make<IntroController>();
        intro.nextscene = "Title";
        Host.Frame();
        Assert.Equal("de: Title.Reminder", reminder.reminder.text);
        // The intro's end loads the scene named in nextscene.
        intro.OnAnimeEnd();
        Host.Frame();
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SavedProgressIsCopiedFromLegacyPrefsOnceAndSurvivesARestart()
    {
        // Legacy progress: a 20-character album string with a 1 at index 16, and a chapter 2
        // maximum of 4; the first read of GameController copies them, and album 16 also marks
        // ending 1.
        PlayerPrefs.SetString("Chapter1_Album", "00000000000000001000");
        PlayerPrefs.SetInt("Chapter2_MaxLevel", 4);
        GameController game = GameController._instance;
        Assert.True(game.Chapter1_AlbumState[16]);
        Assert.True(game.Chapter1_Ending[1]);
        Assert.False(game.Chapter1_Ending[0]);
        Assert.Equal(4, game.Chapter2_MaxLevel);

        // Maximum levels only rise: 3 leaves 4, 6 raises it, and chapter 3 keeps 2 over 1.
        game.SetChapter2MaxLevel(3);
        Assert.Equal(4, game.Chapter2_MaxLevel);
        game.SetChapter2MaxLevel(6);
        game.SetChapter3MaxLevel(2);
        game.SetChapter3MaxLevel(1);
        game.UnLockAlbum(2, 5);
        // An unlock already held saves nothing, so this change made only in memory is lost on restart.
        game.Chapter3_AlbumState[0] = true;
        game.UnLockAlbum(2, 5);

        Host.Reset(true);
        // Zeroing the legacy string after the restart changes nothing, since the copy is made
        // once.
        PlayerPrefs.SetString("Chapter1_Album", "00000000000000000000");
        game = GameController._instance;
        Assert.True(game.Chapter1_AlbumState[16]);
        Assert.True(game.Chapter2_AlbumState[5]);
        Assert.False(game.Chapter3_AlbumState[0]);
        Assert.Equal(6, game.Chapter2_MaxLevel);
        Assert.Equal(2, game.Chapter3_MaxLevel);
    }

    [Fact]
    public void FirstRunLanguageIsTheSystemLanguageWhenSupportedElseEnglish()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try
        {
            // Set before the first read of the instance, which picks the language: supported ko
            // stays ko; after a reset, unsupported nl falls back to en.
            CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
            Assert.Equal("ko", GameController._instance.language);
            Host.Reset();
            CultureInfo.CurrentUICulture = new CultureInfo("nl-NL");
            Assert.Equal("en", GameController._instance.language);
        }
        finally
        {
            // Puts the culture back so later tests see the one they started with.
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void SoundEffectsPlayOnceOrLoopedAndStop()
    {
        AudioClip[] clips = AddSoundResources();
        // The scene's own controller plays even before its Start has run.
        new GameObject("MySEcontroller").AddComponent<MySEController>().SEclips = clips;
        MySEController se = MySEController._instance;
        AudioSource source = se.GetComponent<AudioSource>();
        // Level1_Step plays once without looping; Level2_WeChat with true loops clips[1].
        se.PlaySE(MySEController.AudioKey.Level1_Step);
        Assert.True(source.isPlaying);
        Assert.False(source.loop);
        se.PlaySE(MySEController.AudioKey.Level2_WeChat, true);
        Assert.Same(clips[1], source.clip);
        // A one-shot over the loop leaves it looping.
        se.PlaySE(MySEController.AudioKey.Level1_Step);
        Assert.True(source.loop);
        se.StopSE();
        Assert.False(source.isPlaying);
        // Length comes from the clip: 2.5 for the second one.
        Assert.Equal(2.5f, se.GetSELength(MySEController.AudioKey.Level2_WeChat));
        // A key past the clips plays nothing.
        se.PlaySE(MySEController.AudioKey.Level3_GetPoint);
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void BigVolumeMixerFollowsTheSoundEffectVolume()
    {
        AddSoundResources();
        GameController._instance.volume_soundeffect = 0.25f;
        MyBigVolumeSEController big = MyBigVolumeSEController._instance;
        UnityEngine.Audio.AudioMixer mixer = (UnityEngine.Audio.AudioMixer)Resources.Load("SEController_BigVolume");
        float volume;
        mixer.GetFloat("Volume", out volume);
        // A sound-effect volume of 0.25 reads as -30 on the mixer's Volume once the instance
        // exists; after changing it to 1, UpdateVolume must be called to get 10.
        Assert.Equal(-30f, volume, 3);
        GameController._instance.volume_soundeffect = 1f;
        big.UpdateVolume();
        mixer.GetFloat("Volume", out volume);
        Assert.Equal(10f, volume, 3);
        big.PlaySE(MyBigVolumeSEController.AudioKey.Level31_RefrigeClose, true);
        Assert.True(big.GetComponent<AudioSource>().loop);
    }

    [Fact]
    public void InventoryKeepsSelectionOnHeldItems()
    {
        GameController game = GameController._instance;
        Make<ItemUIController>();
        // Three adds select the newest, Necklace, and end the first-item state.
        game.Itemlist_Add(new MyItem(MyItem.ItemIdType.Key, true));
        game.Itemlist_Add(new MyItem(MyItem.ItemIdType.Plate, true));
        game.Itemlist_Add(new MyItem(MyItem.ItemIdType.Necklace, true));
        Assert.False(game.IsFirstItem);
        Assert.True(game.Itemlist_IsSelecting(MyItem.ItemIdType.Necklace));
        // true steps forward and false back, each wrapping: 2 → 0, then 0 → 2.
        game.SelectNextItem(true);
        Assert.Equal(0, game.ItemSelected_Id);
        game.SelectNextItem(false);
        Assert.Equal(2, game.ItemSelected_Id);

        // A lost item leaves the held list but stays in the once-held record; selection moves to
        // Key, and stepping back over the two items left wraps 0 → 1.
        game.Itemlist_Lost(MyItem.ItemIdType.Necklace);
        Assert.False(game.Itemlist_IsHave(MyItem.ItemIdType.Necklace));
        Assert.True(game.Itemlist_IsHaveOnce(MyItem.ItemIdType.Necklace));
        Assert.True(game.Itemlist_IsSelecting(MyItem.ItemIdType.Key));
        game.SelectNextItem(false);
        Assert.Equal(1, game.ItemSelected_Id);

        // Level 3's set-up clears the once-held record and resets the selection to 0.
        game.InitLevel3Data();
        Assert.False(game.Itemlist_IsHaveOnce(MyItem.ItemIdType.Key));
        Assert.Equal(0, game.ItemSelected_Id);
    }

    [Fact]
    public void AllHouseWorkUnlocksChapter3AlbumSix()
    {
        GameController game = GameController._instance;
        game.IsCatToiletFirstTime = false;
        game.IsWashMachineWorking = true;
        game.IsPlantWet = true;
        // With three of four chores done the check returns false; the closet completes them, and
        // the same check unlocks chapter 3's album 6.
        Assert.False(game.CheckAllHouseWorkDone());
        Assert.False(game.Chapter3_AlbumState[6]);
        game.IsCleanClothInCloset = true;
        Assert.True(game.CheckAllHouseWorkDone());
        Assert.True(game.Chapter3_AlbumState[6]);
    }
}

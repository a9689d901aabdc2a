// The start: does the engine's part for the game's first scenes (language select, then Reminder and Title), runs
// them and prints what the screen would show.
using System;
using System.Reflection;
using Fungus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static readonly string[] Languages = { "schinese", "tchinese", "english", "japanese", "Spanish", "Italian", "Russian", "Portuguese", "Polish", "Korean", "French", "Germany" };

    /// <summary>
    /// Filled by BuildLanguageSelect and searched by Main for the toggle to turn on.
    /// </summary>
    static readonly System.Collections.Generic.List<Toggle> toggles = new System.Collections.Generic.List<Toggle>();
    /// <summary>
    /// Set by BuildScene when the Reminder or Title scene loads, so this and title stay null until
    /// then.
    /// </summary>
    static Reminder reminder;
    static TitleController title;

    static void Main(string[] args)
    {
        // Runs before anything else is made, so the sound resources are registered before any game
        // component exists.
        AddSoundResources();
        // Subscribed before any scene loads, so every scene that loads later gets its objects
        // built by name in BuildScene.
        SceneManager.sceneLoaded += (scene, mode) => BuildScene(scene.name);

        // Built, given one frame, then printed before any language is picked.
        SelectLanuageManager select = BuildLanguageSelect();
        Host.Frame();
        Print("LanguageSelect", select.Text_ChooseLanguage, select.Text_StartGame);

        // The player picks the language given on the command line (a toggle name), else Japanese, then starts.
        string pick = args.Length > 0 ? args[0] : "japanese";
        // Toggle names are lower case, so the argument must be too ("spanish", not "Spanish"). A
        // pick that matches no name turns no toggle on. Turning one on reaches OnToggleTrigger
        // through the listener added in BuildLanguageSelect.
        foreach (Toggle toggle in toggles)
        {
            if (toggle.name == pick)
            {
                toggle.isOn = true;
            }
        }
        // Printed again so the output shows the texts after the pick.
        Print("LanguageSelect", select.Text_ChooseLanguage, select.Text_StartGame);
        Console.WriteLine("language: " + GameController._instance.language);
        // Two frames pass before the Reminder text is read. reminder stays null unless the
        // Reminder scene has loaded and BuildScene has run.
        select.GameStart();
        Host.Frame();
        Host.Frame();
        Print("Reminder", reminder.reminder);

        // The intro animation's end event.
        ((IntroController)UnityEngine.Object.FindObjectOfType(typeof(IntroController))).OnAnimeEnd();
        Host.Frame();
        Host.Frame();
        PrintTitle(true);

        // The player opens the chapter select.
        title.GameStartButton();
        PrintTitle(false);
    }

    /// <summary>
    /// Both mixers and the MySEcontroller object are registered by name. The component is added
    /// only after its object is registered.
    /// </summary>
    static void AddSoundResources()
    {
        Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
        Host.AddResource("SEController_BigVolume", new UnityEngine.Audio.AudioMixer());
        GameObject se = new GameObject("MySEcontroller");
        Host.AddResource("MySEcontroller", se);
        se.AddComponent<MySEController>();
    }

    static SelectLanuageManager BuildLanguageSelect()
    {
        GameObject obj = new GameObject("SelectLanuageManager");
        // Kept inactive while its fields are filled and activated only at the end, so its start-up
        // code sees every toggle and text in place.
        obj.SetActive(false);
        SelectLanuageManager select = obj.AddComponent<SelectLanuageManager>();
        foreach (string language in Languages)
        {
            // For "Spanish": a toggle object "spanish", a label object "SpanishLabel" with text
            // "Spanish", and the fields Toggle_Spanish and Text_Spanish. A name with no such
            // public field makes GetField return null, and SetValue then throws.
            Toggle toggle = new GameObject(language.ToLowerInvariant()).AddComponent<Toggle>();
            toggles.Add(toggle);
            Text label = new GameObject(language + "Label").AddComponent<Text>();
            label.text = language;
            typeof(SelectLanuageManager).GetField("Toggle_" + language).SetValue(select, toggle);
            typeof(SelectLanuageManager).GetField("Text_" + language).SetValue(select, label);
            // Each iteration has its own toggle variable, so each listener reports its own toggle.
            // Turning a toggle off sends nothing.
            toggle.onValueChanged.AddListener(on => { if (on) select.OnToggleTrigger(toggle.gameObject); });
        }
        select.Text_ChooseLanguage = new GameObject("ChooseLanguage").AddComponent<Text>();
        select.Text_StartGame = new GameObject("StartGame").AddComponent<Text>();
        obj.SetActive(true);
        return select;
    }

    static void BuildScene(string name)
    {
        // Every loaded scene is logged. Only Reminder and Title get objects; any other name is
        // only printed.
        Console.WriteLine("scene: " + name);
        if (name == "Reminder")
        {
            reminder = new GameObject("Reminder").AddComponent<Reminder>();
            reminder.reminder = new GameObject("ReminderText").AddComponent<Text>();
            new GameObject("Intro").AddComponent<IntroController>().nextscene = "Title";
        }
        else if (name == "Title")
        {
            BuildTitle();
        }
    }

    // The title scene: its flowchart, the title music, and an object for each panel, badge, selector and logo the
    // scripts name (panels and selectors hidden until opened). The logo switcher starts first, so that it hears the
    // title's language change.
    static void BuildTitle()
    {
        new GameObject("MyEventManager").AddComponent<MyEventManager>();
        FungusManager.Instance.MusicManager.GetComponent<AudioSource>().clip = new AudioClip { length = 120f };
        LocalazationController logos = new GameObject("Localazation").AddComponent<LocalazationController>();
        logos.CastObj = new GameObject("Cast").AddComponent<Image>();
        GameObject obj = new GameObject("Title");
        // Inactive until every field is set, so the TitleController starts only with all its
        // objects in place.
        obj.SetActive(false);
        obj.AddComponent<Flowchart>();
        title = obj.AddComponent<TitleController>();
        foreach (Component component in new Component[] { logos, title })
        {
            foreach (FieldInfo field in component.GetType().GetFields())
            {
                // Only public GameObject fields get a new object of the same name; fields of other
                // types are left as they are.
                if (field.FieldType == typeof(GameObject))
                {
                    GameObject go = new GameObject(field.Name);
                    go.SetActive(!field.Name.StartsWith("UI_") && !field.Name.EndsWith("SelectObj"));
                    field.SetValue(component, go);
                }
            }
        }
        // Only this object gets a Text component; all the others stay bare.
        title.PleasePlayStoryFirst.AddComponent<Text>();
        obj.SetActive(true);
    }

    // The title's state and shown panels; with `all`, also the ending badges reached, the logo and the music.
    static void PrintTitle(bool all)
    {
        Console.WriteLine("Title | state: " + title.titlestate);
        string reached = "";
        // The same two components as BuildTitle, with the logo switcher found again by type.
        foreach (Component component in new Component[] { title, UnityEngine.Object.FindObjectOfType(typeof(LocalazationController)) as Component })
        {
            foreach (FieldInfo field in component.GetType().GetFields())
            {
                // A field that holds no GameObject gives null and is skipped, as is a hidden
                // object.
                GameObject go = field.GetValue(component) as GameObject;
                if (go == null || !go.activeSelf)
                {
                    continue;
                }
                // This uses the same name rule as BuildTitle, so any panel printed here was shown
                // after the build. It is checked first, so a "UI_" field ending in "_On" counts as
                // a panel, not an ending.
                if (field.Name.StartsWith("UI_") || field.Name.EndsWith("SelectObj"))
                {
                    Console.WriteLine("Title | panel shown: " + field.Name);
                }
                else if (all && field.Name.StartsWith("title_"))
                {
                    Console.WriteLine("Title | logo: " + field.Name);
                }
                else if (field.Name.EndsWith("_On"))
                {
                    // Each name is added with a leading space, e.g. " A_On B_On", so the header
                    // needs no separator. An empty result prints " none".
                    reached += " " + field.Name;
                }
            }
        }
        if (all)
        {
            Console.WriteLine("Title | endings reached:" + (reached == "" ? " none" : reached));
            Console.WriteLine("Title | music playing: " + FungusManager.Instance.MusicManager.GetComponent<AudioSource>().isPlaying);
        }
    }

    /// <summary>
    /// One line per text, e.g. "Reminder | ReminderText: " followed by the text.
    /// </summary>
    static void Print(string scene, params Text[] texts)
    {
        foreach (Text text in texts)
        {
            Console.WriteLine(scene + " | " + text.name + ": " + text.text);
        }
    }
}

// The start: does the engine's part for the game's first scenes (language select, then Reminder), runs them and
// prints what the screen would show.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static readonly string[] Languages = { "schinese", "tchinese", "english", "japanese", "Spanish", "Italian", "Russian", "Portuguese", "Polish", "Korean", "French", "Germany" };

    static readonly System.Collections.Generic.List<Toggle> toggles = new System.Collections.Generic.List<Toggle>();
    static Reminder reminder;

    static void Main(string[] args)
    {
        AddSoundResources();
        SceneManager.sceneLoaded += (scene, mode) => BuildScene(scene.name);

        SelectLanuageManager select = BuildLanguageSelect();
        Host.Frame();
        Print("LanguageSelect", select.Text_ChooseLanguage, select.Text_StartGame);

        // The player picks the language given on the command line (a toggle name), else Japanese, then starts.
        string pick = args.Length > 0 ? args[0] : "japanese";
        foreach (Toggle toggle in toggles)
        {
            if (toggle.name == pick)
            {
                toggle.isOn = true;
            }
        }
        Print("LanguageSelect", select.Text_ChooseLanguage, select.Text_StartGame);
        Console.WriteLine("language: " + GameController._instance.language);
        select.GameStart();
        Host.Frame();
        Host.Frame();
        Print("Reminder", reminder.reminder);

        // The intro animation's end event.
        ((IntroController)UnityEngine.Object.FindObjectOfType(typeof(IntroController))).OnAnimeEnd();
        Host.Frame();
    }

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
        obj.SetActive(false);
        SelectLanuageManager select = obj.AddComponent<SelectLanuageManager>();
        foreach (string language in Languages)
        {
            Toggle toggle = new GameObject(language.ToLowerInvariant()).AddComponent<Toggle>();
            toggles.Add(toggle);
            Text label = new GameObject(language + "Label").AddComponent<Text>();
            label.text = language;
            typeof(SelectLanuageManager).GetField("Toggle_" + language).SetValue(select, toggle);
            typeof(SelectLanuageManager).GetField("Text_" + language).SetValue(select, label);
            toggle.onValueChanged.AddListener(on => { if (on) select.OnToggleTrigger(toggle.gameObject); });
        }
        select.Text_ChooseLanguage = new GameObject("ChooseLanguage").AddComponent<Text>();
        select.Text_StartGame = new GameObject("StartGame").AddComponent<Text>();
        obj.SetActive(true);
        return select;
    }

    static void BuildScene(string name)
    {
        Console.WriteLine("scene: " + name);
        if (name == "Reminder")
        {
            reminder = new GameObject("Reminder").AddComponent<Reminder>();
            reminder.reminder = new GameObject("ReminderText").AddComponent<Text>();
            new GameObject("Intro").AddComponent<IntroController>().nextscene = "Title";
        }
    }

    static void Print(string scene, params Text[] texts)
    {
        foreach (Text text in texts)
        {
            Console.WriteLine(scene + " | " + text.name + ": " + text.text);
        }
    }
}

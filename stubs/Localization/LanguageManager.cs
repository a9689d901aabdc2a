// Stand-in for the localization plugin's LanguageManager: language tables (key=value lines) from Resources/Languages next to the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

public class LanguageManager
{
    static LanguageManager instance;
    Dictionary<string, string> table = new Dictionary<string, string>();
    event ChangeLanguageEventHandler OnChangeLanguage;

    static LanguageManager() { Host.Resetting += () => instance = null; }

    public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }

    public string language { get; private set; } = "";

    static string TablePath(string languageCode)
    {
        return Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", languageCode + ".txt");
    }

    public bool IsLanguageSupported(string languageCode)
    {
        return !string.IsNullOrEmpty(languageCode) && File.Exists(TablePath(languageCode));
    }

    public string GetSystemLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        if (culture.TwoLetterISOLanguageName == "zh")
            return culture.Name == "zh-TW" || culture.Name == "zh-HK" || culture.Name == "zh-MO" || culture.Name.StartsWith("zh-Hant") ? "zh-TW" : "zh-CN";
        return culture.TwoLetterISOLanguageName;
    }

    public void ChangeLanguage(string languageCode)
    {
        if (!IsLanguageSupported(languageCode)) return;
        Dictionary<string, string> loaded = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(TablePath(languageCode)))
        {
            int eq = line.IndexOf('=');
            if (eq > 0) loaded[line.Substring(0, eq)] = line.Substring(eq + 1);
        }
        table = loaded;
        language = languageCode;
        if (OnChangeLanguage != null) OnChangeLanguage(this);
    }

    public string GetTextValue(string key)
    {
        string value;
        return table.TryGetValue(key, out value) ? value : null;
    }

    public void addLanguageChangedListener(ChangeLanguageEventHandler handler) { OnChangeLanguage += handler; }

    public void CleanLanguageChangedListener() { OnChangeLanguage = null; }
}

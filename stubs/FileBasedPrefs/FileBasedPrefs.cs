// Stand-in for the FileBasedPrefs plugin: a key/value store in a file under Application.persistentDataPath, written on ManualySave.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class FileBasedPrefs
{
    class Data
    {
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
    }

    static Data data;

    static FileBasedPrefs() { Host.Resetting += () => data = null; }

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "saveData.txt"); } }

    static Data Store
    {
        get
        {
            if (data == null) data = File.Exists(FilePath) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath)) : new Data();
            return data;
        }
    }

    public static bool HasKey(string key) { return Store.Strings.ContainsKey(key) || Store.Ints.ContainsKey(key); }

    public static void SetString(string key, string value) { Store.Strings[key] = value; }

    public static string GetString(string key, string defaultValue)
    {
        string value;
        return Store.Strings.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value) { Store.Ints[key] = value; }

    public static int GetInt(string key, int defaultValue)
    {
        int value;
        return Store.Ints.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void ManualySave()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
    }
}

using System;
using System.IO;
using System.Reflection;
using UnityEngine;

// The host's part of a scene in tests: a fresh engine for each test, and components made as a scene holds them.
public abstract class GameTest
{
    // The tests' own data folder, never a player's saves, removed when the run ends.
    static GameTest()
    {
        Host.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(Host.DataPath, true);
    }

    protected GameTest()
    {
        Host.Reset();
    }

    // Adds T to a new object and, as the scene's inspector would, gives each empty public GameObject or Component
    // field a fresh object named after the field; Awake runs once the fields are set (and `scene` has run), as for a scene object.
    protected static T Make<T>(string name = null, Action<T> scene = null) where T : Component
    {
        GameObject obj = new GameObject(name ?? typeof(T).Name);
        obj.SetActive(false);
        T component = obj.AddComponent<T>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.GetValue(component) as UnityEngine.Object != null)
            {
                continue;
            }
            if (field.FieldType == typeof(GameObject))
            {
                field.SetValue(component, new GameObject(field.Name));
            }
            else if (field.FieldType == typeof(Transform))
            {
                field.SetValue(component, new GameObject(field.Name).transform);
            }
            else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
            {
                field.SetValue(component, new GameObject(field.Name).AddComponent(field.FieldType));
            }
        }
        if (scene != null) scene(component);
        obj.SetActive(true);
        return component;
    }
}

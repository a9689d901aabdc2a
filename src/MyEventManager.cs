/*
 * Routes named events to listeners kept in three dictionaries, one per payload: none, a string or
 * a GameObject. StartListening adds a delegate once per name, and StopListening removes it and
 * drops any name whose list becomes empty. TriggerEvent logs the name and invokes a snapshot of
 * that name's listeners. All access goes through _instance, which finds the scene's MyEventManager
 * and creates the dictionaries on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyEventManager : MonoBehaviour
{

    private Dictionary<string, List<ListenHandler>> eventDictionary;

    private Dictionary<string, List<ListenHandlerStr>> eventDictionaryStr;

    private Dictionary<string, List<ListenHandlerGameObj>> eventDictionaryGameObj;

    private static MyEventManager eventManager;

    /// <summary>
    /// Caches the first MyEventManager found; if none is active it logs an error and returns null.
    /// Init runs only when one is found, so the dictionaries exist only after this getter has
    /// succeeded.
    /// </summary>
    public static MyEventManager _instance
    {
        get
        {
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof(MyEventManager)) as MyEventManager;

                if (!eventManager)
                {
                    Debug.LogError("There needs to be one active EventManger script on a GameObject in your scene.");
                }
                else
                {
                    eventManager.Init();
                }
            }

            return eventManager;
        }
    }

    /// <summary>
    /// Each dictionary is created only if missing, so repeated calls keep existing listeners.
    /// </summary>
    void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, List<ListenHandler>>();
        }

        if (eventDictionaryStr == null)
        {
            eventDictionaryStr = new Dictionary<string, List<ListenHandlerStr>>();
        }
        if (eventDictionaryGameObj == null)
        {
            eventDictionaryGameObj = new Dictionary<string, List<ListenHandlerGameObj>>();
        }
    }


    public delegate void ListenHandler();
    public delegate void ListenHandlerStr(string str);
    public delegate void ListenHandlerGameObj(GameObject obj);
    /// <summary>
    /// Contains uses delegate equality, so the same method on the same object is added at most once
    /// per event name; the first listener creates the list.
    /// </summary>
    public static void StartListening(string eventName, ListenHandler listener)
    {
        List<ListenHandler> calllist = null;

        if (_instance.eventDictionary.TryGetValue(eventName, out calllist))
        {
            if (!calllist.Contains(listener))
            {
                calllist.Add(listener);
            }
        }
        else
        {
            calllist = new List<ListenHandler>();
            calllist.Add(listener);
            _instance.eventDictionary.Add(eventName, calllist);
        }

    }

    public static void StartListening(string eventName, ListenHandlerStr listener)
    {
        List<ListenHandlerStr> calllist = null;

        if (_instance.eventDictionaryStr.TryGetValue(eventName, out calllist))
        {
            if (!calllist.Contains(listener))
            {
                calllist.Add(listener);
            }
        }
        else
        {
            calllist = new List<ListenHandlerStr>();
            calllist.Add(listener);
            _instance.eventDictionaryStr.Add(eventName, calllist);
        }

    }
    public static void StartListening(string eventName, ListenHandlerGameObj listener)
    {
        List<ListenHandlerGameObj> calllist = null;

        if (_instance.eventDictionaryGameObj.TryGetValue(eventName, out calllist))
        {
            if (!calllist.Contains(listener))
            {
                calllist.Add(listener);
            }
        }
        else
        {
            calllist = new List<ListenHandlerGameObj>();
            calllist.Add(listener);
            _instance.eventDictionaryGameObj.Add(eventName, calllist);
        }

    }

    /// <summary>
    /// Checks the cached field rather than _instance, so no scene search happens; if no manager was
    /// ever obtained, there is nothing to remove.
    /// </summary>
    public static void StopListening(string eventName, ListenHandler listener)
    {
        if (eventManager == null)
        {
            return;
        }

        List<ListenHandler> calllist = null;

        if (_instance.eventDictionary.TryGetValue(eventName, out calllist))
        {
            calllist.Remove(listener);

            // Empty lists are removed, so a missing key always means no listeners.
            if (calllist.Count == 0)
            {
                _instance.eventDictionary.Remove(eventName);
            }
        }
    }

    public static void StopListening(string eventName, ListenHandlerGameObj listener)
    {
        if (eventManager == null)
        {
            return;
        }

        List<ListenHandlerGameObj> calllist = null;

        if (_instance.eventDictionaryGameObj.TryGetValue(eventName, out calllist))
        {
            calllist.Remove(listener);

            if (calllist.Count == 0)
            {
                _instance.eventDictionaryGameObj.Remove(eventName);
            }
        }
    }

    public static void TriggerEvent(string eventName, GameObject obj)
    {
        Debug.Log(eventName);
        List<ListenHandlerGameObj> calllist = null;

        if (_instance.eventDictionaryGameObj.TryGetValue(eventName, out calllist))
        {
            // Handlers run in registration order over a copy of the list, so a handler that stops
            // or starts listening does not make this loop skip or add one.
            calllist = new List<ListenHandlerGameObj>(calllist);
            // A listener that throws ends the loop, so later listeners miss this trigger.
            for (int i = 0; i < calllist.Count; i++)
            {
                calllist[i].Invoke(obj);
            }
        }
    }

    /// <summary>
    /// Same snapshot-and-invoke as the GameObject overload; an event name with no string listeners
    /// does nothing.
    /// </summary>
    public static void TriggerEvent(string eventName, string str)
    {
        Debug.Log(eventName);
        List<ListenHandlerStr> calllist = null;

        if (_instance.eventDictionaryStr.TryGetValue(eventName, out calllist))
        {
            calllist = new List<ListenHandlerStr>(calllist);
            for (int i = 0; i < calllist.Count; i++)
            {
                calllist[i].Invoke(str);
            }
        }
    }

    /// <summary>
    /// Names registered only under the string or GameObject overloads are not reached here, because
    /// each payload type has its own dictionary.
    /// </summary>
    public static void TriggerEvent(string eventName)
    {
        Debug.Log(eventName);
        List<ListenHandler> calllist = null;

        if (_instance.eventDictionary.TryGetValue(eventName, out calllist))
        {
            calllist = new List<ListenHandler>(calllist);
            for (int i = 0; i < calllist.Count; i++)
            {
                calllist[i].Invoke();
            }
        }
    }

}

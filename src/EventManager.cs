/*
 * Provides a string-keyed event bus in which every listener for a name is collected in one
 * UnityEvent. The static instance property lazily finds the EventManager in the scene and sets up
 * its dictionary, and the three static methods add listeners, remove listeners or fire all
 * listeners for a name.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;


public class EventManager : MonoBehaviour {

    private Dictionary<string, UnityEvent> eventDictionary;
    private static EventManager eventManager;

    public static EventManager instance
    {
        get
        {
            // The lookup runs only while no manager is cached, and Init runs only when one is
            // found, so the dictionary is created once.
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

                if (eventManager)
                {
                    eventManager.Init();
                }
            }

            return eventManager;
        }
    }

    private void Init()
    {
        if (eventDictionary == null)
        {
			eventDictionary = new Dictionary<string, UnityEvent>();
        }
    }

    public static void StartListening(string eventName, UnityAction listener)
    {
        UnityEvent thisEvent = null;
        // The first listener for a name creates its UnityEvent; later listeners for that name join
        // the same event.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            //Add more event to the existing one
            thisEvent.AddListener(listener);
        }
        else
        {
            //Create event if not in dictionary
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        // Checking the cached field instead of instance means no scene search happens when no
        // manager has been found yet.
        if (eventManager == null) return;
        UnityEvent thisEvent = null;
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        UnityEvent thisEvent = null;
        // Firing a name that has no entry does nothing.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }
}

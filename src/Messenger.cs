using System;
using System.Collections.Generic;

/// <summary>
/// Named events without arguments. lastCalled holds the name of the event being broadcast, so a
/// listener shared by several events can tell which one fired.
/// </summary>
public static class Messenger
{
    public static string lastCalled;

    static Dictionary<string, Action> events = new Dictionary<string, Action>();

    public static void AddListener(string eventName, Action handler)
    {
        Action listeners;
        events.TryGetValue(eventName, out listeners);
        events[eventName] = listeners + handler;
    }

    public static void RemoveListener(string eventName, Action handler)
    {
        Action listeners;
        if (events.TryGetValue(eventName, out listeners))
            events[eventName] = listeners - handler;
    }

    /// <summary>
    /// Drops every listener of the event.
    /// </summary>
    public static void RemoveListener(string eventName)
    {
        events.Remove(eventName);
    }

    /// <summary>
    /// Listeners removed while this runs are still called this time; nothing breaks.
    /// </summary>
    public static void Broadcast(string eventName)
    {
        lastCalled = eventName;
        Action listeners;
        if (events.TryGetValue(eventName, out listeners) && listeners != null)
            listeners();
    }

    public static void Cleanup()
    {
        events.Clear();
    }
}

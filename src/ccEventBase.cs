using UnityEngine;

/// <summary>
/// Listens to eventName through the Messenger while enabled and calls OnEvent when it is broadcast.
/// </summary>
public class ccEventBase : MonoBehaviour
{
    public string eventName;

    void OnEnable()
    {
        Messenger.AddListener(eventName, OnEvent);
    }

    void OnDisable()
    {
        Messenger.RemoveListener(eventName, OnEvent);
    }

    protected virtual void OnEvent()
    {
    }
}

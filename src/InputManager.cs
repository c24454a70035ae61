using RalsaLio;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Adds pointer listeners through the object's EventTrigger, which is created when missing.
/// Listeners add up: each call adds one more entry.
/// </summary>
public class InputManager : Singleton<InputManager>
{
    public void AddEventListener(GameObject go, EventTriggerType type, UnityAction<BaseEventData> callback)
    {
        EventTrigger trigger = go.GetComponent<EventTrigger>();
        if (!trigger)
        {
            trigger = go.AddComponent<EventTrigger>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(callback);
        trigger.triggers.Add(entry);
    }

    public void AddBeginDragListener(GameObject go, UnityAction<BaseEventData> callback)
    {
        AddEventListener(go, EventTriggerType.BeginDrag, callback);
    }

    public void AddEndDragListener(GameObject go, UnityAction<BaseEventData> callback)
    {
        AddEventListener(go, EventTriggerType.EndDrag, callback);
    }

    /// <summary>
    /// A tap is a pointer click.
    /// </summary>
    public void AddTapListener(GameObject go, UnityAction<BaseEventData> callback)
    {
        AddEventListener(go, EventTriggerType.PointerClick, callback);
    }
}

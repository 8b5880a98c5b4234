/*
 * Routes events by type. Listeners register against a CustomEventEnum value, and TriggerEvent
 * calls each listener registered for the event's type in the order they were added. A lock guards
 * the listener table. A trigger copies the list under that lock and calls the listeners outside
 * it, so listeners added or removed during a trigger take effect only from the next trigger.
 */
using System;
using System.Collections.Generic;

namespace BRARARIO.ControllerMode.Event
{
    public enum CustomEventEnum
    {
        MarsControllerScanCompleted,
        GetEquipmentInfoSucceed,
        GetControllerAddEquipmentInfoSucceed,
    }

    public interface ICustomEvent
    {
        CustomEventEnum EventType { get; }
    }

    public class CustomEvent : ICustomEvent
    {
        public CustomEventEnum EventType { get; set; }
    }

    /// <summary>
    /// Hands program events to whoever listens for their type.
    /// </summary>
    public class CustomEventCenter
    {
        private readonly Dictionary<CustomEventEnum, List<Action<ICustomEvent>>> _listeners = new Dictionary<CustomEventEnum, List<Action<ICustomEvent>>>();

        public void AddEventListener(CustomEventEnum eventType, Action<ICustomEvent> listener)
        {
            lock (_listeners)
            {
                if (!_listeners.TryGetValue(eventType, out var list))
                {
                    // The first listener for a type creates that type's list. A listener added
                    // twice is also called twice.
                    _listeners[eventType] = list = new List<Action<ICustomEvent>>();
                }
                list.Add(listener);
            }
        }

        public void RemoveEventListener(CustomEventEnum eventType, Action<ICustomEvent> listener)
        {
            lock (_listeners)
            {
                if (_listeners.TryGetValue(eventType, out var list))
                {
                    // List.Remove drops only the first matching registration. An unknown type or
                    // listener is ignored.
                    list.Remove(listener);
                }
            }
        }

        public void TriggerEvent(ICustomEvent customEvent)
        {
            List<Action<ICustomEvent>> listeners;
            lock (_listeners)
            {
                // A type with no listeners gets an empty copy, so triggering it calls nothing.
                listeners = _listeners.TryGetValue(customEvent.EventType, out var list) ? new List<Action<ICustomEvent>>(list) : new List<Action<ICustomEvent>>();
            }
            foreach (var listener in listeners)
            {
                listener(customEvent);
            }
        }
    }
}

// Stand-in for Obvious Soap's ScriptableEvent<T>, ScriptableEventNoParam and the built-in typed events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Obvious.Soap
{
    public abstract class ScriptableEventBase : ScriptableObject
    {
    }

    /// <summary>
    /// Raise(T) calls the registered EventListener components (latest first, as Soap does), then
    /// OnRaised. Listeners may register or unregister while the event is raised.
    /// </summary>
    public abstract class ScriptableEvent<T> : ScriptableEventBase
    {
        [NonSerialized] private List<EventListenerGeneric<T>> _eventListeners;

        [field: NonSerialized] public event Action<T> OnRaised;

        /// <summary>
        /// Runs in edit mode too; Soap's Raise returns at once when the application is not playing.
        /// </summary>
        public void Raise(T param)
        {
            if (_eventListeners != null && _eventListeners.Count > 0)
            {
                EventListenerGeneric<T>[] listeners = _eventListeners.ToArray();
                for (int i = listeners.Length - 1; i >= 0; i--)
                {
                    if (_eventListeners.Contains(listeners[i]))
                    {
                        listeners[i].OnEventRaised(this, param);
                    }
                }
            }
            OnRaised?.Invoke(param);
        }

        internal void RegisterListener(EventListenerGeneric<T> listener)
        {
            _eventListeners ??= new List<EventListenerGeneric<T>>();
            if (!_eventListeners.Contains(listener))
            {
                _eventListeners.Add(listener);
            }
        }

        internal void UnregisterListener(EventListenerGeneric<T> listener)
        {
            _eventListeners?.Remove(listener);
        }
    }

    /// <summary>
    /// Raise() calls the registered EventListenerNoParam components (latest first), then OnRaised.
    /// </summary>
    public class ScriptableEventNoParam : ScriptableEventBase
    {
        [NonSerialized] private List<EventListenerNoParam> _eventListeners;

        [field: NonSerialized] public event Action OnRaised;

        public void Raise()
        {
            if (_eventListeners != null && _eventListeners.Count > 0)
            {
                EventListenerNoParam[] listeners = _eventListeners.ToArray();
                for (int i = listeners.Length - 1; i >= 0; i--)
                {
                    if (_eventListeners.Contains(listeners[i]))
                    {
                        listeners[i].OnEventRaised(this);
                    }
                }
            }
            OnRaised?.Invoke();
        }

        internal void RegisterListener(EventListenerNoParam listener)
        {
            _eventListeners ??= new List<EventListenerNoParam>();
            if (!_eventListeners.Contains(listener))
            {
                _eventListeners.Add(listener);
            }
        }

        internal void UnregisterListener(EventListenerNoParam listener)
        {
            _eventListeners?.Remove(listener);
        }
    }

    public class ScriptableEventInt : ScriptableEvent<int>
    {
    }

    public class ScriptableEventBool : ScriptableEvent<bool>
    {
    }

    public class ScriptableEventString : ScriptableEvent<string>
    {
    }

    public class ScriptableEventGameObject : ScriptableEvent<GameObject>
    {
    }
}

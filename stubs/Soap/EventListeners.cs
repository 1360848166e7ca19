// Stand-in for Obvious Soap's EventListener components: forward scriptable events to UnityEvent responses.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Obvious.Soap
{
    /// <summary>
    /// Registers its responses with their events from Awake to OnDestroy (Soap's default UNTIL_DESTROY,
    /// so a disabled listener still answers).
    /// </summary>
    public abstract class EventListenerBase : MonoBehaviour
    {
        [NonSerialized] private bool _isRegistered;

        protected bool IsRegistered => _isRegistered;

        protected virtual void Awake()
        {
            SetRegistered(true);
        }

        protected virtual void OnDestroy()
        {
            SetRegistered(false);
        }

        private void SetRegistered(bool register)
        {
            if (_isRegistered != register)
            {
                _isRegistered = register;
                ToggleRegistration(register);
            }
        }

        protected abstract void ToggleRegistration(bool register);
    }

    /// <summary>
    /// Base of the typed listeners. A subclass supplies its serialized responses through
    /// EventResponses; the host may add more with AddResponse.
    /// </summary>
    public abstract class EventListenerGeneric<T> : EventListenerBase
    {
        [SerializeField] private List<AddedResponse> _addedResponses = new List<AddedResponse>();

        /// <summary>
        /// Null here, and the typed listeners below declare no response array, so they answer only
        /// what AddResponse added; in Soap each typed listener serializes its own array of event
        /// responses and returns it here.
        /// </summary>
        protected virtual EventResponse<T>[] EventResponses => null;

        /// <summary>
        /// Adds a response built in code (registered at once if the listener is already bound).
        /// </summary>
        public void AddResponse(ScriptableEvent<T> scriptableEvent, UnityEvent<T> response)
        {
            (_addedResponses ??= new List<AddedResponse>()).Add(new AddedResponse { scriptableEvent = scriptableEvent, response = response });
            if (IsRegistered && scriptableEvent != null)
            {
                scriptableEvent.RegisterListener(this);
            }
        }

        protected override void ToggleRegistration(bool register)
        {
            foreach (EventResponse<T> r in AllResponses())
            {
                ScriptableEvent<T> e = r.ScriptableEvent;
                if (e is null)
                {
                    continue;
                }
                if (register)
                {
                    e.RegisterListener(this);
                }
                else
                {
                    e.UnregisterListener(this);
                }
            }
        }

        internal void OnEventRaised(ScriptableEvent<T> eventRaised, T param)
        {
            foreach (EventResponse<T> r in AllResponses())
            {
                if (ReferenceEquals(r.ScriptableEvent, eventRaised))
                {
                    r.Response?.Invoke(param);
                }
            }
        }

        private List<EventResponse<T>> AllResponses()
        {
            var all = new List<EventResponse<T>>();
            EventResponse<T>[] declared = EventResponses;
            if (declared != null)
            {
                foreach (EventResponse<T> r in declared)
                {
                    if (r != null)
                    {
                        all.Add(r);
                    }
                }
            }
            if (_addedResponses != null)
            {
                all.AddRange(_addedResponses);
            }
            return all;
        }

        /// <summary>
        /// One event and the UnityEvent it calls; a listener subclass declares the serialized fields.
        /// </summary>
        [Serializable]
        public abstract class EventResponse<TParam>
        {
            public abstract ScriptableEvent<TParam> ScriptableEvent { get; }

            public abstract UnityEvent<TParam> Response { get; }
        }

        [Serializable]
        private sealed class AddedResponse : EventResponse<T>
        {
            [SerializeField] internal ScriptableEvent<T> scriptableEvent;
            [SerializeField] internal UnityEvent<T> response;

            public override ScriptableEvent<T> ScriptableEvent => scriptableEvent;

            public override UnityEvent<T> Response => response;
        }
    }

    /// <summary>
    /// Calls a UnityEvent when a ScriptableEventNoParam is raised.
    /// </summary>
    public class EventListenerNoParam : EventListenerBase
    {
        [SerializeField] private EventResponse[] _eventResponses = Array.Empty<EventResponse>();

        /// <summary>
        /// Adds a response built in code (registered at once if the listener is already bound).
        /// </summary>
        public void AddResponse(ScriptableEventNoParam scriptableEvent, UnityEvent response)
        {
            EventResponse[] old = _eventResponses ?? Array.Empty<EventResponse>();
            var responses = new EventResponse[old.Length + 1];
            old.CopyTo(responses, 0);
            responses[old.Length] = new EventResponse { _scriptableEvent = scriptableEvent, _response = response };
            _eventResponses = responses;
            if (IsRegistered && scriptableEvent != null)
            {
                scriptableEvent.RegisterListener(this);
            }
        }

        protected override void ToggleRegistration(bool register)
        {
            foreach (EventResponse r in _eventResponses ?? Array.Empty<EventResponse>())
            {
                if (r?.ScriptableEvent is null)
                {
                    continue;
                }
                if (register)
                {
                    r.ScriptableEvent.RegisterListener(this);
                }
                else
                {
                    r.ScriptableEvent.UnregisterListener(this);
                }
            }
        }

        internal void OnEventRaised(ScriptableEventNoParam eventRaised)
        {
            foreach (EventResponse r in _eventResponses ?? Array.Empty<EventResponse>())
            {
                if (r != null && ReferenceEquals(r.ScriptableEvent, eventRaised))
                {
                    r.Response?.Invoke();
                }
            }
        }

        [Serializable]
        public class EventResponse
        {
            [SerializeField] internal ScriptableEventNoParam _scriptableEvent;
            [SerializeField] internal UnityEvent _response;

            public ScriptableEventNoParam ScriptableEvent => _scriptableEvent;

            public UnityEvent Response => _response;
        }
    }

    /// <summary>
    /// Unlike Soap's listener of the same name, it has no serialized responses of its own in this
    /// stub.
    /// </summary>
    public class EventListenerBool : EventListenerGeneric<bool>
    {
    }

    public class EventListenerInt : EventListenerGeneric<int>
    {
    }

    public class EventListenerString : EventListenerGeneric<string>
    {
    }

    public class EventListenerGameObject : EventListenerGeneric<GameObject>
    {
    }
}

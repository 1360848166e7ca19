/*
 * Lets UnityEvents set in the Inspector respond to item-data Soap events. Each serialized response
 * pairs a ScriptableEventItemData with an ItemDataUnityEvent, and the generic base reads the pairs
 * through EventResponses.
 */
using System;
using Obvious.Soap;
using UFS3;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///     Event listener that forwards BaseItemData events to UnityEvents.
/// </summary>
[AddComponentMenu("Soap/EventListeners/EventListener" + nameof(BaseItemData))]
public class EventListenerItemData : EventListenerGeneric<BaseItemData>
{
    [SerializeField]
    private EventResponse[] _eventResponses;

    /// <summary>
    /// Array covariance lets the derived-type array stand in for the base-type array.
    /// </summary>
    protected override EventResponse<BaseItemData>[] EventResponses => _eventResponses;

    /// <summary>
    /// The new modifier hides the inherited nested name, so EventResponse inside this class means
    /// this concrete type.
    /// </summary>
    [Serializable]
    public new class EventResponse : EventListenerGeneric<BaseItemData>.EventResponse<BaseItemData>
    {
        #region Serialized Fields

        [SerializeField] private ScriptableEventItemData _scriptableEvent;
        [SerializeField] private ItemDataUnityEvent _response;

        #endregion

        #region Properties

        public override ScriptableEvent<BaseItemData> ScriptableEvent =>
            _scriptableEvent;

        public override UnityEvent<BaseItemData> Response =>
            _response;
        #endregion
    }

    #region Nested Classes

    [Serializable]
    public class ItemDataUnityEvent : UnityEvent<BaseItemData>
    {
    }

    #endregion
}

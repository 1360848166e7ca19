/*
 * Declares a Soap scriptable event asset type that carries FishingSetData payloads to listeners.
 */
using UnityEngine;
using UnityEngine.Events;
using Obvious.Soap;


[CreateAssetMenu(fileName = "scriptable_event_FishingSetData", menuName = "Soap/ScriptableEvents/FishingSetData")]
public class ScriptableEventFishingSetData : ScriptableEvent<FishingSetData>
{
}

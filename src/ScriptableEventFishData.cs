using Obvious.Soap;
using UnityEngine;

/// <summary>
/// Obvious Soap event asset that carries FishData values to its listeners.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_event_FishData", menuName = "Soap/ScriptableEvents/" + nameof(FishData))]
public class ScriptableEventFishData : ScriptableEvent<FishData>
{
}

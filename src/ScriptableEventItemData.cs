using Obvious.Soap;
using UFS3;
using UnityEngine;

/// <summary>
/// Obvious Soap event asset that carries BaseItemData values to its listeners.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_event_ItemData", menuName = "Soap/ScriptableEvents/" + nameof(BaseItemData))]
public class ScriptableEventItemData : ScriptableEvent<BaseItemData>
{
}

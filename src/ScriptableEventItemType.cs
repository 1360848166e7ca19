/*
 * Soap scriptable event asset that carries an ItemType payload.
 */
using Obvious.Soap;
using UnityEngine;

[CreateAssetMenu(fileName = "scriptable_event_ItemType", menuName = "Soap/ScriptableEvents/" + nameof(ItemType))]
public class ScriptableEventItemType : ScriptableEvent<ItemType>
{
}

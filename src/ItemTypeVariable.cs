/*
 * Soap scriptable variable asset that holds an ItemType value.
 */
using Obvious.Soap;
using UnityEngine;

[CreateAssetMenu(fileName = "scriptable_event_ItemType", menuName = "Soap/ScriptableEvents/" + nameof(ItemType), order = 0)]
public class ItemTypeVariable : ScriptableVariable<ItemType>
{
}

using Obvious.Soap;
using UFS3;
using UnityEngine;

/// <summary>
/// Obvious Soap list asset that holds BaseItemData values.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_list_ItemData", menuName = "Soap/ScriptableLists/" + nameof(BaseItemData))]
public class ScriptableListItemData : ScriptableList<BaseItemData>
{
}

using Obvious.Soap;
using UFS3;
using UnityEngine;

/// <summary>
/// Obvious Soap variable asset that holds one BaseItemData.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_variable_ItemData", menuName = "Soap/ScriptableVariables/" + nameof(BaseItemData))]
public class ItemDataVariable : ScriptableVariable<BaseItemData>
{
}

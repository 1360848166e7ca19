using Obvious.Soap;
using UnityEngine;

/// <summary>
/// Obvious Soap list asset that holds FishingSetData values.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_list_FishingSetData", menuName = "Soap/ScriptableLists/" + nameof(FishingSetData))]
public class ScriptableListFishingSetData : ScriptableList<FishingSetData>
{
}

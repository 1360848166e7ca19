/*
 * Soap variable asset holding a FishState value, created from the asset menu.
 */
using Obvious.Soap;
using UnityEngine;

namespace SoapCustomVariable {
    [CreateAssetMenu(fileName = "scriptable_variable_FishState", menuName = "Soap/ScriptableVariables/FishState")]
    public class FishFSM : ScriptableVariable<FishState> {
    }
}

/*
 * Soap variable asset holding a State value, created from the asset menu.
 */
using Obvious.Soap;
using UnityEngine;

namespace SoapCustomVariable {
    [CreateAssetMenu(fileName = "scriptable_variable_State", menuName = "Soap/ScriptableVariables/State")]
    public class FSMVariable : ScriptableVariable<State> {
    }
}

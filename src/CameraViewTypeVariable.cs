/*
 * Soap scriptable variable asset holding one CameraViewType value, created from the asset menu.
 */
using UnityEngine;
using UnityEngine.Serialization;


[CreateAssetMenu(fileName = "scriptable_variable_CameraViewType", menuName = "Soap/ScriptableVariables/CameraViewType")]
public class CameraViewTypeVariable : Obvious.Soap.ScriptableVariable<CameraViewType>
{
    
}

using Obvious.Soap;
using UnityEngine;

/// <summary>
/// Obvious Soap variable asset that holds why the menu was opened.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_variable_MenuOpenReason", menuName = "Soap/ScriptableVariables/" + nameof(MenuOpenReason))]
public class ScriptableMenuOpenReasonVariable : ScriptableVariable<MenuOpenReason>
{
}

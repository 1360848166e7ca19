using Heathen.SteamworksIntegration;
using Obvious.Soap;
using UnityEngine;

/// <summary>
/// Wraps the current Steam lobby (LobbyData) as an Obvious Soap variable asset; it changes when the lobby does.
/// </summary>
[CreateAssetMenu(fileName = "scriptable_variable_LobbyData", menuName = "Soap/ScriptableVariables/" + nameof(LobbyData))]
public class ScriptableLobbyDataVariable : ScriptableVariable<LobbyData>
{
}

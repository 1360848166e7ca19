// Stand-in for Sickscore Games HUD Navigation System: the scene asset and configuration names its type file uses.
using UnityEngine;

namespace SickscoreGames.HUDNavigationSystem
{
    public class HNSSceneAsset : ScriptableObject { }
    public class HNSSceneConfiguration : ScriptableObject { }
}

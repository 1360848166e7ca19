/*
 * Serializable HUD navigation settings: per-scene configuration pairs, rotation modes, element
 * kinds, rotation reference and update timing.
 */
namespace SickscoreGames.HUDNavigationSystem
{
    [System.Serializable]
    public struct Configuration
    {
        public HNSSceneAsset _Scene;
        public bool _DisabledInScene;
        public HNSSceneConfiguration _Config;
    }

    [System.Serializable]
    public enum MinimapModes
    {
        RotateMinimap = 0,
        RotatePlayer = 1,
    }

    [System.Serializable]
    public enum NavigationElementType
    {
        Radar = 0,
        CompassBar = 1,
        Indicator = 2,
        Minimap = 3,
    }

    [System.Serializable]
    public enum RadarModes
    {
        RotateRadar = 0,
        /// <summary>
        /// RotatePlayer also exists in MinimapModes with value 1, but the two enums are separate
        /// types and need an explicit cast between them.
        /// </summary>
        RotatePlayer = 1,
    }

    [System.Serializable]
    public enum _RotationReference
    {
        Camera = 0,
        Controller = 1,
    }

    [System.Serializable]
    public enum _UpdateMode
    {
        Update = 0,
        LateUpdate = 1,
    }
}

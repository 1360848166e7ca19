using UnityEngine;

namespace GameHost
{
    /// <summary>The map scene's part for the environment: day clock and lights, weather, rain, fog, water look, water effects, frame pacing and the performance walk (issue 7).</summary>
    public static class MapEnvironment
    {
        /// <summary>Called by MapScene.Build while the map root is still inactive.</summary>
        public static void Build(Transform map)
        {
        }
    }
}

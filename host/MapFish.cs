using UnityEngine;

namespace GameHost
{
    /// <summary>The map scene's part for the fish: the fish system with its zone in front of the shore, the catch panel, hold bar, fish book and keep net (issue 5).</summary>
    public static class MapFish
    {
        /// <summary>Called by MapScene.Build while the map root is still inactive.</summary>
        public static void Build(Transform map)
        {
        }
    }
}

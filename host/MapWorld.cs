using UnityEngine;

namespace GameHost
{
    /// <summary>The map scene's part for the player in the world: movement, boat and its parking spot, leave-area trigger, cameras, tent, flashlight, sounds, HUD (issue 6).</summary>
    public static class MapWorld
    {
        /// <summary>Called by MapScene.Build while the map root is still inactive.</summary>
        public static void Build(Transform map)
        {
        }
    }
}

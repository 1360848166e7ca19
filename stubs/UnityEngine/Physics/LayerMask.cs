// Stand-in for UnityEngine.LayerMask and the project's layer table (names as the game's files use them).
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>The project's layers: index = layer number.</summary>
        static readonly string[] Layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", "Player", "Water", "UI", "Terrain", "Fish", "Lure", "BoatStatic", "Water Reflections", "Interaction",
        };

        int m_Mask;
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => System.Array.IndexOf(Layers, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}

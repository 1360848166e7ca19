/*
 * Serializable data for visual effects: per-instance position with a culling flag and distance,
 * lists of prefab indices, and numbered prefab ids.
 */
using Unity.Mathematics;

namespace Assets.Code.Scripts
{
    [System.Serializable]
    public struct PrefabMap
    {
        public int[] PrefabIndices;
    }

    [System.Serializable]
    public struct VFXInstanceData
    {
        public float3 Position;
        public bool OverrideCullingDistance;
        public float CullingDistance;
    }

    public enum VFXPrefab
    {
        TestVFX = 0,
        BubblesStream = 1,
    }
}

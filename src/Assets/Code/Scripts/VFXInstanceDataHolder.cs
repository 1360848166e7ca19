/*
 * Placed at a VFX spawn point, Initialize copies the point's current world position and its
 * optional per-point culling distance into a VFXInstanceData value.
 */
using Unity.Burst;
using Unity.Jobs;
using UnityEngine;

namespace Assets.Code.Scripts
{
    public class VFXInstanceDataHolder : MonoBehaviour
    {
        [SerializeField]
        private bool _overrideCullingDistance;

        [SerializeField]
        private float _cullingDistance;

        public VFXPrefab[] Prefabs;

        [HideInInspector]
        public VFXInstanceData InstanceData;

        public void Initialize()
        {
            // The position is captured at call time, so moving the object later does not change
            // InstanceData.
            InstanceData = new VFXInstanceData
            {
                Position = transform.position,
                OverrideCullingDistance = _overrideCullingDistance,
                CullingDistance = _cullingDistance
            };
        }
    }
}

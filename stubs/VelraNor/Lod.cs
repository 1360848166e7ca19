// Stand-in for VelraNor RAM LOD managers (GPU and CPU): holders of the source mesh, LOD distances and refresh time.
using UnityEngine;

namespace VelraNor.RAM
{
    public class LodManager : MonoBehaviour
    {
        public MeshFilter SourceMeshFilter;
        /// <summary>The distances at which LOD 1..4 take over.</summary>
        public Vector4 LODDistance;
        public float RefreshTime;
    }

    public class GPULodManager : MonoBehaviour
    {
        public MeshFilter SourceMeshFilter;
        public Vector4 LODDistance;
        public float RefreshTime;
    }
}

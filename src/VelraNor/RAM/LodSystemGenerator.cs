/*
 * Builds a child object under the given GameObject that renders with the given material and shadow
 * settings. It then attaches either a GPU or a CPU LOD manager, fed with the source mesh filter,
 * LOD distances and refresh time.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace VelraNor.RAM
{
    public static class LodSystemGenerator
    {
        public static void GenerateLodSystem(GameObject go, Material meshMaterial, MeshFilter meshFilter, bool receiveShadows, ShadowCastingMode shadowCastingMode, bool generateLodGPU, Vector4 lodDistance, float lodRefreshTime)
        {
            // The name suffix records which manager variant was chosen, for example "Rock-
            // MeshPartLOD_GPU".
            GameObject newGo = new GameObject(go.name + "- MeshPartLOD_" + (generateLodGPU ? "GPU" : "CPU"));
            // Passing false keeps local values, so the child sits at the parent's origin with the
            // identity rotation and unit scale set below.
            newGo.transform.SetParent(go.transform, false);
            newGo.transform.localPosition = Vector3.zero;
            newGo.transform.localEulerAngles = Vector3.zero;
            newGo.transform.localScale = Vector3.one;
            // The added MeshFilter starts with no mesh assigned.
            newGo.AddComponent<MeshFilter>();

            var meshRenderer = newGo.AddComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = meshMaterial;
            meshRenderer.receiveShadows = receiveShadows;
            meshRenderer.shadowCastingMode = shadowCastingMode;

            // Deactivating first delays the added manager's Awake and OnEnable until activation,
            // so those callbacks see the source filter, distances and refresh time already set.
            newGo.SetActive(false);
            if (generateLodGPU)
            {
                var lodManager = newGo.AddComponent<GPULodManager>();
                lodManager.SourceMeshFilter = meshFilter;
                lodManager.LODDistance = lodDistance;
                lodManager.RefreshTime = lodRefreshTime;
            }
            else
            {
                var lodManager = newGo.AddComponent<LodManager>();
                lodManager.SourceMeshFilter = meshFilter;
                lodManager.LODDistance = lodDistance;
                lodManager.RefreshTime = lodRefreshTime;
            }

            // Activating here runs those callbacks on the fully configured manager.
            newGo.SetActive(true);
        }
    }
}

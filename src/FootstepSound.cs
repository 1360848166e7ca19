using System.Collections.Generic;
using UFS3.Management;
using UnityEngine;

    /// <summary>
    /// Plays footstep AudioClips based on what terrain / mesh your final IK foot bone is touching.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class FootstepSound : MonoBehaviour
    {
        [Header("Foot Transforms (final IK)")] public Transform leftFoot;
        public Transform rightFoot;

        [Header("Terrain → AudioClips (index = Terrain Layer)")]
        // Drag your 4 footstep clips (e.g. Grass, Snow, Sand, Water) here:
        public AudioClip[] terrainLayerClips;

        [System.Serializable]
        public struct MeshSurface
        {
            public string tag; // e.g. "Grass", "Rock", "Wall"
            public AudioClip clip; // the corresponding footstep clip
        }

        [Header("Mesh → AudioClips (by Tag)")]
        public List<MeshSurface> meshSurfaces = new List<MeshSurface>();

        [Header("Raycast / Detection")]
        public float raycastDistance = 0.15f;

        /// <summary>
        /// Negative means moving down; a foot must fall faster than 0.03 units per second on
        /// landing to count as a step.
        /// </summary>
        public float downwardSpeedThreshold = -0.03f;

        /// <summary>
        /// Minimum seconds between two steps of the same foot.
        /// </summary>
        public float footstepCooldown = 0.2f;

        [Header("Physics Mask for Raycast")]
        public LayerMask terrainAndMeshMask = ~0; // default = "Everything"

        // Internal AudioSource
        private AudioSource _src;

        // For calculating vertical velocity
        private Vector3 _prevLeft, _prevRight;

        // Track whether we were grounded last frame (so we only play once per “plant”)
        private bool _wasLeftGrounded = false, _wasRightGrounded = false;
        // Cooldown timers
        private float _nextLeftTime = 0f, _nextRightTime = 0f;


        void Awake()
        {
            _src = GetComponent<AudioSource>();
            _src.playOnAwake = false;
            // Set spatialBlend = 1 for full 3D. If you want pure 2D footsteps, set to 0.
            _src.spatialBlend = 1f;

            // Initialize previous‐frame positions (if assigned)
            if (leftFoot) _prevLeft = leftFoot.position;
            if (rightFoot) _prevRight = rightFoot.position;
        }

        /// <summary>
        /// LateUpdate runs after animation and IK have placed the feet, so positions are read where
        /// they finally end up.
        /// </summary>
        void LateUpdate()
        {
            // Process each foot separately
            if (leftFoot)  HandleFoot(leftFoot,  ref _prevLeft,  ref _wasLeftGrounded,  ref _nextLeftTime);
            if (rightFoot) HandleFoot(rightFoot, ref _prevRight, ref _wasRightGrounded, ref _nextRightTime);
        }

        private void HandleFoot(Transform foot, ref Vector3 prevPos, ref bool wasGrounded, ref float nextAllowedTime)
        {
            // 1) Compute vertical velocity of this foot
            Vector3 curr = foot.position;
            // Velocity comes from the last frame's position; the first frame after Awake uses the
            // position Awake stored.
            Vector3 vel  = (curr - prevPos) / Time.deltaTime;

            // 2) Shoot a short ray downward from just above the foot
            bool grounded = Physics.Raycast(
                                curr + Vector3.up * 0.02f,
                                Vector3.down,
                                out RaycastHit hit,
                                raycastDistance,
                                terrainAndMeshMask,
                                QueryTriggerInteraction.Ignore
                            );

            // 3) If just landed and moving downwards fast enough, play a step
            if (!wasGrounded && grounded && vel.y < downwardSpeedThreshold && Time.time >= nextAllowedTime)
            {
                PlayFootstep(in hit);
                nextAllowedTime = Time.time + footstepCooldown;
            }

            // 4) Update state
            wasGrounded = grounded;
            prevPos = curr;
        }

        private void PlayFootstep(in RaycastHit hit)
        {
            AudioClip clip = null;
            
            // Water within 0.1 units of the hit point overrides the surface below and uses the
            // mesh clip tagged "Water".
            var isUnderWater = Physics.OverlapSphere(hit.point, 0.1f, LayerMask.GetMask("Water")).Length > 0;
            
            if (isUnderWater)
            {
                clip = GetMeshClip("Water");
            }
            else
            {
                // A) Check if we hit a Terrain
                if (hit.collider.TryGetComponent<Terrain>(out Terrain terrain))
                {
                    clip = GetTerrainClip(terrain, hit.point);
                }
                else
                {
                    // B) Otherwise, treat it as a generic mesh and look up by tag
                    clip = GetMeshClip(hit.collider.tag);
                }
            }
            
            if (clip == null) 
                return;

            // Slightly vary pitch for more natural sound
            _src.pitch = Random.Range(0.93f, 1.07f);
            _src.PlayOneShot(clip);
        }

        private AudioClip GetTerrainClip(Terrain terrain, Vector3 worldPoint)
        {
            TerrainData td = terrain.terrainData;
            // Terrain with no painted layers gives no clip, and the step is silent.
            if (!td || td.alphamapLayers == 0)
                return null;

            // Convert world position to normalized X/Z on the terrain:
            Vector3 terrainLocal = worldPoint - terrain.transform.position;
            // Clamping keeps a hit on the very edge inside the map. Example: size.x 1000, local x
            // 250, width 513 gives round(0.25 * 512) = 128.
            float normalizedX = Mathf.Clamp01(terrainLocal.x / td.size.x);
            float normalizedZ = Mathf.Clamp01(terrainLocal.z / td.size.z);

            // Get the integer index into the splat‐map
            int mapX = Mathf.Clamp(Mathf.RoundToInt(normalizedX * (td.alphamapWidth - 1)), 0, td.alphamapWidth - 1);
            int mapZ = Mathf.Clamp(Mathf.RoundToInt(normalizedZ * (td.alphamapHeight - 1)), 0, td.alphamapHeight - 1);

            // Read the 1×1 block of splat‐map weights for the four layers
            float[,,] splat = td.GetAlphamaps(mapX, mapZ, 1, 1);

            // Find which layer has the highest weight
            int   dominantIndex  = 0;
            float dominantWeight = 0f;
            // If weights tie, the lower layer index wins; if every weight is zero, layer 0 is
            // used.
            for (int layer = 0; layer < splat.GetLength(2); layer++)
            {
                float w = splat[0, 0, layer];
                if (w > dominantWeight)
                {
                    dominantWeight = w;
                    dominantIndex = layer;
                }
            }

            // Return the clip that corresponds to that layer
            if (dominantIndex < terrainLayerClips.Length)
                return terrainLayerClips[dominantIndex];

            return null;
        }

        private AudioClip GetMeshClip(string tag)
        {
            foreach (var surf in meshSurfaces)
            {
                // The first entry with a matching tag wins; an untagged hit gives "Untagged".
                if (surf.tag == tag)
                    return surf.clip;
            }
            return null;
        }
    }

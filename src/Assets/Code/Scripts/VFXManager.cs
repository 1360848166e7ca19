/*
 * Shows and hides pooled VisualEffect instances based on their distance to the camera. Awake
 * builds one pool per prefab from VFXManagerData and copies the baked instance data into
 * persistent native arrays. Start registers the component with UpdateManager for sliced updates.
 * Each BatchUpdate runs a Burst job that updates per-instance visibility and change flags, and
 * UpdateVFX acts on the changed entries on every fifth call by taking effects from pools or
 * returning them. OnDestroy deregisters the component and then disposes the arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.VFX;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Burst;

namespace Assets.Code.Scripts
{
    public class VFXManager : MonoBehaviour, IBatchUpdate
    {
        [SerializeField]
        private VFXManagerData _dataSource;

        [SerializeField]
        private float _cullingDistance;

        [SerializeField]
        private UpdateManager.UpdateMode _updateMode;

        private Camera _camera;

        /// <summary>
        /// Keyed by the VFXPrefab value cast to int, and the same keys index _pools.
        /// </summary>
        private Dictionary<int, VisualEffect> _prefabs;
        private Dictionary<int, Pool<VisualEffect>> _pools;
        /// <summary>
        /// Keyed by the instance-data index. The value pairs the slot chosen in that instance's
        /// PrefabIndices with the spawned effect, so DespawnVFX can find the pool the effect came
        /// from.
        /// </summary>
        private Dictionary<int, (int, VisualEffect)> _spawnedInstances;

        /// <summary>
        /// These three arrays share one length, and index i in each, and in _dataSource.PrefabMap,
        /// refers to the same spawn point.
        /// </summary>
        private NativeArray<VFXInstanceData> _instanceData;
        private NativeArray<bool> _visibilityArray;
        private NativeArray<bool> _changeArray;

        private int _frameCounter;



        /// <summary>
        /// Optional. Without it, BatchUpdate adopts Camera.main.
        /// </summary>
        public void SetCamera(Camera camera)
        {
            _camera = camera;
        }

        private void Awake()
        {
            InitDictionaries();
            InitNativeArrays();
        }

        private void InitDictionaries()
        {
            _prefabs = new Dictionary<int, VisualEffect>();

            for (int i = 0; i < _dataSource.Prefabs.Length; i++)
            {
                // Dictionary.Add throws if two mappings share a name.
                _prefabs.Add((int)_dataSource.Prefabs[i].Name, _dataSource.Prefabs[i].Prefab);
            }

            _pools = new Dictionary<int, Pool<VisualEffect>>(_prefabs.Count);

            foreach (var item in _prefabs)
            {
                // Each pool starts with 2 inactive copies, and its parent object sits at the scene
                // root.
                _pools.Add(item.Key, Pool<VisualEffect>.CreateInstance(item.Value, 2, null, item.Value.name + " pool"));
            }

            _spawnedInstances = new Dictionary<int, (int, VisualEffect)>();
        }

        private void InitNativeArrays()
        {
            // A copy of the asset's array, so later edits to the asset are not seen until the next
            // Awake.
            _instanceData = new NativeArray<VFXInstanceData>(_dataSource.InstanceData, Allocator.Persistent);
            // Both flag arrays start all false, meaning every point is hidden. The first job run
            // therefore marks every point within range as changed.
            _visibilityArray = new NativeArray<bool>(_instanceData.Length, Allocator.Persistent);
            _changeArray = new NativeArray<bool>(_instanceData.Length, Allocator.Persistent);
        }

        private void Start()
        {
            UpdateManager.RegisterSlicedUpdate(this, _updateMode);
        }

        private void OnDestroy()
        {
            // Deregistering first stops further BatchUpdate calls before the arrays they read are
            // disposed.
            UpdateManager.DeregisterSlicedUpdate(this);
            DisposeData();
        }

        public void DisposeData()
        {
            _instanceData.Dispose();
            _visibilityArray.Dispose();
            _changeArray.Dispose();

            _spawnedInstances = null;
        }

        public void BatchUpdate()
        {
            // A call with no camera only picks up Camera.main and skips the work. If Camera.main
            // is also null, it tries again on the next call.
            if (_camera == null)
            {
                _camera = Camera.main;
                return;
            }

            var job = new CalculateVFXToCameraDistanceJob
            {
                InstanceData = _instanceData,
                CameraPosition = _camera.transform.position,
                CullingDistance = _cullingDistance,
                ChangeArray = _changeArray,
                VisibilityArray = _visibilityArray
            };

            int loopCount = _instanceData.Length;
            // Each worker batch handles 64 consecutive indices.
            int innerLoopBatchCount = 64;

            JobHandle jobHandle = default;
            jobHandle = job.ScheduleParallel(loopCount, innerLoopBatchCount, jobHandle);
            // Completing immediately lets UpdateVFX read the flag arrays on the main thread in the
            // same call.
            jobHandle.Complete();

            UpdateVFX();
        }

        private void UpdateVFX()
        {
            // The counter rises from 0 to 4, so changes are applied on one call in five. Flags set
            // in between stay set, because the job only ever writes true into ChangeArray. A point
            // that flips and flips back before then keeps its change flag, but the ContainsKey
            // checks turn that into a no-op.
            if (_frameCounter < 4)
            {
                _frameCounter++;
                return;
            }

            for (int i = 0; i < _changeArray.Length; i++)
            {

                if (_changeArray[i])
                {
                    if (_visibilityArray[i])
                    {
                        if (!_spawnedInstances.ContainsKey(i))
                        {
                            SpawnVFX(i);
                        }
                    }
                    else if (_spawnedInstances.ContainsKey(i))
                    {
                        DespawnVFX(i);
                    }
                    // The flag is cleared only here, after acting on it.
                    _changeArray[i] = false;
                }
            }

            _frameCounter = 0;
        }

        private void SpawnVFX(int instanceDataIndex)
        {
            // Each entry in PrefabIndices is a key into _pools.
            int[] prefabIndices = _dataSource.PrefabMap[instanceDataIndex].PrefabIndices;

            if (prefabIndices == null || prefabIndices.Length == 0)
            {
                Debug.LogError("No prefabs assigned to a VFXInstanceDataHolder.", gameObject);
                return;
            }

            int prefabIndex;
            VisualEffect vfx;

            // With one entry, slot 0 is used. Otherwise Random.Range on ints excludes its maximum,
            // so 3 entries give slot 0, 1 or 2.
            if (prefabIndices.Length == 1)
            {
                prefabIndex = 0;
                vfx = _pools[prefabIndices[prefabIndex]].GetInstance();
            }
            else
            {
                prefabIndex = UnityEngine.Random.Range(0, prefabIndices.Length);
                vfx = _pools[prefabIndices[prefabIndex]].GetInstance();
            }

            vfx.transform.position = _instanceData[instanceDataIndex].Position;
            vfx.gameObject.SetActive(true);
            // The slot is stored rather than the pool key, and DespawnVFX turns it back into the
            // key through PrefabMap.
            _spawnedInstances.Add(instanceDataIndex, (prefabIndex, vfx));
        }

        private void DespawnVFX(int instanceDataIndex)
        {
            int[] prefabIndices = _dataSource.PrefabMap[instanceDataIndex].PrefabIndices;
            // The stored slot is looked up in the same PrefabIndices to return the effect to the
            // pool it was taken from.
            _pools[prefabIndices[_spawnedInstances[instanceDataIndex].Item1]].Reclaim(_spawnedInstances[instanceDataIndex].Item2);
            _spawnedInstances.Remove(instanceDataIndex);

            
        }

        /// <summary>
        /// Run with one index per spawn point. It compares each point's distance with its culling
        /// range and records only transitions.
        /// </summary>
        [BurstCompile(CompileSynchronously = true)]
        internal struct CalculateVFXToCameraDistanceJob : IJobFor
        {
            [ReadOnly] public NativeArray<VFXInstanceData> InstanceData;
            [ReadOnly] public float3 CameraPosition;
            [ReadOnly] public float CullingDistance;

            [WriteOnly] public NativeArray<bool> ChangeArray;
            /// <summary>
            /// Read and written, unlike the other fields, because the previous visibility decides
            /// which test applies.
            /// </summary>
            public NativeArray<bool> VisibilityArray;

            public void Execute(int i)
            {
                float distance = math.distance(CameraPosition, InstanceData[i].Position);
                // A per-point override replaces the manager-wide distance.
                float cullingDistance = InstanceData[i].OverrideCullingDistance ?
                    InstanceData[i].CullingDistance : CullingDistance;

                if (VisibilityArray[i])
                {
                    // The boundary counts as out of range. For example, with a range of 50 and a
                    // distance of exactly 50, a visible point is hidden and its change flag is
                    // set.
                    if (distance >= cullingDistance)
                    {
                        VisibilityArray[i] = false;
                        ChangeArray[i] = true;
                    }
                }
                else
                {
                    if (distance < cullingDistance)
                    {
                        VisibilityArray[i] = true;
                        ChangeArray[i] = true;
                    }
                }
            }
        }
    }
}

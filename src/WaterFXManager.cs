/*
 * Manages pooled water effects around the player. Splash visual effects come from one pool and
 * return to it once their systems sleep, and decal pools are made lazily per prefab. Registered FX
 * instances are tracked by hash in a managed dictionary and two persistent native hash maps, which
 * CalculateFXVisibilityJob updates by camera distance, flagging each flip in the change map. Once
 * Start registers it, UpdateManager calls BatchUpdate on its sliced schedule. BatchUpdate ages and
 * reclaims splashes, then calls UpdateDecals unless water quality is 0 or the maps are
 * unallocated, and OnDestroy deregisters the manager before freeing the maps.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Scripts;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.VFX;
using Debug = System.Diagnostics.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Responsible for spawning and despawning WaterFX objects while the player is fishing.
/// </summary>
public sealed partial class WaterFXManager : MonoBehaviour, IBatchUpdate
{
    [SerializeField] private UpdateManager.UpdateMode _updateMode = UpdateManager.UpdateMode.Always;
    
    [SerializeField] private Obvious.Soap.IntVariable _waterQuality;
    [SerializeField] private Transform _playerCameraTransform;
    [SerializeField] private VisualEffect _splashPrefab;
    
    /// <summary>
    /// Splashes farther than this from the player camera transform are skipped; with the default of
    /// 20, one at 25 units is dropped.
    /// </summary>
    public float MaxSpawnDistanceFromCamera = 20;

    /// <summary>
    /// Seconds a splash ages before it is tested for finishing, so a splash whose systems are not
    /// awake yet is not reclaimed at once.
    /// </summary>
    private const float VFX_DISABLE_DELAY = 0.2f;

    /// <summary>
    /// Every Awake overwrites this, so the last instance to wake wins; it is null before any Awake.
    /// </summary>
    private static WaterFXManager _instance;
    private Camera _camera;

    private Pool<VisualEffect> _splashPool;
    /// <summary>
    /// Each splash is paired with its age in seconds.
    /// </summary>
    private List<(VisualEffect splash, float timer)> _activeSplashes;

    private Dictionary<int, Pool<WaterDecal>> _decalPools;
    
    // Used for visibility checks
    private Dictionary<int, WaterFXInstance> _fxInstances;
    /// <summary>
    /// Both maps share the keys of _fxInstances; the visibility map holds current visibility and
    /// the change map flags flips.
    /// </summary>
    private NativeHashMap<int, bool> _visibilityMap;
    private NativeHashMap<int, bool> _changeMap;
    
    
    
    public static WaterFXManager GetInstance() => _instance;

    /// <summary>
    /// Only _camera changes here; the transform chosen in Start stays as it is.
    /// </summary>
    public void SetCamera(Camera camera) { _camera = camera; }
    
    #region Instance Registration
    public void AddFXInstance(int hash, WaterFXInstance instance)
    {
        // Before Awake or after Dispose the maps are unallocated, and registration is ignored.
        if (!_changeMap.IsCreated || !_visibilityMap.IsCreated)
            return;
        
        // A duplicate hash makes Dictionary.Add throw before the native maps are touched.
        _fxInstances.Add(hash, instance);
        _visibilityMap.Add(hash, false);
        _changeMap.Add(hash, false);
    }
    
    public void RemoveFXInstance(int id)
    {
        if (!_changeMap.IsCreated || !_visibilityMap.IsCreated)
            return;
        
        _fxInstances.Remove(id);
        _visibilityMap.Remove(id);
        _changeMap.Remove(id);
    }
    #endregion

    #region Initialization
    private void Awake()
    {
        _instance = this;
        _camera = Camera.main;
        
        // The order matters: InitializeNativeCollections reads _fxInstances.Count, so the
        // collections must exist first.
        InitializePools();
        InitializeCollections();
        InitializeNativeCollections();
    }

    private void InitializePools()
    {
        _splashPool = Pool<VisualEffect>.CreateInstance(_splashPrefab, 2, null, "Splash pool");
    }

    private void InitializeCollections()
    {
        _activeSplashes = new List<(VisualEffect, float)>();
        _decalPools = new Dictionary<int, Pool<WaterDecal>>();
        _fxInstances = new Dictionary<int, WaterFXInstance>();
    }

    private void InitializeNativeCollections()
    {
        // The starting capacity is 0 because the dictionary was just created, and the maps grow as
        // instances are added. Persistent allocations have to be freed by hand, which Dispose
        // does.
        _visibilityMap = new NativeHashMap<int, bool>(_fxInstances.Count, Allocator.Persistent);
        _changeMap = new NativeHashMap<int, bool>(_fxInstances.Count, Allocator.Persistent);
    }
    #endregion

    #region Starting and Disposing
    private void Start()
    {
        // Falls back to the camera found in Awake.
        if (_playerCameraTransform == null)
            _playerCameraTransform = _camera.transform;
        UpdateManager.RegisterSlicedUpdate(this, _updateMode);
    }

    private void OnDestroy()
    {
        // Deregistered before disposal so that no further BatchUpdate call reaches the freed maps.
        UpdateManager.DeregisterSlicedUpdate(this);
        Dispose();
    }

    private void Dispose()
    {
        _visibilityMap.Dispose();
        _changeMap.Dispose();
    }
    #endregion

    #region Updating
    public void BatchUpdate()
    {
        UpdateSplashes();
        
        //Skip visibility check if all WaterFX are off or the visibility maps are not allocated
        if (_waterQuality.Value == 0 || !_changeMap.IsCreated || !_visibilityMap.IsCreated) 
            return;
        
        UpdateDecals();
    }

    private void UpdateSplashes()
    {
        if (_activeSplashes == null)
            return;
        
        // Walks backward so that RemoveAt does not shift entries that have not been visited yet.
        for (int i = _activeSplashes.Count - 1; i >= 0; i--)
        {
            if (_activeSplashes[i].timer < VFX_DISABLE_DELAY)
            {
                // The tuple is a copy, so it is written back whole; at 60 fps the delay passes
                // after about 12 frames.
                _activeSplashes[i] = (_activeSplashes[i].splash, (_activeSplashes[i].timer + Time.deltaTime));
                continue;
            }
            
            // Returned to the pool only when no system is awake; otherwise it is checked again on
            // the next update.
            if (_activeSplashes[i].splash.HasAnySystemAwake() == false)
            {
                _splashPool.Reclaim(_activeSplashes[i].splash);
                _activeSplashes.RemoveAt(i);
            }
        }
    }
    #endregion

    #region Pooled Effects
    public Pool<WaterDecal> GetPool(WaterDecal decalPrefab)
    {
        // Pools are keyed by the prefab's hash code, so each prefab gets one pool, made on first
        // request; the third new prefab's pool is named "Water decal pool 3".
        int hash = decalPrefab.GetHashCode();

        if (!_decalPools.ContainsKey(hash))
        {
            _decalPools.Add(hash, Pool<WaterDecal>.CreateInstance(decalPrefab, 2, null, $"Water decal pool {_decalPools.Count + 1}"));
        }
        
        return _decalPools[hash];
    }

    public void CreateSplash(Vector3 position, float scaleMultiplier)
    {
        if (Vector3.Distance(position, _playerCameraTransform.position) > MaxSpawnDistanceFromCamera)
            return;
        
        var splash = _splashPool.GetInstance();

        // The age starts at 0 and UpdateSplashes advances it.
        _activeSplashes.Add((splash, 0));

        splash.transform.position = position;
        // Rotation is reset and scale is made uniform from the multiplier; a multiplier of 2 gives
        // (2, 2, 2).
        splash.transform.rotation = Quaternion.identity;
        splash.transform.localScale = Vector3.one * scaleMultiplier;
        splash.gameObject.SetActive(true);
    }
    #endregion
    
    //A burst-compiled job that runs once for each FX instance and re-calculates its culling state
    #region Visibility Check Job (Burst-Compiled)
    [BurstCompile(CompileSynchronously = true)]
    internal struct CalculateFXVisibilityJob : IJobFor
    {
        /// <summary>
        /// Positions and Hashes are parallel arrays: index i in one matches index i in the other.
        /// </summary>
        [ReadOnly] public NativeArray<float3> Positions;
        [ReadOnly] public NativeArray<int> Hashes;
        
        [ReadOnly] public float3 CameraPosition;

        [ReadOnly] public float CullingDistance;

        /// <summary>
        /// Set to true only when the visibility flips; this job never writes false to it.
        /// </summary>
        [WriteOnly] public NativeHashMap<int, bool> ChangeMap;
        public NativeHashMap<int, bool> VisibilityMap;
        
        /// <summary>
        /// Runs once per index. With a culling distance of 20, a visible FX at 25 turns invisible
        /// and is flagged, while one at exactly 20 stays visible.
        /// </summary>
        public void Execute(int i)
        {
            float distance = math.distance(CameraPosition, Positions[i]);
            int hash = Hashes[i];
            
            //Currently Visible
            if (VisibilityMap[hash])
            {
                //And shouldn't be
                if (distance > CullingDistance)
                {
                    VisibilityMap[hash] = false;
                    ChangeMap[hash] = true;
                }
            }
            //Currently Invisible
            else
            {
                //And Should be
                if (distance <= CullingDistance)
                {
                    VisibilityMap[hash] = true;
                    ChangeMap[hash] = true;
                }
            }
        }
    }
    #endregion
}

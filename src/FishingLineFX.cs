/*
 * Spawns fading water decals where a fishing line crosses the water, and a splash when the lure
 * lands. Equipping a set calls Activate, which registers with the FX manager, takes a decal pool
 * and caches the rod tip, lure and floater. Unequipping or destroying the gear calls Deactivate,
 * which undoes the subscriptions and drops those references. Each batch update raycasts from rod
 * tip toward lure, moves here, and spawns decals at intervals.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.VFX;
using UnityEngine.Rendering.HighDefinition;
using UnityWaterTools;
using Random = UnityEngine.Random;

public class FishingLineFX : WaterFXInstance, IBatchUpdate
{

    private struct DecalInstanceData
    {
        public WaterDecal Decal;
        public float StartTime;
        public float StartAmplitude;
    }

    [SerializeField, Range(0.01f, 1)] private float _intersectionPointSize = 0.1f;

    private const float INTERVAL = 0.05f;
    [Header("References")]
    [SerializeField] PlayerFishingGearController _gearController;
    [SerializeField] WaterDecal _decalPrefab;
    [SerializeField] VisualEffect _splashPrefab;
    private FishingSetController _fishingSetController;
    private WaterFloater _waterFloater;

    [SerializeField] Color _intersectionPointColor = Color.purple;
    [SerializeField] Color _lineColor = Color.red;
    [SerializeField] Color _halfLineColor = Color.blue;

    private Transform _rodEnd, _lineEnd;
    private LayerMask _layerMask;
    private Vector3 _intersectionPoint;
    private Vector3 _rayDirection;
    private float _time;
    System.Collections.Generic.List<DecalInstanceData> _activeDecals;


    [Header("Debug")]
    [SerializeField] bool _drawIntersectionPoint;
    [SerializeField] bool _drawLine;
    [SerializeField] bool _drawHalfLine;

    void Start()
    {
        if (_gearController != null)
        {
            _gearController.OnFishingSetEquiped += Activate;
            _gearController.OnFishingSetUnequip += Deactivate;
        }

        // Built once; Water is the only layer the raycast can hit.
        _layerMask = LayerMask.GetMask(new[] { "Water" });

        _activeDecals = new System.Collections.Generic.List<DecalInstanceData>();
    }

    public void Activate(FishingSetController fishingSetController)
    {
        Init();
        _pool = _manager.GetPool(_decalPrefab);

        _fishingSetController = fishingSetController;
        // A lure without a WaterFloater leaves _waterFloater null, which turns off both splashes
        // and decal spawning.
        _waterFloater = _fishingSetController.AttachedLure.GetComponent<WaterFloater>();
        if (_waterFloater != null)
            _waterFloater.OnWaterEnter += ActivateSplash;

        _rodEnd = _fishingSetController.AttachedRod.RodTipBone.transform;
        _lineEnd = _fishingSetController.AttachedLure.transform;

        // Lets the set's destruction end the binding even without an unequip event.
        _fishingSetController.OnGearDestroyed += Deactivate;
    }

    protected override void Deactivate()
    {
        base.Deactivate();

        if (_waterFloater != null)
            _waterFloater.OnWaterEnter -= ActivateSplash;

        _waterFloater = null;
        if (_fishingSetController != null)
            _fishingSetController.OnGearDestroyed -= Deactivate;

        _rodEnd = null;
        _lineEnd = null;

    }

    protected override void OnDestroy()
    {
        if (_gearController != null)
        {
            _gearController.OnFishingSetEquiped -= Activate;
            _gearController.OnFishingSetUnequip -= Deactivate;
        }
        // Clears the floater and set subscriptions and the manager entry; base.OnDestroy then
        // deregisters the sliced update.
        Deactivate();
        base.OnDestroy();
    }
    public void ActivateSplash(bool inWater)
    {
        if (inWater)
        {
            // Line splashes use a fixed size of 1, unlike fish splashes scaled by mass.
            _manager.CreateSplash(
                _waterFloater.transform.position,
                1
            );
        }
    }

    public override void BatchUpdate()
    {
        CalculateLineWaterIntersection();
        // Decals spawn at transform.position, so moving here places them on the line's water
        // crossing.
        transform.position = _intersectionPoint;
        UpdateFX();
    }

    private void CalculateLineWaterIntersection()
    {
        // Before Activate or after Deactivate the ends are null; then, as on a miss within the
        // manager's spawn distance, the previous intersection point is kept.
        if (_lineEnd == null || _rodEnd == null) return;
        _rayDirection = (_lineEnd.position - _rodEnd.position).normalized;
        if (Physics.Raycast(_rodEnd.position, _rayDirection, out var hit, _manager.MaxSpawnDistanceFromCamera, _layerMask))
        {
            // With a normalized direction this draws only a one-unit segment in the Scene view.
            Debug.DrawRay(_rodEnd.position, _rayDirection);
            _intersectionPoint = hit.point;
        }
    }

    public override void UpdateFX()
    {
        //Update active decals
        if (_activeDecals != null && _activeDecals.Count > 0)
        {
            float normalizedTime = 0f;
            // Walks backward so RemoveAt does not shift unvisited entries.
            for (int i = _activeDecals.Count - 1; i >= 0; --i)
            {
                normalizedTime = Mathf.Clamp01((Time.realtimeSinceStartup - _activeDecals[i].StartTime) * _decalDecaySpeed);
                if (normalizedTime >= 1f)
                {
                    _pool.Reclaim(_activeDecals[i].Decal);
                    _activeDecals.RemoveAt(i);
                    continue;
                }
                _activeDecals[i].Decal.amplitude = (1f - normalizedTime) * _activeDecals[i].StartAmplitude;
                // Scale grows to half size, e.g. time 0.5 gives 0.25, starting from 0 rather than
                // FishFX's 0.1.
                _activeDecals[i].Decal.transform.localScale = new Vector3(normalizedTime * .5f, 1, normalizedTime * .5f);
            }
        }
        //Don't instance decals in every frame but in intervals
        _time += Time.deltaTime;
        // Spawning needs equipped gear, a floater in the water, visibility, the 0.05 s interval
        // and line tension of at least 0.1; the timer keeps running while gated.
        if (_gearController == null || _waterFloater == null ||
            _time < INTERVAL || !IsVisible || !_waterFloater.InWater ||
            _gearController.LineTension < 0.1f) return;
        _time = 0f;

        //Instance Decal
        WaterDecal decal = _pool.GetInstance();
        decal.amplitude = _decalAmplitude;
        decal.transform.position = transform.position;
        decal.transform.rotation = Quaternion.identity;
        decal.transform.localScale = Vector3.zero;
        decal.gameObject.SetActive(true);

        // Unlike fish decals, start amplitude does not depend on depth.
        _activeDecals.Add(new DecalInstanceData()
        {
            Decal = decal,
            StartTime = Time.realtimeSinceStartup,
            StartAmplitude = _decalAmplitude
        });
    }
}

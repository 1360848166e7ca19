/*
 * Distance-culls the fish zones under this object for a scene-wide singleton, checking a few zones
 * per frame in round-robin order. RegenerateWaypoints pushes density, masks, the preset and a
 * back-reference to every child zone. A zone stays active while any distance source is within
 * cullDistance of its edge.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obvious.Soap;
using UFS3.Management;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using Debug = UnityEngine.Debug;
using LayerMask = UnityEngine.LayerMask;

public class FishSystemManager : SceneSingleton<FishSystemManager>
{
    public FishController fishControllerPrefab;
    public FishOnMapPreset FishPreset;

    [SerializeField] private float cullDistance = 70;

    [SerializeField]
    private WaterSurface _WaterSurface = null;
    [SerializeField] private int _zonePerFrame = 3;
    
    public ScriptableListGameObject distanceSourceObjects;
    private List<FishZoneObject> zoneObjects;
    private Camera mainCamera;

    public LayerMask terrainMask;
    public LayerMask objectMask;
    public float fishDensity;
    public void RegenerateWaypoints()
    {
        var waypoints = GetComponentsInChildren<FishZoneObject>();
        foreach (var waypoint in waypoints)
        {
            // Capacity grows with zone radius: a density of 0.5 and a radius of 10 give 5 fish.
            waypoint.maxFishes = Mathf.RoundToInt(fishDensity * waypoint.radius);
            waypoint.fishSystemManager = this;
            waypoint.fishPreset = FishPreset;
            waypoint.terrainMask = terrainMask;
            waypoint.objectMask = objectMask;
        }
    }

    private void Start()
    {
        zoneObjects = GetComponentsInChildren<FishZoneObject>().ToList();
    }

    private Stopwatch stopwatch;

    private int _currentZoneID;
    void Update()
    {
        if (zoneObjects.Count == 0)
        {
            return;
        }

        if (distanceSourceObjects.Count == 0)
        {
            return;
        }

        // Checks _zonePerFrame zones per frame and wraps the index. With 3 per frame and 10 zones,
        // a full pass ends in the fourth frame.
        var count = _zonePerFrame;
        while (count > 0)
        {
            var zoneObject = zoneObjects[_currentZoneID];
            CalculateZoneObjectCullDistance(zoneObject);
            count--;
            _currentZoneID++;
            if (_currentZoneID >= zoneObjects.Count)
            {
                _currentZoneID = 0;
            }
        }
    }

    /// <summary>
    /// Cull runs once per source until a source is close enough, and the loop then stops with the
    /// zone shown. A zone ends culled only if every source is too far. With radius 20, a distance
    /// of 85 gives 65, which is not above 70, so the zone stays shown.
    /// </summary>
    private void CalculateZoneObjectCullDistance(FishZoneObject zoneObject)
    {
        foreach (var distanceSourceObject in distanceSourceObjects)
        {
            var distanceToZone = Vector3.Distance(distanceSourceObject.transform.position, zoneObject.transform.position);
            
            bool isTooFar = distanceToZone - zoneObject.radius > cullDistance;
            zoneObject.Cull(isTooFar);
            if (!isTooFar)
                return;
        }
    }
    
}

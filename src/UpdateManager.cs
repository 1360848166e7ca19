/*
 * Time-slices per-frame work: objects registered in bucket A or B get BatchUpdate on alternating
 * frames, those registered as Always sit in both sets and run every frame, and fixed-update
 * objects all run every physics step. The single instance is created on first registration and
 * survives scene loads.
 */
using System.Collections.Generic;

using UnityEngine;

public class UpdateManager : MonoBehaviour
{
    public enum UpdateMode
    {
        BucketA,
        BucketB,
        Always,
        /// <summary>
        /// Mode1 and Mode2 are aliases with the same values as BucketA and BucketB.
        /// </summary>
        Mode1 = BucketA,
        Mode2 = BucketB,
    }

    public static UpdateManager Instance { get; private set; }

    private readonly HashSet<IBatchUpdate> _slicedUpdateBehavioursBucketA = new HashSet<IBatchUpdate>();
    private readonly HashSet<IBatchUpdate> _slicedUpdateBehavioursBucketB = new HashSet<IBatchUpdate>();
    private readonly HashSet<IBatchFixedUpdate> _slicedFixedUpdateBehaviours = new HashSet<IBatchFixedUpdate>();

    private bool _isCurrentBucketA = false;

    public static void RegisterSlicedUpdate(IBatchUpdate slicedUpdateBehaviour, UpdateMode updateMode)
    {
        if (Instance == null)
            new GameObject("UpdateManager", typeof(UpdateManager));

        if (updateMode == UpdateMode.Always)
        {
            Instance._slicedUpdateBehavioursBucketA.Add(slicedUpdateBehaviour);
            Instance._slicedUpdateBehavioursBucketB.Add(slicedUpdateBehaviour);
            return;
        }

        var possibleListeners = updateMode == UpdateMode.BucketA ? Instance._slicedUpdateBehavioursBucketA : Instance._slicedUpdateBehavioursBucketB;
        // HashSet ignores duplicates, so registering the same object twice adds nothing.
        possibleListeners.Add(slicedUpdateBehaviour);
    }

    public static void DeregisterSlicedUpdate(IBatchUpdate slicedUpdateBehaviour)
    {
        // Removes from both sets, which covers any mode and does nothing for an object that was
        // not registered.
        Instance._slicedUpdateBehavioursBucketA.Remove(slicedUpdateBehaviour);
        Instance._slicedUpdateBehavioursBucketB.Remove(slicedUpdateBehaviour);
    }

    public static void RegisterSlicedFixedUpdate(IBatchFixedUpdate slicedUpdateBehaviour)
    {
        if (Instance == null)
            new GameObject("UpdateManager", typeof(UpdateManager));

        Instance._slicedFixedUpdateBehaviours.Add(slicedUpdateBehaviour);
    }

    public static void DeregisterSlicedFixedUpdate(IBatchFixedUpdate slicedUpdateBehaviour)
    {
            Instance._slicedFixedUpdateBehaviours.Remove(slicedUpdateBehaviour);
    }

    private void Awake()
    {
        if (Instance != null)
        {
            // Any later manager is destroyed at once, so only the first one stays.
            DestroyImmediate(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Update()
    {
        var relevantSet = _isCurrentBucketA ? _slicedUpdateBehavioursBucketA : _slicedUpdateBehavioursBucketB;

        // Changing the set being walked from inside BatchUpdate makes the HashSet enumerator
        // throw.
        foreach (var behaviour in relevantSet)
        {
            behaviour.BatchUpdate();
        }

        // The flag starts false, so the first frame runs bucket B.
        _isCurrentBucketA = !_isCurrentBucketA;
    }

    private void FixedUpdate()
    {
        foreach (var behaviour in _slicedFixedUpdateBehaviours)
        {
            behaviour.BatchFixedUpdate();
        }
    }
}

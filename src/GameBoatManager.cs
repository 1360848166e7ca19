/*
 * Places the player boat at a parking or spawn point and switches its input mode. A spawn moves
 * the transform and activates the boat, zeroes throttle, steering and bow thrusters, then moves
 * the Rigidbody to the same pose and clears its velocities, so the physics body starts at rest.
 * The overload taking a spawn object first tests that object's BoxCollider against
 * collisionDetectLayer. When anything overlaps, it raises onParkingOccupied instead of spawning.
 * ResetBoat either zeroes all inputs and turns automatic input off, or turns automatic input back
 * on.
 */
using Obvious.Soap;
using UFS3.Management;
using UnityEngine;

public class GameBoatManager : Singleton<GameBoatManager> {
    #region Public Variables

    public GameObjectVariable BoatParking;

    #endregion Public Variables

    #region Private Variables

    [SerializeField] private Transform _Boat;

    [SerializeField] private Transform _Input;

    [SerializeField] private BoatController _AdvancedShip;
    [SerializeField] private LayerMask collisionDetectLayer;
    [SerializeField] private ScriptableEventNoParam onParkingOccupied;

    #endregion Private Variables

    #region Public Methodes

    /// <summary>
    /// Passing true only re-enables automatic input and leaves the current throttle, steering and
    /// thruster values untouched.
    /// </summary>
    public void ResetBoat(bool reset) {
        if (!reset) {
            _AdvancedShip.InputThrottle(0);
            _AdvancedShip.InputSterring(0);
            _AdvancedShip.BowThrusters(0);
            _AdvancedShip.AutoSetInput(false);
        }
        else {
            _AdvancedShip.AutoSetInput(true);
        }
    }
    public void ActivateBoat() {
    }

    /// <summary>
    /// Reads the pose from BoatParking's current GameObject; clearing both velocities drops any
    /// momentum the boat had before the respawn.
    /// </summary>
    public void SpawnBoat() {
        _Boat.position = BoatParking.Value.transform.position;
        _Boat.rotation = BoatParking.Value.transform.rotation;
        _Boat.gameObject.SetActive(true);
        _AdvancedShip.InputThrottle(0);
        _AdvancedShip.InputSterring(0);
        _AdvancedShip.BowThrusters(0);
        var rb = _Boat.GetComponent<Rigidbody>();
        rb.MoveRotation(BoatParking.Value.transform.rotation);
        rb.MovePosition(BoatParking.Value.transform.position);
        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }

    public void SpawnBoat(GameObject boatSpawnPlace) {

        BoxCollider col = boatSpawnPlace.GetComponent<BoxCollider>();
        // A spawn object without a BoxCollider skips the occupancy test and spawns directly.
        if (col!=null&&IsColliderOverlapping(col)) {
            onParkingOccupied.Raise();
            return;
        }
        
        _Boat.position = boatSpawnPlace.transform.position;
        _Boat.rotation = boatSpawnPlace.transform.rotation;
        _Boat.gameObject.SetActive(true);
        _AdvancedShip.InputThrottle(0);
        _AdvancedShip.InputSterring(0);
        _AdvancedShip.BowThrusters(0);
        var rb = _Boat.GetComponent<Rigidbody>();
        rb.MoveRotation(boatSpawnPlace.transform.rotation);
        rb.MovePosition(boatSpawnPlace.transform.position);
        rb.linearVelocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
    }

    private bool IsColliderOverlapping(BoxCollider overlapCollider) {
        // Rebuilds the collider's box in world space: the center through TransformPoint, and the
        // orientation from the transform's rotation.
        Vector3 overlapCenter = overlapCollider.transform.TransformPoint(overlapCollider.center);
        // Half extents in world units, e.g. a size of (4, 2, 10) at scale 1 gives (2, 1, 5).
        Vector3 overlapHalfExtents = Vector3.Scale(overlapCollider.size, overlapCollider.transform.lossyScale) * 0.5f;
        Quaternion overlapOrientation = overlapCollider.transform.rotation;
        // Trigger colliders are ignored, so only solid colliders on collisionDetectLayer count as
        // occupying the spot.
        return Physics.OverlapBox(overlapCenter, overlapHalfExtents, overlapOrientation, collisionDetectLayer, QueryTriggerInteraction.Ignore).Length>0;
    }



    #endregion Public Methodes
}

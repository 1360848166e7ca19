/*
 * Steers a rigidbody fish toward a target point from per-state update handlers (seek, lure eating,
 * fight), which an outside caller invokes each frame. Each handler first pushes the body with the
 * velocity computed on the previous call, then checks arrival, recomputes velocity and heading,
 * and, depending on the state, raycasts for obstacles and looks for a lure. The target, the
 * velocity, the chased lure and isTargetReached are shared by all of these steps. Obstacle and
 * terrain hits and collisions move or clear the target. Lure detection sets the target to an
 * acceptable lure that the fish can see.
 */
using System;
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class FishAI : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler so that it can be invoked without a null check.
    /// </summary>
    public event Action OnDestinationReached = () => { };

    public Transform anchor;

    public float WaitTime = 1.0f;

    // events

    public Action<Rigidbody> OnLureTargetReached;
    [SerializeField] private LayerMask lureCheckLayerMask;
    [SerializeField] private LayerMask obstacleLayerMask;
    public ScriptableEventNoParam onLureIsTooLargeForFish;


    [SerializeField] private FishZoneObject fishZone;
    public FishData fishData;
    public float length;
    private bool isLure = false;

    private Rigidbody _rbody;
    private WaterBody _waterBody;
    private int _terrainLayerMaskId;
    private int _fishLayerMaskId;
    private int _lureLayerMaskId;
    private LayerMask _layerCollisionMask;

    #region ai behaviours

    private Vector3 _moveDirection;
    private Vector3 _moveTargetPosition;
    private Vector3 _velocity;

    public Lure lure;
    private float distanceToTarget;
    private float _CheckLureCooldown = 2.5f;
    private float _CheckLureTime;
    private RaycastHit[] rayHits = new RaycastHit[1];

    public FishZoneObject FishZone
    {
        set { fishZone = value; }
    }

    /// <summary>
    /// Starts true so that a new fish counts as idle until a target is given.
    /// </summary>
    public bool isTargetReached { get; private set; } = true;


    #endregion

    /// <summary>
    /// A fresh random value on every read, between 20% and 100% of areaDistance. An areaDistance of
    /// 10 gives 2 to 10.
    /// </summary>
    private float _getAreaDistance => UnityEngine.Random.Range(fishData.areaDistance * 0.2f, fishData.areaDistance);

    private void Awake()
    {
        _rbody = GetComponent<Rigidbody>();
        _waterBody = GetComponent<WaterBody>();
        _terrainLayerMaskId = LayerMask.NameToLayer("Terrain");
        _fishLayerMaskId = LayerMask.NameToLayer("Fish");
        _lureLayerMaskId = LayerMask.NameToLayer("Lure");

        _layerCollisionMask = LayerMask.GetMask("Terrain", "Fish", "Lure");
    }

    #region handlers

    /// <summary>
    /// Unlike SetMoveToTargetPosition, this leaves isTargetReached unchanged.
    /// </summary>
    public void SetMovePosition(Vector3 position)
    {
        _moveTargetPosition = position;
    }

    public void SetMoveToTargetPosition(Vector3 position)
    {
        isTargetReached = false;
        _moveTargetPosition = position;
    }

    public void SetLure(Lure lure)
    {
        this.lure = lure;
    }

    public void SetRandomizedMoveToTargetPosition(Vector3 originPosition)
    {
        isTargetReached = false;

        // The height is then held within 2 units of the fish and no higher than -0.5. For example,
        // a fish at y = -1 with a candidate y of 3 is clamped to 1, then to -0.5.
        _moveTargetPosition = originPosition + Random.onUnitSphere * _getAreaDistance;
        var newYPos = Mathf.Clamp(_moveTargetPosition.y, transform.position.y - 2, transform.position.y + 2);
        _moveTargetPosition.y = Mathf.Clamp(newYPos, float.NegativeInfinity, -0.5f);
    }

    public void SeekUpdateHandler(float multiply = 1)
    {
        _rbody.AddForce(_velocity, ForceMode.Acceleration);
        // While a lure is chased, the arrival radius is 0.15 instead of 0.1.
        TargetReachUpdate(lure ? 0.15f : 0.1f);
        CalculateFishMovement(multiply);
        CheckRaycastForAction();
        LureDetectHandler();
    }

    public void LureEatUpdateHandler(float multiply = 1)
    {
        _rbody.AddForce(_velocity, ForceMode.Acceleration);
        TargetReachUpdate();
        CalculateFishMovement(multiply);
        CheckRaycastForAction();
    }

    public void FightUpdateHandler(float multiply = 1)
    {
        _rbody.AddForce(_velocity, ForceMode.Acceleration);
        TargetReachUpdate();
        CalculateFishMovement(multiply);
    }

    #endregion

    /// <summary>
    /// Distance is measured from anchor, not from the fish root. On arrival the velocity is zeroed,
    /// so the next handler call applies no force until the velocity is computed again.
    /// </summary>
    private void TargetReachUpdate(float treshold = 0.1f)
    {
        distanceToTarget = Vector3.Distance(anchor.position, _moveTargetPosition);
        isTargetReached = distanceToTarget < treshold;

        if (isTargetReached)
        {
            _velocity = Vector3.zero;
        }
    }

    private void CalculateFishMovement(float speedMultiplier = 1)
    {
        _moveDirection = _moveTargetPosition - anchor.position;
        if (_rbody.linearVelocity != Vector3.zero)
        {
            var targetRotation = Quaternion.LookRotation(_rbody.linearVelocity, Vector3.up);
            // The turn rate is 5 times the multiplier, held between 5 and 10. A multiplier of 1
            // gives 5 and a multiplier of 3 gives 10.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * Mathf.Clamp(5.0f * speedMultiplier, 5f, 10f));
        }
        
        // Negative speeds are treated as zero.
        Vector3 velocity = _moveDirection.normalized * Mathf.Clamp(fishData.Speed, 0, float.PositiveInfinity);
        velocity *= speedMultiplier;
        // A faster target velocity is taken at once, and a slower one is eased in over time.
        // Speeding up is therefore instant, while slowing down is gradual.
        _velocity = _velocity.sqrMagnitude > velocity.sqrMagnitude
            ? Vector3.Slerp(_velocity, velocity, Time.deltaTime * 1.0f)
            : velocity;
    }

    private void CheckRaycastForAction()
    {
        // The ray length equals fishData.Speed and follows the current move direction.
        if (Physics.Raycast(anchor.position, _moveDirection, out var hit, fishData.Speed, _layerCollisionMask))
        {
            var layer = hit.collider.gameObject.layer;
            if (layer == _terrainLayerMaskId)
            {
                _velocity = Vector3.zero;
                isTargetReached = true;
                lure = null;
                SetCheckLureCooldown();
            }
            else if (layer == _fishLayerMaskId)
            {
                // Only a larger fish, judged by x scale, makes this fish flee. It gets a burst at
                // ten times its speed and a new target pushed out along the hit normal, kept at
                // its current height.
                if (hit.transform.localScale.x > transform.localScale.x)
                {
                    _velocity = _moveDirection.normalized * (fishData.Speed * 10.0f);
                    _moveTargetPosition = hit.point + hit.normal * _getAreaDistance;
                    _moveTargetPosition.y = transform.position.y;
                    lure = null;
                    SetCheckLureCooldown();
                }
            }
        }
    }

    public void ResetBehaviour()
    {
        lure = null;
        isTargetReached = false;
    }

    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.layer == _terrainLayerMaskId)
        {
            // While touching terrain, the target moves one unit along the contact normal on every
            // physics step, steering the fish off the surface.
            _moveTargetPosition += collision.contacts[0].normal.normalized;
        }

        if (!_waterBody.InWater && collision.gameObject.layer == _terrainLayerMaskId)
        {
            _rbody.AddForce(Vector3.up * 1.0f, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Looks only straight ahead, only after the cooldown, and only while no lure is being chased.
    /// A lure that is already hooked is ignored.
    /// </summary>
    private void LureDetectHandler()
    {
        if (Time.time < _CheckLureTime) return;

        if (lure) return;
        var maxDistance = fishData.EyeDetectionDistance;
        if (Physics.RaycastNonAlloc(transform.position, transform.forward, rayHits, maxDistance, lureCheckLayerMask) > 0)
        {
            if (rayHits[0].transform.TryGetComponent<Lure>(out var lure))
            {
                if (lure.IsFishConnected) return;

                bool isAccepted = false;
                // The size window is exclusive. A fish of length 50 accepts a lure whose size is
                // between 0.5 and 20.
                float maxLureSize = length * 0.40f;
                float minLureSize = length * 0.01f;
                if (lure.IsLure)
                {
                    isAccepted = fishData.CheckLure(lure.LureData.ID);
                }

                // If the object is both a lure and bait, the bait check decides.
                if (lure.IsBait)
                {
                    isAccepted = fishData.CheckBait(lure.BaitData.ID);
                }

                if ((lure.lureSize < maxLureSize && lure.lureSize > minLureSize) && isAccepted)
                {
                    this.lure = lure;
                    isTargetReached = false;
                    _moveTargetPosition = lure.transform.position;

                    Debug.Log(
                        $"Lure {lure.name} size: {lure.lureSize} detected by fish and accepted {gameObject.name} l: {length}");
                }
                else
                {
                    // Raised on any rejection, whether by size or by the type check.
                    onLureIsTooLargeForFish.Raise();

                    string lureStatus = lure.lureSize >= maxLureSize ? "large" : "small";

                    Debug.Log($"Lure {lure.name} is too {lureStatus} size: {lure.lureSize} for fish: {gameObject.name} l: {length}");
                }
            }
        }
    }

    /// <summary>
    /// Blocks lure detection for 2.5 seconds after an obstacle makes the fish drop its lure.
    /// </summary>
    private void SetCheckLureCooldown()
    {
        _CheckLureTime = Time.time + _CheckLureCooldown;
    }
}

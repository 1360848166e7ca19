/*
 * Drives one fish each physics step through the idle, patrol, eat, fight and catched states,
 * handing steering to the FishAI component and reading line tension from the attached fishing set.
 * Initialize builds the visual model from FishData, scales it from the weight-to-length curve and
 * passes the length, jaw anchor and data to the AI. A bite goes through AttachLure: it claims the
 * shared currentFightFishObject slot, locks the joint to the lure and switches the player FSM to
 * fight. Throw and the collect path undo this through DisconnectFromAttachment. Entering or
 * leaving water swaps gravity and damping on the rigidbody.
 */
using System;
using Cysharp.Threading.Tasks;
using Obvious.Soap;
using Sirenix.OdinInspector;
using SoapCustomVariable;
using UFS3;
using UFS3.Management;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class FishController : MonoBehaviourExtended, IBatchFixedUpdate
{
    public UpdateManager.UpdateMode UpdateMode = UpdateManager.UpdateMode.Always;

    /// <summary>
    /// Fight drains this in proportion to line tension and clamps it to 0..1;
    /// DisconnectFromAttachment resets it to 1. It lowers the sideways-run thresholds in fight and
    /// sets the pull strength while eating.
    /// </summary>
    public float stamina = 1f;

    public FishFSMReference fishState;

    /// <summary>
    /// While set, and while no lure is targeted, patrol steers toward this point instead of
    /// wandering.
    /// </summary>
    public Vector3? followPosition;

    [OwnComponent] private FishAI _AI;

    [SerializeField] private FloatVariable fightMoveSpeed;

    private FishModelBindings _FishModelBindings;

    private FishZoneObject _fishZoneObject;

    [SerializeField] private FSMVariable playerFSM;

    private Vector3 _currentDirection;

    [SerializeField] private float mass = 10;
    public float Mass => mass;

    public Vector3 Velocity => rbody.linearVelocity;

    public FishData FishData => fishData;

    public Transform JawAnchor => _FishModelBindings.Jaw;
    
    /// <summary>
    /// Distance moved between two consecutive eat or fight steps, so it is per physics step, not
    /// per second.
    /// </summary>
    public float moveSpeed { get; private set; }
    private ConfigurableJoint joint;

    [OwnComponent] private WaterBody waterBody;

    [OwnComponent] private Rigidbody rbody;

    [SerializeField] public GameObjectVariable currentFightFishObject;

    [SerializeField] private GameObjectVariable playerGameObject;
    public bool inWater => waterBody.InWater;

    private bool _isFightMode;
    public bool isFightMode => _isFightMode;

    [SerializeField] private ScriptableEventNoParam onGearDamaged;
    [SerializeField] private ScriptableEventFishData onFishCatch;
    [SerializeField] private ScriptableEventFishData onFishRelease;
    [SerializeField] private ScriptableEventFishData onFishCollect;
    private FishData fishData;
    private GameObject model;
    private Vector3 _startPosition;

    [SerializeField] Lure connectedLure;
    [SerializeField] FishingSetController connectedFishingSet;
    private Animator _animator;
    private static readonly int MoveSpeedHash = Animator.StringToHash("Move");
    private Vector3 _lastPosition;
    private Vector3 _moveDirection;
    private float lastTimeChangeRotation = 0;
    private float length;
    private Vector3 _anchor;
    private bool _isThrown;

    /// <summary>
    /// Must run before the fish is used, because StateHandler and AttachLure read the model
    /// bindings, joint and data set here. The scale is length * 1.73 on every axis: if the curve
    /// gives 0.4 at this mass, the scale is 0.692. The handler that Awake queues on
    /// onPostInitialization then sends the AI toward a randomized point around the start position.
    /// </summary>
    public void Initialize(FishData fishData, FishZoneObject fishZone, float mass)
    {
        this.fishData = fishData;
        this.fishData.Weight = mass;
        _fishZoneObject = fishZone;
        this.mass = mass;
        // LWR keys have weight as time and length as value, so this looks up the length for this
        // mass.
        length = fishData.LWR.Evaluate(mass);
        float scaleModifier = length * 1.73f;

        model = Instantiate(fishData.GetModel(), transform);
        _FishModelBindings = model.GetComponent<FishModelBindings>();
        model.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
        gameObject.name = fishData.name + " " + mass + "kg";
        model.transform.localPosition = Vector3.zero;

        _FishModelBindings.TailSetEnable(false);

        _AI.length = length;

        _AI.anchor = JawAnchor;
        _AI.fishData = fishData;
        rbody = GetComponent<Rigidbody>();
        joint = GetComponentInChildren<ConfigurableJoint>();
        rbody.mass = mass;

        onPostInitialization?.Invoke();
    }

    /// <summary>
    /// Swaps species and weight on a fish that already has a model. Only idle and patrol are
    /// allowed, because the other states hold a lure, a joint or a fight. Unlike Initialize, it
    /// does not raise onPostInitialization, so the AI keeps its current target.
    /// </summary>
    public void Reinitialize(FishData fishData, float mass)
    {
        if (model == null)
        {
            throw new InvalidOperationException("Fish was not initialized before. Call Initialize() first.");
        }

        if (fishState.Value != FishState.idle && fishState.Value != FishState.patrol)
        {
            throw new InvalidOperationException($"It is not safe to reinitialize a fish in state {fishState.Value}");
        }

        this.fishData = fishData;
        this.fishData.Weight = mass;
        this.mass = mass;
        length = fishData.LWR.Evaluate(mass);
        float scaleModifier = length * 1.73f;

        if (model != null)
        {
            Destroy(model.gameObject);
            model = null;
            _FishModelBindings = null;
        }

        model = Instantiate(fishData.GetModel(), transform);
        _FishModelBindings = model.GetComponent<FishModelBindings>();
        model.transform.localScale = new Vector3(scaleModifier, scaleModifier, scaleModifier);
        gameObject.name = fishData.name + " " + mass + "kg";
        model.transform.localPosition = Vector3.zero;

        _FishModelBindings.TailSetEnable(false);

        _AI.length = length;

        _AI.anchor = JawAnchor;
        _AI.fishData = fishData;
        rbody = GetComponent<Rigidbody>();
        joint = GetComponentInChildren<ConfigurableJoint>();
        rbody.mass = mass;
    }

    private bool IsConnectedToJoint => joint != null;

    /// <summary>
    /// Starts with an empty delegate, so Initialize can raise it even when no handler has been
    /// added.
    /// </summary>
    private event Action onPostInitialization = delegate { };

    private void Awake()
    {
        base.Awake();
        waterBody.OnWaterChangeState += OnWaterEnterExit;
        fishState.OnValueChanged += FishStateOnOnValueChanged;
        // This recorded position is the centre for every randomized patrol target picked later.
        _startPosition = transform.position;
        onPostInitialization += () => { _AI.SetRandomizedMoveToTargetPosition(_startPosition); };
    }

    private void Start()
    {
        // Applies the water or air physics settings for the starting state, rather than waiting
        // for a change event from waterBody.
        OnWaterEnterExit(waterBody.InWater);
    }

    public void BatchFixedUpdate()
    {
    }

    private void FixedUpdate()
    {
        StateHandler();
    }
    

    private float rngRotateTime => Time.time + UnityEngine.Random.Range(1f, 2.5f);

    public void BatchUpdate()
    {
    }

    void OnEnable()
    {
        // The registration here and the deregistration in OnDisable must stay paired.
        // BatchFixedUpdate is empty, so the state logic runs from FixedUpdate.
        UpdateManager.RegisterSlicedFixedUpdate(this);
        currentFightFishObject.OnValueChanged += CurrentFightFishObject_OnValueChanged;
    }

    void OnDisable()
    {
        UpdateManager.DeregisterSlicedFixedUpdate(this);
        currentFightFishObject.OnValueChanged -= CurrentFightFishObject_OnValueChanged;
    }

    /// <summary>
    /// Entry actions for a new state. Leaving catched turns collisions back on. Entering idle sets
    /// a timer of 1 to 3 s, after which StateHandler switches to patrol. Entering catched stops all
    /// motion and collisions and turns off the automatic inertia tensor.
    /// </summary>
    private void FishStateOnOnValueChanged(FishState state)
    {
        if (fishState.PreviousValue == FishState.catched)
        {
            rbody.detectCollisions = true;
        }

        switch (state)
        {
            case FishState.idle:
                _stateTimer = Time.time + Random.Range(1f, 3f);
                break;
            case FishState.patrol:
                _AI.SetRandomizedMoveToTargetPosition(_startPosition);
                break;
            case FishState.catched:
                rbody.automaticInertiaTensor = false;
                rbody.detectCollisions = false;
                rbody.linearVelocity = Vector3.zero;
                rbody.angularVelocity = Vector3.zero;
                break;
        }
    }

    private float _stateTimer = 0;
    /// <summary>
    /// Runs once per FixedUpdate and acts on the current fishState. Several branches change
    /// fishState, which fires FishStateOnOnValueChanged at once; a return then skips the rest of
    /// the step.
    /// </summary>
    void StateHandler()
    {
        float linVel;
        switch (fishState.Value)
        {
            case FishState.idle:
                if (_stateTimer < Time.time)
                {
                    fishState.Value = FishState.patrol;
                }
                break;
            case FishState.patrol:
                linVel = rbody.linearVelocity.magnitude;
                _FishModelBindings.Animator.SetFloat(MoveSpeedHash, linVel);
                // With a lure targeted, the fish seeks at speed 3. It bites once the target is
                // reached and no fish holds the fight slot. It keeps chasing while the lure is in
                // water and free. Otherwise it drops the lure and goes back to wandering.
                if (_AI.lure)
                {
                    _AI.SeekUpdateHandler(3);
                    // While another fish holds the fight slot the bite waits, as AttachLure would
                    // refuse it.
                    if (_AI.isTargetReached && currentFightFishObject.Value == null)
                    {
                        _AI.lure.transform.position = JawAnchor.position;
                        AttachLure(_AI.lure.RBody);
                        fishState.Value = FishState.eat;
                        return;
                    }

                    _AI.SetMovePosition(_AI.lure.transform.position);

                    if (!_AI.lure.IsFishConnected && _AI.lure.isInWater)
                    {
                        return;
                    }

                    // Reached when another fish is already connected to the lure or the lure has
                    // left the water.
                    _AI.SetLure(null);
                    _AI.SetRandomizedMoveToTargetPosition(_startPosition);
                }
                else if (followPosition != null)
                {
                    var dist = Vector3.Distance(transform.position, followPosition.Value);
                    // The seek speed rises from 1 to 4 over the first 10 units of distance. At 5
                    // units, the clamp gives 0.5 and the speed is 2.5; at 10 units or more, it is
                    // 4.
                    var speed = Mathf.Lerp(1, 4, Mathf.Clamp01(dist / 10f));
                    _AI.SeekUpdateHandler(speed);
                    _AI.SetMovePosition((Vector3)followPosition);
                }
                else
                {
                    _AI.SeekUpdateHandler(1);
                    if (_AI.isTargetReached)
                    {
                        // About a 65% chance to rest in idle and a 35% chance to pick another
                        // wander point.
                        if (Random.Range(0f, 1f) > .35f)
                        {
                            fishState.Value = FishState.idle;
                        }
                        else
                        {
                            _AI.SetRandomizedMoveToTargetPosition(_startPosition);
                        }
                    }

                    // Out of water, a new randomized target is picked on every step until the fish
                    // is back in.
                    if (!waterBody.InWater)
                    {
                        _AI.SetRandomizedMoveToTargetPosition(_startPosition);
                    }
                }

                break;
            case FishState.eat:
                linVel = rbody.linearVelocity.magnitude;
                // Eat and fight do nothing until AttachToFishingSet has supplied a fishing set.
                if (!connectedFishingSet)
                {
                    break;
                }

                // The ratio is 1 minus tension over mass. With mass 10 and tension 2, it is 0.8,
                // which is below 0.9, so the fish starts fighting. In effect, a fight begins once
                // tension passes a tenth of the fish's mass.
                var normalizedTension = 1 - (connectedFishingSet.Tension / mass);
                _FishModelBindings.Animator.SetFloat(MoveSpeedHash, linVel);
                if (inWater)
                {
                    if (normalizedTension < 0.9f)
                    {
                        fishState.Value = FishState.fight;
                        return;
                    }
                    else
                    {
                        // The fish pulls at strength 3 while it has stamina and stops pulling when
                        // stamina is exhausted.
                        _AI.LureEatUpdateHandler(stamina > 0 ? 3 : 0);
                    }
                }
                else
                {
                    // Out of the water the fish aims ten units straight below itself so it heads
                    // back down.
                    _AI.SetMoveToTargetPosition(transform.position + Vector3.down * 10);
                }

                if (_AI.isTargetReached)
                {
                    _AI.SetRandomizedMoveToTargetPosition(_startPosition);
                }

                // Gravity is set on every step here, on top of the settings that OnWaterEnterExit
                // applies on transitions.
                rbody.useGravity = !inWater;
                UpdateMoveSpeed();
                break;
            case FishState.fight:
                linVel = rbody.linearVelocity.magnitude;
                if (!connectedFishingSet)
                {
                    break;
                }

                // In fight, the ratio is tension over mass directly: with mass 10 and tension 9,
                // it is 0.9.
                normalizedTension = connectedFishingSet.Tension / mass;
                _FishModelBindings.Animator.SetFloat(MoveSpeedHash, linVel);

                var fishingSetPosition = connectedFishingSet.transform.position;
                // The rod point is placed one unit below the fish, so toFish points away from the
                // rod and tilts slightly upward.
                fishingSetPosition.y = transform.position.y - 1;
                var toFish = (transform.position - fishingSetPosition).normalized;
                
                if (inWater)
                {
                    // Under heavy load the fish runs sideways, 95 degrees from straight away, and
                    // switches side each time. With stamina 1 this happens above a ratio of 0.85;
                    // with stamina 0.5, above 0.425. When directionOfFight is 0, it heads straight
                    // away from the rod.
                    if (normalizedTension > 0.85f * stamina)
                    {
                        var tensionVec = toFish;
                        if (directionOfFight == -1)
                        {
                            tensionVec = Quaternion.AngleAxis(-95, Vector3.up) * toFish;
                            directionOfFight = 1;
                        }
                        else if (directionOfFight == 1)
                        {
                            tensionVec = Quaternion.AngleAxis(95, Vector3.up) * toFish;
                            directionOfFight = -1;
                        }
                        _AI.SetMoveToTargetPosition(transform.position+tensionVec*10);
                    }

                    //Change direction
                    if (Time.time > lastTimeTensionDirChange)
                    {
                        // This roll runs every 2 to 3 s. When tension is above 0.25 * stamina, or
                        // the 30% roll succeeds, the fish takes the next sideways run. Otherwise
                        // it resets to heading straight away.
                        var wantChange = UnityEngine.Random.Range(0f, 100f) < 30;
                        var tensionVec = toFish;
                        if (normalizedTension > 0.25f * stamina | wantChange)
                        {
                            if (directionOfFight == -1)
                            {
                                tensionVec = Quaternion.AngleAxis(-95, Vector3.up) * toFish;
                                directionOfFight = 1;
                            }
                            else if (directionOfFight == 1)
                            {
                                tensionVec = Quaternion.AngleAxis(95, Vector3.up) * toFish;
                                directionOfFight = -1;
                            }
                            else
                            {
                                // With no side recorded, a coin flip picks the first side.
                                bool rand = UnityEngine.Random.Range(0f,1) < 0.5f;
                                tensionVec = Quaternion.AngleAxis( rand? - 95 : 95, Vector3.up) * toFish;
                                directionOfFight = rand? -1 : 1;
                            }
                        }
                        else
                        {
                            directionOfFight = 0;
                        }
                        
                        _AI.SetMoveToTargetPosition(transform.position + tensionVec * 10);
                        lastTimeTensionDirChange = Time.time + Random.Range(2f, 3f);
                        Debug.Log(">>>>>>>>>>Change dir to: " + directionOfFight);
                    }

                    // Time.deltaTime here is the fixed step, so the drain is 0.01 * ratio per
                    // second. At a ratio of 1, full stamina lasts 100 s.
                    stamina -= Time.deltaTime * normalizedTension * 0.01f;
                    var fightForce = 6f;
                    
                    // The fish stops exerting force only when stamina is spent and the last value
                    // reported by OnLineReeled is negative.
                    if(lineReeledAmount < 0 && stamina <= 0)
                    {
                        fightForce = 0;
                    }
                    
                    _AI.FightUpdateHandler(fightForce);
                }
                else if (lastTimeInWaterExit < Time.time)
                {
                    lastTimeInWaterExit = Time.time + 1f;
                    
                    lastTimeTensionDirChange = Time.time + UnityEngine.Random.Range(1f, 2f);
                    
                    var targetPos = transform.position + toFish;
                    
                    // The target is one unit past the fish, away from the rod, with its height set
                    // to -2, under the water.
                    targetPos.y = -2;
                    // The target is one unit along toFish with its height set to -2.
                    _AI.SetMoveToTargetPosition(targetPos);
                }
                
                

                // The jump animation follows the tension ratio and turns on above 0.75.
                _FishModelBindings.Animator.SetBool("Jump", normalizedTension > 0.75f);
                stamina = Mathf.Clamp(stamina, 0, 1f);
                rbody.useGravity = !inWater;
                UpdateMoveSpeed();
                break;
            case FishState.catched:
                // These settings are forced on every catched step. Note that the state entry had
                // turned the automatic inertia tensor off; here it is turned on.
                rbody.detectCollisions = false;
                rbody.automaticInertiaTensor = true;
                _FishModelBindings.Animator.SetFloat(MoveSpeedHash, stamina > 0 ? 0.1f : 0);

                // Throw sets _isThrown. Once the thrown fish lands in water, it returns to idle
                // and the flag clears.
                if (_isThrown && inWater)
                {
                    fishState.Value = FishState.idle;
                    _isThrown = false;
                }

                break;
        }
    }
    
    

    private float lastTimeInWaterExit;
    private float lastTimeTensionDirChange;
    /// <summary>
    /// -1 means the next sideways run rotates -95 degrees about up, 1 means +95 degrees, and 0
    /// means no side is recorded.
    /// </summary>
    private int directionOfFight;
    /// <summary>
    /// The last value passed by the fishing set's OnLineReeled event.
    /// </summary>
    private float lineReeledAmount;

    private void UpdateMoveSpeed()
    {
        var currentPosition = transform.position;
        moveSpeed = Vector3.Distance(_lastPosition, currentPosition);
        _lastPosition = currentPosition;
    }

    /// <summary>
    /// Returns a random unit direction within angle degrees of forward. Drawing cosTheta uniformly
    /// between cos(angle) and 1 spreads the points evenly over the spherical cap. The result is
    /// built around +Z and then rotated onto forward. At 30 degrees, cosTheta falls between 0.866
    /// and 1.
    /// </summary>
    Vector3 RandomPointInCone(Vector3 forward, float angle)
    {
        float cosAngle = Mathf.Cos(angle * Mathf.Deg2Rad);
        float phi = UnityEngine.Random.Range(0, 2 * Mathf.PI);
        float cosTheta = UnityEngine.Random.Range(cosAngle, 1.0f);
        float sinTheta = Mathf.Sqrt(1 - cosTheta * cosTheta);

        Vector3 point = new Vector3(sinTheta * Mathf.Cos(phi), sinTheta * Mathf.Sin(phi), cosTheta);
        return Quaternion.FromToRotation(Vector3.forward, forward.normalized) * point;
    }

    /// <summary>
    /// Eat and fight need this fishing set. The subscription made here is removed in
    /// DisconnectFromAttachment.
    /// </summary>
    public void AttachToFishingSet(FishingSetController fishingSetController)
    {
        connectedFishingSet = fishingSetController;
        connectedFishingSet.OnLineReeled += ConnectedFishingSetOnOnLineReeled;
    }

    private void ConnectedFishingSetOnOnLineReeled(float amount)
    {
        lineReeledAmount = amount;
    }

    /// <summary>
    /// Does nothing while any fish, this one included, holds the shared fight slot. Otherwise it
    /// claims the slot, unparents the fish and locks its joint to the lure body.
    /// </summary>
    public void AttachLure(Rigidbody lureRb)
    {
        if (currentFightFishObject.Value != null)
        {
            return;
        }

        currentFightFishObject.Value = gameObject;
        transform.parent = null;
        attach();

        void attach()
        {
            connectedLure = lureRb.GetComponent<Lure>();
            connectedLure.ConnectFish(this);

            // The joint anchor is the jaw position in this object's space, and it relies on the
            // uniform scale set in Initialize. A jaw at (0, 0, 0.5) with scale 0.692 gives (0, 0,
            // 0.346).
            _anchor = model.transform.localPosition + JawAnchor.localPosition * model.transform.localScale.x;

            playerFSM.Value = State.fight;
            _FishModelBindings.TailSetEnable(true);
            _isFightMode = true;
            joint.anchor = _anchor;
            joint.connectedBody = lureRb;
            joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Locked;
        }
    }

    public void SetJoint(Rigidbody rb)
    {
        joint.connectedBody = rb;
    }

    [Button]
    public void Catch()
    {
        _FishModelBindings.Animator.SetBool("Jump", false);
        SFXGameManagement.PlaySound("gather splash", transform);
        Debug.Log("Catched Fish" + fishData.name + " " + mass + "kg");
        fishState.Value = FishState.catched;
    }

    public void CollectFish()
    {
        // Moves the center of mass to the negated jaw position and turns collisions off.
        _isFightMode = false;
        rbody.automaticCenterOfMass = false;
        rbody.centerOfMass = -JawAnchor.localPosition;
        rbody.detectCollisions = false;
    }

    [Button]
    public void Throw(Vector3 force)
    {
        DisconnectFromAttachment();
        _AI.ResetBehaviour();
        _isThrown = true;
        rbody.linearVelocity = force;
        rbody.detectCollisions = true;
        rbody.automaticCenterOfMass = true;
        currentFightFishObject.Value = null;
    }

    public void FishDestroy()
    {
        // Passes the fish's own data so the match check passes, which leads to disconnecting and
        // destroying the object.
        OnFishCollect_OnRaised(fishData);
    }

    /// <summary>
    /// Expects both a connected fishing set and a connected lure, because both are dereferenced. It
    /// clears the fight slot, frees the joint, refills stamina and leaves fight mode.
    /// </summary>
    private void DisconnectFromAttachment()
    {
        connectedFishingSet.OnLineReeled -= ConnectedFishingSetOnOnLineReeled;
        connectedFishingSet = null;
        currentFightFishObject.Value = null;
        joint.connectedBody = null;
        joint.yMotion = joint.zMotion = ConfigurableJointMotion.Free;
        joint.xMotion = ConfigurableJointMotion.Free;
        connectedLure.ConnectFish(null);
        connectedLure = null;
        rbody.linearVelocity = Vector3.zero;
        stamina = 1;
        _FishModelBindings.TailSetEnable(false);
        _isFightMode = false;
    }

    private void OnFishCollect_OnRaised(FishData collectedFishData)
    {
        // Compares by reference, so only the same FishData asset instance matches.
        if (collectedFishData != fishData)
        {
            return;
        }

        if (currentFightFishObject.Value == gameObject)
        {
            currentFightFishObject.Value = null;
        }

        DisconnectFromAttachment();
        Destroy(gameObject);
    }

    void CurrentFightFishObject_OnValueChanged(GameObject fightFishObject)
    {
    }

    /// <summary>
    /// In water, gravity is off and damping is heavier (3 linear, 1 angular). In air, gravity is on
    /// with 1.5 linear and 2 angular damping.
    /// </summary>
    private void OnWaterEnterExit(bool inWater)
    {
        if (inWater)
        {
            rbody.useGravity = false;
            rbody.linearDamping = 3;
            rbody.angularDamping = 1;
        }
        else
        {
            rbody.useGravity = true;
            lastTimeChangeRotation = 0;
            rbody.linearDamping = 1.5f;
            rbody.angularDamping = 2f;
        }
    }
}

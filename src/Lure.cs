/*
 * Drives a rigidbody lure or bait held by a ConfigurableJoint whose linear limit follows the line
 * length. Only an instance with isHeadingAttach set changes damping on entering water, raises
 * ground and boat events, publishes its position and runs the per-frame logic; every instance
 * forwards water-state changes. Start keeps collisions and floating off for two seconds. Each
 * LateUpdate measures displacement since the last frame to get speed and facing, grows a sonar
 * radius while free in water, and turns the first child toward the facing. ConnectFish switches
 * between the hooked and free states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Obvious.Soap;
using Obvious.Soap.Attributes;
using UFS3;
using UnityEngine;
using UnityWaterTools
    ;

[RequireComponent(typeof(WaterFloater))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class Lure : MonoBehaviour, IInitializable<LureData>
{
	private static readonly int Speed = Animator.StringToHash("speed");
	public MeshRenderer lureMeshRenderer;
	public float moveSpeed => _moveSpeed;
	public bool isGrounded => _isGrounded;
	public float lureSize;
	public Transform lookTarget;
	[SerializeField] private FloatVariable lineLength;
	
	[Tooltip("This variable defines is main lure for raising events")]
	[SerializeField] private bool isHeadingAttach;
	
	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private ConfigurableJoint joint;
	
	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private GameObjectVariable rodTip;
	
	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private GameObjectVariable lureCurrent;
	
	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private Vector3Variable lurePosition;
	
	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private FloatVariable lureDistanceToTip;
	
	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private GameObjectVariable fishCatchLureTarget;
	
	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private ScriptableEventNoParam onGroundEnter;

	[ShowIf(nameof(isHeadingAttach))]
	[SerializeField] private ScriptableEventNoParam onGroundExit;
	
	public event Action OnDestroyRaised;
	
	public event Action<bool> OnWaterStateChanged;
	public event Action<bool> OnGroundCollisionChangeState;
	public event Action onBoatTouched;
	
	public event Action<FishController> OnFishEat;
	public event Action OnFishSpit;
	
	
	private SphereCollider collider;
	private Animator _lureAnimator;
	private Rigidbody rBody;
	private WaterFloater waterFloater;
	
	
	private LureData _LureData;
	private BaitData _BaitData;
	private MeshRenderer[] lureMeshRenderers;
	private FishController _hookedToFish;
	
	private Vector3 _lastPosition;
	private Vector3 _linearDirection;
	
	private bool _wasRenderersLoaded;
	private bool _isAnimated;
	private bool _isGrounded;
	private float _efficiency;
	
	private float _moveSpeed;
	
	public LureData LureData
	{
		get => _LureData;
		private set => _LureData = value;
	}
	
	public BaitData BaitData => _BaitData;
	
	public bool IsFishConnected => _hookedToFish != null;
	public bool IsBait => _BaitData != null;
	public bool IsLure => _LureData != null;
	public bool isInWater => waterFloater.InWater;
	
	public Vector3 Velocity => rBody.linearVelocity;

	public Rigidbody RBody => rBody;

	public ConfigurableJoint Joint => joint;

	private void Awake()
	{
		waterFloater = GetComponent<WaterFloater>();
		rBody = GetComponent<Rigidbody>();
		collider = GetComponent<SphereCollider>();

		waterFloater.OnWaterEnter += WaterFloater_OnWaterEnter;
		
		// This lambda forwards every floater change to OnWaterStateChanged; because it is
		// anonymous, it cannot be unsubscribed later.
		waterFloater.OnWaterEnter += (x) =>
		{
			OnWaterStateChanged?.Invoke(x);
		};
		// Applies the starting water state to damping without raising OnWaterStateChanged.
		WaterFloater_OnWaterEnter(waterFloater.InWater);
	}

	IEnumerator Start()
	{
		if (isHeadingAttach)
		{
			lureCurrent.Value = gameObject;
		}
		
		// A serialized joint is kept if set; otherwise the one on this object is used.
		// SetLureJointDistance below needs a joint to exist.
		joint = joint == null ? GetComponent<ConfigurableJoint>() : joint;

		SetLureJointDistance(lineLength.Value);

		// When the wait ends, collisions are switched back on even if EnableCollision(false) was
		// called during these two seconds.
		rBody.detectCollisions = false;
		waterFloater.enabled = false;
		yield return new WaitForSeconds(2f);
		waterFloater.enabled = true;
		rBody.detectCollisions = true;
	}

	public bool IsCollide()
	{
		Collider[] cs = (Physics.OverlapSphere(transform.position, 0.2f, LayerMask.GetMask(("Terrain"), "BoatStatic", "Water Reflections", "Default")));
		return cs.Length != 0;
	}
	
	public bool IsCollide(Vector3 direction)
	{
		// Casts only as far as the vector's length and, unlike the sphere check, leaves out the
		// Default layer.
		return Physics.Raycast(transform.position, direction.normalized, direction.magnitude, LayerMask.GetMask(("Terrain"), "BoatStatic", "Water Reflections"));
	}

	public void SetRenderersVisbile(bool isVisbile)
	{
		// Renderers are found on the first LateUpdate of the heading instance, so earlier calls,
		// and every call on other instances, do nothing.
		if (lureMeshRenderers == null) return;
		
		lureMeshRenderers.ToList().ForEach(x =>
		{
			x.enabled = isVisbile;
		});
	}
	
	public void ConnectFish(FishController fish)
	{
		// A null fish means the fish let go: listeners get OnFishSpit and the lure is shown again.
		if (fish == null)
		{
			OnFishSpit?.Invoke();
			_hookedToFish = null;
			// Back to the damping of a free lure in water.
			if (isHeadingAttach && waterFloater.InWater) rBody.linearDamping = 3;
			SetRenderersVisbile(true);
			return;
		};  
		
		OnFishEat?.Invoke(fish);
		_hookedToFish = fish;
		rBody.linearDamping = 0.1f;
		SetRenderersVisbile(false);

	}

	private void WaterFloater_OnWaterEnter(bool inWater)
	{
		if (!isHeadingAttach) return;
		if (inWater)
		{
			// Lure enter the water
			SFXGameManagement.PlaySound("splash lure", transform);
			// Entering water with a fish attached keeps the 0.1 damping that ConnectFish set;
			// otherwise damping becomes 3.
			rBody.linearDamping = (_hookedToFish == null) ? 3 : 0.1f;
			rBody.angularDamping = 2f;
			
		}
		else
		{
			// Lure Exit the water
			rBody.linearDamping = 1f;
			rBody.angularDamping = 1f;
		}
	}

	public void SetLureJointDistance(float limit)
	{
		// A new SoftJointLimit leaves bounciness and contact distance at zero, so only the limit
		// carries a value.
		joint.linearLimit = new SoftJointLimit() {limit = limit};
	}
	
	
	/// <summary>
	/// Holds the last chosen facing, which is kept while the lure is nearly still because
	/// LookRotation needs a nonzero direction.
	/// </summary>
	private Quaternion lureRotation =  Quaternion.identity;
	
    private void LateUpdate()
    {
	    if (!isHeadingAttach) return;
	    
	    // Bind the lazy load point
	    if (!_wasRenderersLoaded)
	    {
		    GetRendereres();
		    _lureAnimator = GetComponentInChildren<Animator>();
		    _isAnimated = _lureAnimator != null;
		    _wasRenderersLoaded = true;
	    } 
	    
	    // The value is clamped first, reset when grounded or out of water, then grown by 0.1 per
	    // second. The radius therefore reaches 3 after ten seconds free in water; after five
	    // seconds it is 1.5.
	    _efficiency = Mathf.Clamp01(_efficiency);
	    if (_isGrounded || !waterFloater.InWater) _efficiency = 0f;
				
	    _efficiency += Time.deltaTime * 0.1f;
	    collider.radius = _efficiency * 3f; // sonar collider
	    
    	
	    lurePosition.Value = transform.position;
    	
	    // On the first frame _lastPosition is the zero vector, so this displacement equals the
	    // world position.
	    _linearDirection = transform.position - _lastPosition;
	    _lastPosition = transform.position;
	    _moveSpeed = _linearDirection.magnitude;
	    
	    // The first child is the visual that gets rotated, so the lure needs at least one child.
	    var Skin = transform.GetChild(0);
	    
	    
	    if (IsLure && waterFloater.InWater)
	    {
		    if (!_isGrounded && _hookedToFish == null) // if lure's moving and didn't grounded
		    {
			    rBody.freezeRotation = true;
			    if (moveSpeed > 0.0001f)
				    lureRotation = Quaternion.LookRotation(_linearDirection.normalized, Vector3.up);

			    // Speed in units per second, capped at 1, scales twitchySpeed; 0.5 units per
			    // second gives half of it.
			    float cur = Mathf.Clamp(moveSpeed / Time.deltaTime, 0, 1) * _LureData.twitchySpeed;
			    _lureAnimator?.SetFloat(Speed, cur);

			    // A nonzero axis normal replaces the travel facing with the child's forward
			    // flattened onto that normal's plane.
			    if (_LureData.axisNormal != Vector3.zero)
			    {
				    lureRotation = AlignToSurfaceAndForward(_LureData.axisNormal, Skin.forward);
			    }
		    }
		    else
		    {
			    if (_hookedToFish != null) // if lure's hooked by fish and fish doing some action
			    {
				    rBody.freezeRotation = true;
				    // The fish's rotation is copied, but the slerp below still pulls the child
				    // from there toward the last lureRotation.
				    Skin.rotation = _hookedToFish.transform.rotation;
				    _lureAnimator?.SetFloat(Speed, 0);
			    
			    }
			    else // if lure's movement is superficial (no movement)
			    {
				    _lureAnimator?.SetFloat(Speed, 0);
				    rBody.freezeRotation = false;
			    }
		    }
	    }
	    else
	    {
		    rBody.freezeRotation = false;
		    _lureAnimator?.SetFloat(Speed, 0);
	    }

	    
	    // At 60 frames per second this closes about 3% of the remaining angle each frame.
	    Skin.rotation = Quaternion.Slerp(Skin.rotation, lureRotation, Time.deltaTime * 2f);
	    
	    
	    return;
	    Quaternion AlignToSurfaceAndForward(Vector3 surfaceNormal, Vector3 desiredForward)
	    {
		    Vector3 projectedForward = Vector3.ProjectOnPlane(desiredForward, surfaceNormal).normalized;

		    return Quaternion.LookRotation(projectedForward, surfaceNormal);
	    }
    }

    private void OnDrawGizmos()
    {
	    if (rBody != null)
	    {
			Gizmos.color = Color.green;

			Vector3 center = this.transform.position;
			// The displacement for one frame is scaled by 10 to make it visible.
			Vector3 end = _linearDirection * 10f;

			Gizmos.DrawLine(center, center + end);
			Gizmos.DrawSphere(center + end, 0.035f);
	    }

    }
    


    private void OnDestroy()
    {
        OnDestroyRaised?.Invoke();
    }
    
    void PhysicsHandler()
    {
        if (!waterFloater.InWater)
            return;

        rBody.AddForce(Vector3.up * 14f, ForceMode.Acceleration);
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!isHeadingAttach) return;
        // Terrain raises both the C# event and the shared ground event; touching the boat sets
        // grounded without raising either.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
	        OnGroundCollisionChangeState?.Invoke(true);
	        onGroundEnter.Raise();
	        _isGrounded = true;
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("BoatStatic"))
        {
	        onBoatTouched?.Invoke();
	        // Touching the boat counts as grounded until the lure leaves the boat.
	        _isGrounded = true;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
	    if (!isHeadingAttach) return;
        if (collision.gameObject.layer == LayerMask.NameToLayer("Terrain"))
        {
	        OnGroundCollisionChangeState?.Invoke(false);
	        onGroundExit.Raise();
	        _isGrounded = false;
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("BoatStatic"))
        {
	        _isGrounded = false;
        }
    }

    public void SetJoint(Rigidbody rb)
    {
        joint.connectedBody = rb;
    }

    public void EnableCollision(bool enable)
    {
	    // Fetches the body if Awake has not cached it yet.
	    if (rBody == null)
	    {
		    rBody = GetComponent<Rigidbody>();
	    }
	    rBody.detectCollisions = enable;
    }

    public void SetKinematic(bool value)
    {
        rBody.isKinematic = value;
    }
    
    private void GetRendereres()
    {
        lureMeshRenderers = GetComponentsInChildren<MeshRenderer>();
    }

    /// <summary>
    /// Sets IsLure and lureSize but does not clear bait data; the BaitData overload likewise leaves
    /// lure data in place.
    /// </summary>
    public void Initialize(LureData Value)
    {
	    LureData = Value;
	    lureSize = Value.size;
    }

    public void Initialize(BaitData Value)
    {
	    _BaitData = Value;
    }

}

/*
 * Bridges player and menu state to the AdvancedShipController on the same object. Public setters
 * write throttle, bow thruster, steering and automatic-input mode into that controller's input.
 * While the in-game menu is open, input is zeroed and auto input turned off. A flashlight press in
 * vehicle state toggles the boat lights together with material emission. Each frame the steering
 * wheel model eases toward the steering input, and each physics step a separate collider copies
 * the boat collider's pose. OnEnable spawns a sonar instance that OnDisable destroys.
 */
using MoreMountains.TopDownEngine;
using NWH.DWP2.ShipController;
using Obvious.Soap;
using SoapCustomVariable;
using UnityEngine;

public class BoatController : MonoBehaviour
{
   public FSMVariable playerState;
   public BoolVariable IsInGameMenuEnabled;
   public BoolVariable IsFishingOnBoat;
   public BoolVariable IsFlashLightPress;

    public IKTarget SteeringWheelLeftHand;
    public IKTarget SteeringWheelRightHand;
    public Transform SeatTarget;
    public Transform FishingTarget;
    public Transform SteeringWheel;
    public float MaxSteeringWheelRotate = 55f;
    /// <summary>
    /// Cached in Awake; every input setter and Teleport writes through it, so none of them work
    /// before Awake.
    /// </summary>
    private AdvancedShipController _DWPController;

    public Material boatEmmisionLight;

    [SerializeField] private GameObject lightsRoot;
    [SerializeField] private GameObject sonarPrefab;
    [SerializeField] private Transform sonarParent;
    [SerializeField] private Transform boatColliderTransform;
    [SerializeField] private Transform coppiedColliderTransform;

    GameObject _sonar;
    /// <summary>
    /// Holds the auto-input mode from when the menu opened, so closing the menu restores that mode
    /// instead of forcing one.
    /// </summary>
    bool _inputLastState;
    private void OnEnable()
    {
        IsInGameMenuEnabled.OnValueChanged += IsInGameMenuEnabledOnOnValueChanged;
        IsFlashLightPress.OnValueChanged += IsFlashLightPressOnOnValueChanged;
        // The copied collider is active only while this component is enabled, matching the
        // deactivation in OnDisable.
        coppiedColliderTransform.gameObject.SetActive(true);
        _sonar = Instantiate(sonarPrefab, sonarParent);
    }

    private void OnDisable()
    {
        IsInGameMenuEnabled.OnValueChanged -= IsInGameMenuEnabledOnOnValueChanged;
        IsFlashLightPress.OnValueChanged -= IsFlashLightPressOnOnValueChanged;
        coppiedColliderTransform.gameObject.SetActive(false);
        if (_sonar)
            Destroy(_sonar);
    }

    private void IsFlashLightPressOnOnValueChanged(bool isPressed)
    {
        if (isPressed && playerState.Value == State.vehicle)
        {
            // Each press flips the lights. The emission keyword then follows the new active state,
            // so the material glow matches the lights.
            lightsRoot.SetActive(!lightsRoot.activeSelf);
            if (lightsRoot.activeSelf)
            {
                boatEmmisionLight.EnableKeyword("_EMISSION");
            }
            else
            {
                boatEmmisionLight.DisableKeyword("_EMISSION");
            }
        }
    }

    private void IsInGameMenuEnabledOnOnValueChanged(bool isEnabled)
    {
        if (isEnabled)
        {
            // Stored before auto input is forced off, otherwise closing the menu would restore
            // false.
            _inputLastState = _DWPController.input.autoSetInput;
            InputThrottle(0);
            BowThrusters(0);
            InputSterring(0);
            AutoSetInput(false);
        }
        else
        {
            AutoSetInput(_inputLastState);
        }
    }

    private void Awake()
    {
        _DWPController = GetComponent<AdvancedShipController>();
    }

    public void InputThrottle(float throttle)
    {
        _DWPController.input.Throttle = throttle;
    }

    public void BowThrusters(float throttle)
    {
        _DWPController.input.BowThruster = throttle;
    }

    public void InputSterring(float sterring)
    {
        _DWPController.input.Steering = sterring;
    }

    public void AutoSetInput(bool enable)
    {
        _DWPController.input.autoSetInput = enable;
    }

    private float _TargetWheelYEuler;

    private void FixedUpdate()
    {
        coppiedColliderTransform.position = boatColliderTransform.position;
        coppiedColliderTransform.rotation = boatColliderTransform.rotation;
    }

    void Update()
    {
        float rotateLocalY = _DWPController.input.Steering;
        // Maps steering linearly onto the wheel angle: 1 gives 55°, -0.5 gives -27.5°, and input
        // beyond ±1 goes past the maximum because nothing clamps it.
        float steeringWheelResult = Mathf.LerpUnclamped(0, MaxSteeringWheelRotate, rotateLocalY);
        // Moves at most 260° per second; at 60 fps that is about 4.33° a frame, so a 0 to 55°
        // swing takes about 0.21 s.
        _TargetWheelYEuler = Mathf.MoveTowards(_TargetWheelYEuler, steeringWheelResult, Time.deltaTime * 260f);

        SteeringWheel.localEulerAngles = new Vector3(0, _TargetWheelYEuler, 0);
    }

    public void Teleport(Vector3 position, Vector3 forwardDir)
    {
        _DWPController.vehicleRigidbody.MovePosition(position);
        // Velocities are cleared so the boat arrives without carrying its old momentum.
        _DWPController.vehicleRigidbody.linearVelocity = Vector3.zero;
        _DWPController.vehicleRigidbody.angularVelocity = Vector3.zero;
        _DWPController.transform.position = position;
        // The boat ends facing opposite to forwardDir. Both the rigidbody and the transform are
        // set so the new pose shows at once as well as in physics.
        _DWPController.vehicleRigidbody.MoveRotation(Quaternion.LookRotation(-forwardDir, Vector3.up));
        _DWPController.transform.rotation = Quaternion.LookRotation(-forwardDir, Vector3.up);
    }
}

/*
 * Picks which Cinemachine virtual camera is live by setting priorities, where the highest priority
 * wins: first person, third person, an underwater camera that follows the lure, a bobber zoom
 * camera and an inventory camera. Scriptable variables and events drive it through handlers
 * subscribed between OnEnable and OnDisable: player-state changes, the camera-change button, lure
 * and bobber objects, line length and graphics settings. SetFPPCam, SetTPPCam and
 * ToggleUnderwaterCamera do the switching, and isFPPCam holds the first/third-person choice so the
 * underwater and swimming views can return to it. Update steers the underwater camera offset each
 * frame and handles the zoom button and the underwater key.
 */
using Obvious.Soap;
using UnityEngine;
using Cinemachine;
using SoapCustomVariable;
using UnityEngine.Rendering.HighDefinition;

public class CameraManager : MonoBehaviour
{
    /// <summary>
    /// HDRP camera data that receives the antialiasing mode and the dynamic-resolution flag.
    /// </summary>
    [SerializeField] private HDAdditionalCameraData mainCamera;

    [SerializeField] private CinemachineVirtualCamera fppVCam;
    [SerializeField] private CinemachineVirtualCamera tppVCam;
    [SerializeField] private CinemachineVirtualCamera inventoryVCam;
    [SerializeField] private CinemachineVirtualCamera underwaterCam;
    /// <summary>
    /// Raised to 100 while zooming in first-person view and parked at -1 otherwise, which is below
    /// the 0 used for inactive cameras.
    /// </summary>
    [SerializeField] private CinemachineVirtualCamera bobberVCam;


    public Transform vehicleCamLook; //settet til den normale look target på player prefab (Child.CamLook)
    public Transform fppCamLook; //settet til den normale look target på player prefab (Child.CamLook)
    public Transform vehicleCamTarget; //camera target i kørende tilstand forward (Child.CamVehicleTarget)

    /// <summary>
    /// The player's forward direction sets which way the underwater camera is offset from the lure.
    /// </summary>
    [SerializeField] private GameObjectVariable playerGameObject;
    public BoolVariable IsDebugMode;
    public BoolVariable IsUnderwaterCameraEnabled;
    [SerializeField] private BoolVariable isInventoryEnabled;
    [SerializeField] private BoolVariable isPhoneEnabled;
    [SerializeField] private BoolVariable isFSREnabled;
    public BoolVariable isZoomButtonPressed;

    /// <summary>
    /// Antialiasing index from 0 to 3, mapped in Settings_antialiasing_OnValueChanged.
    /// </summary>
    [SerializeField] private IntVariable settings_antialiasing = null;

    [SerializeField] private FSMVariable playerState;

    /// <summary>
    /// Shared record of the current view: Start reads it to restore the view, and the switching
    /// methods write it.
    /// </summary>
    public CameraViewTypeVariable CameraViewType;

    [SerializeField] private GameObjectVariable lureObject;
    [SerializeField] private GameObjectVariable bobberObject;
    [SerializeField] private ScriptableEventGameObject onLureInitialized;

    [SerializeField] private GameObject phoneCameraObj;

    [SerializeField] private ScriptableEventNoParam OnCameraChangeButtonPressed;

    public GameObject FreeCameraObject;

    
    /// <summary>
    /// Horizontal distance of the underwater camera from its target, changed in Update by forward
    /// and backward movement input.
    /// </summary>
    public FloatVariable UnderwaterCameraDistance;
    public FloatVariable lineLength;
    
    /// <summary>
    /// Transposer of the underwater camera; Update rewrites its follow offset every frame.
    /// </summary>
    private CinemachineTransposer underwaterTransposer;

    /// <summary>
    /// The player's first- or third-person choice. It is kept through the underwater and swimming
    /// views so they can return to it, and only the button handler and the casting states change
    /// it.
    /// </summary>
    private bool isFPPCam = true;

    /// <summary>
    /// The main camera's object is added to this list on enable and removed on disable.
    /// </summary>
    public ScriptableListGameObject cullingObjectList;
    /// <summary>
    /// The y component is forward/back input, which moves the underwater camera nearer or farther.
    /// </summary>
    public Vector2Variable movementDirection;

    private CinemachineOrbitalTransposer invetoryVCamOrbitalTransposer;

    private Camera _mainCamera;
    /// <summary>
    /// Default third-person look target, captured in OnEnable and restored by CameraResetLookAt and
    /// by the default player-state branch.
    /// </summary>
    private Transform tppLookTarget;
    /// <summary>
    /// First-person follow target, saved on entering the vehicle state and restored on leaving it.
    /// </summary>
    private Transform defaultCamTarget;

    /// <summary>
    /// While this is set, Update turns IsDebugMode on every frame.
    /// </summary>
    private bool isFreeCam;
    

    private void Awake()
    {
        // Awake runs before OnEnable and Update, so the transposer is cached before Update first
        // reads its offset.
        underwaterTransposer = underwaterCam.GetCinemachineComponent<CinemachineTransposer>();
        invetoryVCamOrbitalTransposer = inventoryVCam?.GetCinemachineComponent<CinemachineOrbitalTransposer>();
    }

    void Start()
    {
        // Restores the view held in the shared variable; Boat and unknown values leave the
        // priorities as they are.
        switch (CameraViewType.Value)
        {
            case global::CameraViewType.FPP:
                SetFPPCam();
                break;
            case global::CameraViewType.TPP:
                SetTPPCam();
                break;
            case global::CameraViewType.Lure:
                // The Lure view turns underwater on, but ToggleUnderwaterCamera changes nothing
                // until OnLureInitialized_OnRaised has given the underwater camera its targets.
                IsUnderwaterCameraEnabled.Value = true;
                ToggleUnderwaterCamera(IsUnderwaterCameraEnabled.Value);
                break;
            case global::CameraViewType.Boat:
                break;
            default:
                break;
        }

        // The handlers fire only on change, so the current setting values are pushed through them
        // once here to bring the camera in line.
        IsPhoneEnabled_OnValueChanged(isPhoneEnabled.Value);
        IsFSREnabled_OnValueChanged(isFSREnabled.Value);
        Settings_antialiasing_OnValueChanged(settings_antialiasing.Value);

    }

    private void OnEnable()
    {
        _mainCamera = GetComponentInChildren<Camera>();
        // The look target the third-person camera has at enable time becomes its default for later
        // resets.
        tppLookTarget = tppVCam.LookAt;
        cullingObjectList.Add(_mainCamera.gameObject);
        isFSREnabled.OnValueChanged += IsFSREnabled_OnValueChanged;
        playerState.OnValueChanged += PlayerFSM_OnValueChanged;
        onLureInitialized.OnRaised += OnLureInitialized_OnRaised;
        isInventoryEnabled.OnValueChanged += IsInventoryEnabled_OnValueChanged;
        isPhoneEnabled.OnValueChanged += IsPhoneEnabled_OnValueChanged;
        settings_antialiasing.OnValueChanged += Settings_antialiasing_OnValueChanged;
        bobberObject.OnValueChanged += BobberObjectOnOnValueChanged;
        OnCameraChangeButtonPressed.OnRaised += OnCameraChangeButtonPressed_OnRaised;
        lineLength.OnValueChanged += LineLengthOnOnValueChanged;
        
    }


    /// <summary>
    /// A line shorter than 2 leaves the underwater view. Update only allows turning it on above 2,
    /// so a length of exactly 2 does neither.
    /// </summary>
    private void LineLengthOnOnValueChanged(float lineLength)
    {
        if (lineLength < 2)
        {
            ToggleUnderwaterCamera(false);
        }
    }

    private void OnDisable()
    {
        // Every subscription made in OnEnable is removed here, so a disabled manager gets no
        // callbacks.
        cullingObjectList.Remove(_mainCamera.gameObject);
        isFSREnabled.OnValueChanged -= IsFSREnabled_OnValueChanged;
        playerState.OnValueChanged -= PlayerFSM_OnValueChanged;
        onLureInitialized.OnRaised -= OnLureInitialized_OnRaised;
        isInventoryEnabled.OnValueChanged -= IsInventoryEnabled_OnValueChanged;
        isPhoneEnabled.OnValueChanged -= IsPhoneEnabled_OnValueChanged;
        settings_antialiasing.OnValueChanged -= Settings_antialiasing_OnValueChanged;
        bobberObject.OnValueChanged -= BobberObjectOnOnValueChanged; 
        OnCameraChangeButtonPressed.OnRaised -= OnCameraChangeButtonPressed_OnRaised;
        lineLength.OnValueChanged -= LineLengthOnOnValueChanged;
    }

    private void BobberObjectOnOnValueChanged(GameObject bobber)
    {
        // A missing or destroyed bobber clears the target, and Update then keeps the bobber camera
        // at -1.
        bobberVCam.LookAt = bobber == null ? null : bobber.transform;
    }


    private void IsFSREnabled_OnValueChanged(bool isEnabled)
    {
        mainCamera.allowDynamicResolution = isEnabled;
    }

    private void IsPhoneEnabled_OnValueChanged(bool isEnabled)
    {
        phoneCameraObj.SetActive(isEnabled);
    }

    private void Settings_antialiasing_OnValueChanged(int mode)
    {
        // Values outside 0 to 3, such as -1 or 4, keep the mode that is already set.
        switch (mode)
        {
            case 0:
                mainCamera.antialiasing = HDAdditionalCameraData.AntialiasingMode.None;
                break;

            case 1:
                mainCamera.antialiasing = HDAdditionalCameraData.AntialiasingMode.FastApproximateAntialiasing;
                break;

            case 2:
                mainCamera.antialiasing = HDAdditionalCameraData.AntialiasingMode.TemporalAntialiasing;
                break;

            case 3:
                mainCamera.antialiasing = HDAdditionalCameraData.AntialiasingMode.SubpixelMorphologicalAntiAliasing;
                break;

            default:
                break;
        }
    }

    private void IsInventoryEnabled_OnValueChanged(bool obj)
    {
        
    }

    private void OnLureInitialized_OnRaised(GameObject lure)
    {
        // ToggleUnderwaterCamera returns early until both of these are set, so this event is what
        // makes the underwater view usable.
        underwaterCam.LookAt = lure.transform;
        underwaterCam.Follow = lure.transform; 
    }

    private void PlayerFSM_OnValueChanged(State state)
    { 
        // First undoes what the previous state set up, then applies the new state. For example,
        // going from vehicle to idle restores the saved follow target and then resets the look
        // target.
        switch (playerState.PreviousValue)
        {
            case State.vehicle:
                fppVCam.Follow = defaultCamTarget;
                break;
            // Swimming forces third person without touching isFPPCam, so leaving it returns to
            // first person if that was the player's choice.
            case State.swiming:
                if (isFPPCam)
                {
                    SetFPPCam();
                }
                break;
        }
        
        switch (state)
        {
            // Casting states force first person and record it as the choice.
            case State.prepare:
            case State.preciseCastIdle:
                SetFPPCam();
                isFPPCam = true;
                break;
            case State.idle:
            case State.collectFish:
                // Leaving the underwater view goes through ToggleUnderwaterCamera(false), which
                // returns to the remembered first/third-person camera.
                if (IsUnderwaterCameraEnabled.Value)
                {
                    ToggleUnderwaterCamera(false);
                }
                fppVCam.LookAt = fppCamLook;
                break;
            case State.vehicle:
                // Saved before it is overwritten so that the previous-state branch can restore it
                // when the vehicle state ends.
                defaultCamTarget = fppVCam.Follow;
                fppVCam.LookAt = vehicleCamLook;
                fppVCam.Follow = vehicleCamTarget;
                break;
            case State.swiming:
                SetTPPCam();
                break;
            default:
                fppVCam.LookAt = fppCamLook;
                tppVCam.LookAt = tppLookTarget;
                break;
        }
    }

    private void OnCameraChangeButtonPressed_OnRaised()
    {
        // The button works only in these four states and is ignored in all others.
        var state = playerState.Value;
        if (state == State.idle || state == State.move || state == State.vehicleFishing || state == State.vehicle)
        {
            isFPPCam = !isFPPCam;

            if (isFPPCam)
            {
                SetFPPCam();
            }
            else
            {
                SetTPPCam();
            }
        }
    }
    
    /// <summary>
    /// Flips free-camera mode and shows or hides its object.
    /// </summary>
    private void FreeCameraToggle()
    {
        isFreeCam = !isFreeCam;
        FreeCameraObject.SetActive(isFreeCam);    
    } 
    
   private void Update()
    {
        if (isFreeCam)
        {
            // Only ever set to true here; leaving free-camera mode does not clear it.
            IsDebugMode.Value = true;
        }

        // The offset points opposite the player's facing and is scaled by
        // UnderwaterCameraDistance; its height is kept from the current offset and eased further
        // down.
        Vector3 direction = -playerGameObject.Value.transform.forward * UnderwaterCameraDistance.Value;
        Vector3 modifiedDirection = new Vector3(direction.x, underwaterTransposer.m_FollowOffset.y, direction.z);

        // This test uses the height from before this frame's easing.
        if (modifiedDirection.y > 2.5f)
        {
           ToggleUnderwaterCamera(false);
        }

        // The height target is +1, or -1 when the followed target is above y = -1.
        const float maxYValue = -1f;
        float yMaxValue = 1f;

        if(underwaterTransposer.FollowTarget && underwaterTransposer.FollowTarget.position.y > maxYValue){ //maxheight
            yMaxValue = maxYValue;
        }
        
        // Closes a deltaTime*1.5 fraction of the gap per frame. At 60 fps that fraction is 0.025,
        // so a height of 0 moves to 0.025 on its way to +1.
        modifiedDirection.y = Mathf.Lerp(modifiedDirection.y, yMaxValue, Time.deltaTime * 1.5f);
        underwaterTransposer.m_FollowOffset = modifiedDirection;

        // Forward input brings the camera nearer and backward input moves it farther, at 9 units
        // per second, which is 0.15 per frame at 60 fps.
        float distanceMultiplier = 9 * Time.deltaTime;
        if (movementDirection.Value.y > 0f)
        {
            UnderwaterCameraDistance.Value -= distanceMultiplier;
        }
        if (movementDirection.Value.y < 0f)
        {
            UnderwaterCameraDistance.Value += distanceMultiplier;
        }

        // The zoom camera is handled here only in first-person view; SetTPPCam and
        // ToggleUnderwaterCamera park it at -1 themselves.
        if (CameraViewType.Value == global::CameraViewType.FPP)
        {
            if (isZoomButtonPressed.Value && bobberVCam.LookAt)
            {
                // 100 is above the 10 and 20 used elsewhere, so the bobber view takes over.
                bobberVCam.Priority = 100;
            }

            if (!isZoomButtonPressed.Value || !bobberVCam.LookAt)
            {
                bobberVCam.Priority = -1;
            }
        }
        
        // With the inventory open, the underwater key is ignored.
        if (isInventoryEnabled.Value) { return; }
        switch (CameraViewType.Value)
        {
            default:
                if (playerState.Value == State.fishing || playerState.Value == State.fight )
                {
                    // U toggles the underwater view only while fishing or fighting and with more
                    // than 2 of line out.
                    if (Input.GetKeyDown(KeyCode.U) && lineLength.Value > 2)
                    {
                        ToggleUnderwaterCamera(!IsUnderwaterCameraEnabled.Value);
                    }
                }
                break;

        }
    }

    /// <summary>
    /// 20 outranks the 10 of the active view, and 0 hands control back.
    /// </summary>
    private void SetInventoryCamera(bool value)
    {
        if (value)
        {
            inventoryVCam.Priority = 20;
        }
        else
        {
            inventoryVCam.Priority = 0;
        }
    }

    void ToggleUnderwaterCamera(bool value)
    {
        // Needs both targets from OnLureInitialized_OnRaised; without them nothing changes,
        // including the view type.
        if (underwaterCam.LookAt == null) { return; }
        if (underwaterCam.Follow == null) { return; }

        // Set on both paths; the off path then overwrites it with FPP or TPP.
        CameraViewType.Value = global::CameraViewType.Lure;

        if (value )
        {
            underwaterCam.Priority = 10;
            fppVCam.Priority = 0;
            tppVCam.Priority = 0;
            IsUnderwaterCameraEnabled.Value = true;
            bobberVCam.Priority = -1;

        }
        else
        {
            // Returns to the remembered choice; both methods also clear IsUnderwaterCameraEnabled.
            if (isFPPCam == true)
            {
                SetFPPCam();
            }
            else
            {
                SetTPPCam();
            }
        }
    }

    /// <summary>
    /// Gives third person priority 10 over 0 for the rest. The bobber camera goes to -1 because
    /// Update only manages it in first person. isFPPCam is left for callers to set.
    /// </summary>
    public void SetTPPCam()
    {
        IsUnderwaterCameraEnabled.Value = false;
        underwaterCam.Priority = 0;
        fppVCam.Priority = 0;
        tppVCam.Priority = 10;
        CameraViewType.Value = global::CameraViewType.TPP;
        bobberVCam.Priority = -1;
    }

    /// <summary>
    /// Leaves the bobber priority to Update's first-person zoom handling.
    /// </summary>
    public void SetFPPCam()
    {
        IsUnderwaterCameraEnabled.Value = false;
        underwaterCam.Priority = 0;
        fppVCam.Priority = 10;
        tppVCam.Priority = 0;
        CameraViewType.Value = global::CameraViewType.FPP;
    }

    /// <summary>
    /// Points both views at the given target until CameraResetLookAt restores the defaults.
    /// </summary>
    public void CameraLookAt(Transform target)
    {
        fppVCam.LookAt = target;
        tppVCam.LookAt = target;
    }

    public void CameraResetLookAt()
    {
        fppVCam.LookAt = fppCamLook;
        tppVCam.LookAt = tppLookTarget;
    }
}

/*
 * Blends the FinalIK aim, look-at, full-body biped and arm solvers found on this GameObject. The
 * setter methods only record enable flags, plus optional targets or an instant weight snap.
 * IKUpdateHandler runs from whichever of Update, FixedUpdate or LateUpdate UpdateSelected names.
 * It updates the solvers and moves each weight toward 0 or 1 at transitionWeightTimeScale per
 * second. With Default, none of the three loops runs it.
 */
using RootMotion.FinalIK;
using UnityEngine;

public class PlayerIK : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField] private float transitionWeightTimeScale = 1;
    
    [Header("Hands")]
    [SerializeField] private Transform _LeftHandTransform;
    
    private LookAtIK _LookAtIK;
    private AimIK _AimIK;
    private FullBodyBipedIK _FullBodyIK;
    private ArmIK _ArmIK;
    
    private bool _isLeftHandEnabled;
    private bool _isRightHandEnabled;
    
    public bool isAimEnabled;
    
    private bool _isFishingLeftArmEnabled;

    #region Props

    public Transform CurrentTarget => _FullBodyIK.solver.leftHandEffector.target;
    public Transform LeftHandTransform => _LeftHandTransform;

    #endregion

    private void Awake()
    {
        _LookAtIK = GetComponent<LookAtIK>();
        _AimIK = GetComponent<AimIK>();
        _FullBodyIK = GetComponent<FullBodyBipedIK>();
        _ArmIK = GetComponent<ArmIK>();

        // Aim starts disabled, so its weight fades to 0 once the update loop runs.
        SetAimIK(false);
    }

    public void SetBipedIK(bool enabled)
    {
    }

    public void SetFishingLeftArm(bool enabled)
    {
        // This overload keeps the ArmIK target set earlier and only toggles the blend.
        _isFishingLeftArmEnabled = enabled;
    }
    
    public void SetFishingLeftArm(bool enabled, Transform target)
    {
        _isFishingLeftArmEnabled = enabled;
        _ArmIK.solver.arm.target = target;
    }


    /// <summary>
    /// that need to be in update loop because of IK 
    /// </summary>
    /// <param name="enabled"></param>
    /// <param name="instant"></param>
    public void SetBipedLeftHandIK(bool enabled, bool instant = false)
    {
        _isLeftHandEnabled = enabled;

        // An instant call snaps the arm mapping weight. Otherwise IKUpdateHandler fades it toward
        // the flag.
        if (instant)
        {
            _FullBodyIK.solver.leftArmMapping.weight = enabled ? 1f : 0f;
        }
    }

    public void SetBipedRightHandIK(bool enabled, bool instant = false)
    {
        _isRightHandEnabled = enabled;
        
        if(instant)
            _FullBodyIK.solver.rightArmMapping.weight = enabled ? 1f : 0f;
    }

    public void SetBipedLeftHandIK(bool enabled, Transform target, bool instant = false)
    {
        _isLeftHandEnabled = enabled;
        
        // Setting a null target here, as PlayerHandsController does for the right hand, clears the
        // effector target.
        _FullBodyIK.solver.leftHandEffector.target = target;
        
        if (instant )
        {
            _FullBodyIK.solver.leftArmMapping.weight = enabled ? 1f : 0f;
        }
    }

    public void SetBipedRightHandIK(bool enabled, Transform target, bool instant = false)
    {
        _isRightHandEnabled = enabled;
        
        _FullBodyIK.solver.rightHandEffector.target = target;
        
        if(instant)
            _FullBodyIK.solver.rightArmMapping.weight = enabled ? 1f : 0f;
    }

    public void SetAimIK(bool enabled)
    {
        isAimEnabled = enabled;
    }

    public enum UpdateType
    {
        Update,
        FixedUpdate,
        LateUpdate,
        /// <summary>
        /// Default matches none of the checks below, so no solver is updated or blended.
        /// </summary>
        Default
    }

    public UpdateType UpdateSelected;
    
    private void Update()
    {
        if (UpdateSelected != UpdateType.Update)
            return;
        
        IKUpdateHandler();
    }
    
    private void FixedUpdate()
    {
        if (UpdateSelected != UpdateType.FixedUpdate)
            return;
        
        IKUpdateHandler();
    }
    
    private void LateUpdate()
    {
        if (UpdateSelected != UpdateType.LateUpdate)
            return;
        
        IKUpdateHandler();
    }

    private void IKUpdateHandler()
    {
        _AimIK.UpdateSolverExternal();
        _LookAtIK.UpdateSolverExternal();
        _FullBodyIK.UpdateSolverExternal();
        _FullBodyIK.solver.Update();

        // At 60 fps with scale 1, each weight moves 1/60 per tick. This solve uses the weights
        // from the previous tick.
        _AimIK.solver.IKPositionWeight = Mathf.MoveTowards(_AimIK.solver.IKPositionWeight, isAimEnabled ? 1 : 0,
            Time.deltaTime * transitionWeightTimeScale);
        _FullBodyIK.solver.leftArmMapping.weight = Mathf.MoveTowards(_FullBodyIK.solver.leftArmMapping.weight,
            _isLeftHandEnabled ? 1 : 0,
            Time.deltaTime * transitionWeightTimeScale);
        _FullBodyIK.solver.rightArmMapping.weight = Mathf.MoveTowards(_FullBodyIK.solver.rightArmMapping.weight,
            _isRightHandEnabled ? 1 : 0,
            Time.deltaTime * transitionWeightTimeScale);
        // The full-body position weight follows either hand flag, so one hand alone still reaches
        // its target.
        _FullBodyIK.solver.IKPositionWeight = Mathf.MoveTowards(_FullBodyIK.solver.IKPositionWeight,
            _isLeftHandEnabled || _isRightHandEnabled ? 1f : 0f,
            Time.deltaTime * transitionWeightTimeScale);

        // Position and rotation weights both follow the fishing left arm flag, so the hand reaches
        // and orients to the reel's anchor together.
        _ArmIK.solver.IKPositionWeight = Mathf.MoveTowards(_ArmIK.solver.IKPositionWeight,
            _isFishingLeftArmEnabled ? 1 : 0,
            Time.deltaTime * transitionWeightTimeScale);
        _ArmIK.solver.IKRotationWeight = Mathf.MoveTowards(_ArmIK.solver.IKRotationWeight,
            _isFishingLeftArmEnabled ? 1 : 0,
            Time.deltaTime * transitionWeightTimeScale);
    }
}

/*
 * Drives a networked avatar that mirrors a player's first-person character. On the owning client,
 * Init links the local character and hides the avatar's model. Each Update then copies the
 * character's transform and animator parameters to the avatar and sends a few values through
 * UpdateSyncVars, which the server stores in SyncVars. On other clients, Update reads those
 * SyncVars to set the eye rotation, torso layer weight, IK for the current state, flashlight, waga
 * visibility and a per-avatar blend weight. UpdateLocal does nothing until Init has run.
 */
using ECM2.Examples.FirstPerson;
using FishNet.Object;
using FishNet.Object.Synchronizing;
using Obvious.Soap;
using System;
using System.Linq;
using UnityEngine;

public class MultiplayerAvatarControler : NetworkBehaviour
{
    /// <summary>
    /// Used as the Lerp factor, multiplied by Time.deltaTime, when easing the remote hand target.
    /// </summary>
    [SerializeField]
    [Range(0.5f, 30f)]
    [Tooltip("Low value => more smoothing, High value => less delay")]
    private float posRotLerpSpeed = 5f;

    [SerializeField]
    private SoapCustomVariable.FSMVariable playerState;
    [SerializeField]
    private Transform model;

    [SerializeField]
    private Transform eye;
    [SerializeField]
    private GameObjectVariable EyeGameObject;

    [SerializeField]
    private Transform rodParent;
    public Transform RodParent { get { return rodParent; } }

    [SerializeField]
    private Transform handCatchTarget;

    [SerializeField]
    private Light flashLight;

    [SerializeField]
    private PlayerIK playerIK;

    [SerializeField]
    private Waga waga;
    public Waga Waga { get { return waga; } }

    [SerializeField]
    private UnityEngine.Rigidbody PrecisePickBone;

    [SerializeField]
    private SOLRIVEX.MagicBlend.Runtime.MagicBlending magicBlending;

    [SerializeField]
    private GameObject distanceSource;

    /// <summary>
    /// These values are assigned only inside UpdateSyncVars on the server, using values sent by the
    /// owner, and are read by non-owners in UpdateRemote.
    /// </summary>
    public readonly SyncVar<Quaternion> eyeRotation = new();
    public readonly SyncVar<float> torsoLayerWeight = new();
    public readonly SyncVar<Vector3> leftHandTargetPosition = new();
    public readonly SyncVar<SoapCustomVariable.State> state = new();
    public readonly SyncVar<bool> isFlashLightOn = new();

    private FirstPersonCharacter firstPersonCharacter;
    private Animator animatorSource;
    private Animator animatorTarget;
    private RootMotion.FinalIK.FullBodyBipedIK fullBodyBipedIK;
    private Light localFlashlight;
    private MultiplayerFishingSetControler remotePlayerSet;
    private SOLRIVEX.MagicBlend.Runtime.MagicBlendAsset remoteBlendAsset;

    public SoapCustomVariable.State State { get { return state.Value; } }

    /// <summary>
    /// Raised only for the owning client's instance, and Init also ignores non-owners, so only that
    /// instance is linked to a local character.
    /// </summary>
    public static event Action<MultiplayerAvatarControler> OnStartLocal;

    public override void OnStartClient()
    {
        // Non-owners return before base.OnStartClient, so the base call and the event happen only
        // for the owner.
        if (!base.IsOwner)
        {
            return;
        }

        base.OnStartClient();
        OnStartLocal?.Invoke(this);
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        // Runs for owners and non-owners alike, unlike the owner-only work in OnStartClient.
        CleanupRemoteObjects();
    }

    public void Init(FirstPersonCharacter firstPersonCharacter)
    {
        if (!base.IsOwner)
        {
            return;
        }

        this.firstPersonCharacter = firstPersonCharacter;
        animatorSource = firstPersonCharacter.GetComponentInChildren<Animator>();
        animatorTarget = GetComponentInChildren<Animator>();
        fullBodyBipedIK = firstPersonCharacter.GetComponentInChildren<RootMotion.FinalIK.FullBodyBipedIK>();
        // The null-conditional leaves localFlashlight null when there is no FlashLight child, and
        // UpdateLocal then reports the flashlight as off.
        localFlashlight = firstPersonCharacter.GetComponentInChildren<FlashLight>()?.GetComponent<Light>();

        // Only the owner reaches this point, so the avatar's model renderers and flashlight are
        // hidden on the owning client alone.
        DisableRenderers();
        flashLight.enabled = false;
    }

    private void Update()
    {
        if (base.IsOwner)
        {
            UpdateLocal();
        }
        else
        {
            UpdateRemote();
        }
    }

    private void UpdateLocal()
    {
        // Returns until Init has stored the character, for example between spawning and the Init
        // call.
        if (firstPersonCharacter == null)
        {
            return;
        }

        transform.SetPositionAndRotation(
            firstPersonCharacter.transform.position,
            firstPersonCharacter.transform.rotation
        );

        SyncAnimators();

        // Sends one ServerRpc per frame. Missing sources fall back to defaults: identity for the
        // eye rotation, zero for the left-hand position and off for the flashlight.
        UpdateSyncVars(
            EyeGameObject.Value != null ? EyeGameObject.Value.transform.localRotation : Quaternion.identity,
            animatorSource.GetLayerWeight(1),
            fullBodyBipedIK.solver.leftHandEffector.target != null ? fullBodyBipedIK.solver.leftHandEffector.target.position : Vector3.zero,
            playerState.Value,
            localFlashlight ? localFlashlight.enabled : false
        );
    }

    private void UpdateRemote()
    {
        eye.localRotation = eyeRotation.Value;

        // Set lazily here because Init, the other place that assigns it, only runs for the owner.
        if (animatorTarget is null)
        {
            animatorTarget = GetComponentInChildren<Animator>();
        }
        animatorTarget.SetLayerWeight(1, torsoLayerWeight.Value);

        // All IK is switched off every frame and then re-enabled by the switch below, so a state
        // with no case leaves every IK off.
        playerIK.SetFishingLeftArm(false);
        playerIK.SetAimIK(false);
        playerIK.SetBipedLeftHandIK(false, false);
        playerIK.SetBipedRightHandIK(false, false);

        // Sync ik for state
        switch (state.Value)
        {
            case SoapCustomVariable.State.idle:
            case SoapCustomVariable.State.move:
                playerIK.SetAimIK(true);
                break;
            case SoapCustomVariable.State.fishing:
            case SoapCustomVariable.State.baitFlies:
            case SoapCustomVariable.State.fight:

                // The owner's objects are scanned only when there is no cached fishing set that is
                // still spawned, so the search does not repeat every frame.
                if (remotePlayerSet == null || !remotePlayerSet.IsSpawned)
                {
                    remotePlayerSet = Owner.Objects.FirstOrDefault(element => element.GetComponent<MultiplayerFishingSetControler>() != null)?.GetComponent<MultiplayerFishingSetControler>();
                }

                // With a spawned reel the left arm follows its FingersIKAnchor; without one the
                // arm stays off.
                if (remotePlayerSet && remotePlayerSet.SpawnedReel)
                {
                    playerIK.SetFishingLeftArm(true, remotePlayerSet.SpawnedReel.FingersIKAnchor);
                }
                else
                {
                    playerIK.SetFishingLeftArm(false);
                }

                playerIK.SetAimIK(true);
                break;
            case SoapCustomVariable.State.fishView:
            case SoapCustomVariable.State.collectFish:
            case SoapCustomVariable.State.throwFish:
                // Moves part of the way each frame: at posRotLerpSpeed 5 and 60 fps the factor is
                // about 0.083, so the target covers roughly 8% of the remaining gap per frame.
                handCatchTarget.position = Vector3.Lerp(handCatchTarget.position, leftHandTargetPosition.Value, Time.deltaTime * posRotLerpSpeed);
                playerIK.SetBipedLeftHandIK(true, handCatchTarget, false);
                break;
        }

        flashLight.enabled = isFlashLightOn.Value;

        // The waga is shown only in collectFish. It takes its yaw from PrecisePickBone each frame
        // and keeps its own pitch and roll.
        waga.gameObject.SetActive(state.Value == SoapCustomVariable.State.collectFish);
        Vector3 wagaRotation = waga.transform.eulerAngles;
        waga.transform.eulerAngles = new Vector3(wagaRotation.x, PrecisePickBone.transform.eulerAngles.y, wagaRotation.z);

        // Each remote avatar clones the serialized blend asset once, so changing globalWeight
        // affects only this avatar's copy and not the shared asset.
        if (remoteBlendAsset == null)
        {
            remoteBlendAsset = Instantiate(magicBlending.BlendAsset);
            magicBlending.SetMagicBlendAsset(remoteBlendAsset);
        }

        if (remoteBlendAsset != null)
        {
            // The blend is at full weight during collectFish and at zero in every other state.
            remoteBlendAsset.globalWeight = state.Value == SoapCustomVariable.State.collectFish ? 1.0f : 0.0f;
        }

        distanceSource.SetActive(true);
    }

    private void SyncAnimators()
    {
        // Parameters are matched by name hash, so the avatar's controller needs parameters with
        // the same names as the source controller.
        foreach (AnimatorControllerParameter param in animatorSource.parameters)
        {
            switch (param.type)
            {
                case AnimatorControllerParameterType.Bool:
                    bool boolValue = animatorSource.GetBool(param.nameHash);
                    animatorTarget.SetBool(param.nameHash, boolValue);
                    break;

                case AnimatorControllerParameterType.Float:
                    float floatValue = animatorSource.GetFloat(param.nameHash);
                    animatorTarget.SetFloat(param.nameHash, floatValue);
                    break;

                case AnimatorControllerParameterType.Int:
                    int intValue = animatorSource.GetInteger(param.nameHash);
                    animatorTarget.SetInteger(param.nameHash, intValue);
                    break;

                // GetBool on a trigger reads whether it is pending, so a trigger the avatar has
                // not yet consumed is not set a second time.
                case AnimatorControllerParameterType.Trigger:
                    // fix used to ensure the trigger is set one time only
                    if (animatorSource.GetBool(param.nameHash) && !animatorTarget.GetBool(param.nameHash))
                    {
                        animatorTarget.SetTrigger(param.nameHash);
                    }
                    break;
            }
        }
    }

    private void DisableRenderers()
    {
        foreach (Renderer r in model.GetComponentsInChildren<Renderer>())
        {
            r.enabled = false;
        }
    }

    /// <summary>
    /// The copy was made with Instantiate, so it has to be destroyed explicitly rather than going
    /// away with the component.
    /// </summary>
    private void CleanupRemoteObjects()
    {
        if (remoteBlendAsset != null)
        {
            Destroy(remoteBlendAsset);
        }
    }

    /// <summary>
    /// Runs on the server when the owner calls it. Assigning the SyncVars there lets FishNet
    /// replicate them to the other clients, which read them in UpdateRemote.
    /// </summary>
    [ServerRpc]
    private void UpdateSyncVars(Quaternion eyeRotation, float torsoLayerWeight, Vector3 leftHandTargetPosition, SoapCustomVariable.State state, bool isFlashLightOn)
    {
        this.eyeRotation.Value = eyeRotation;
        this.torsoLayerWeight.Value = torsoLayerWeight;
        this.leftHandTargetPosition.Value = leftHandTargetPosition;
        this.state.Value = state;
        this.isFlashLightOn.Value = isFlashLightOn;
    }
}

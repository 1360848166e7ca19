/*
 * Drives the player's Animator parameters and Final IK solvers from shared Soap variables and
 * events. OnEnable subscribes to state, bail, rod, gear and fish events, and OnDisable removes the
 * same handlers, so the two lists must stay paired. Event handlers switch IK components, layer
 * weights and the left-hand target. LateUpdate pushes movement, turn, ground and rod values to the
 * Animator each frame, then solves AimIK and full-body IK by hand.
 */
using DG.Tweening;
using Obvious.Soap;
using RootMotion.FinalIK;
using SoapCustomVariable;
using UnityEngine;

namespace UFS3.Old {
    public class PlayerAnimatorController : MonoBehaviourExtended {
        [SerializeField]
        private float mouseSensivity = 3f;

        [SerializeField] private Vector3Variable rotateVector;

        [SerializeField] private Vector2Variable rodPosition;
        [SerializeField] private BoolVariable isGrounded;
        [SerializeField] private FloatVariable currentMoveSpeed;
        [SerializeField] private BoolVariable isBailOpen;
        [SerializeField] private FSMVariable playerFSMState;
        [SerializeField] private ItemDataVariable currentRod;
        [SerializeField] private ScriptableEventItemData onGearUpdate;
        [SerializeField] private ScriptableEventFishData onFishCatched;
        [SerializeField] private ScriptableEventFishData onFishCollected;
        [SerializeField] private ScriptableEventFishData onFishRelease;

        [OwnComponent(ComponentSearchType.ThisGameObject)] private Animator animator;

        [OwnComponent(ComponentSearchType.ThisGameObject)] private FullBodyBipedIK fullBodyIK;
        [OwnComponent(ComponentSearchType.ThisGameObject)] private BipedIK bipedIK;
        [OwnComponent(ComponentSearchType.ThisGameObject)] private LookAtIK lookAtIK;
        [OwnComponent(ComponentSearchType.ThisGameObject)] private AimIK aimIK;

        [SerializeField] private Transform fishCatchTarget;

        /// <summary>
        /// Left-hand target in place before a catch, restored on release or collection; it is null
        /// until the first catch.
        /// </summary>
        private Transform previousLeftHandTarget;

        private void OnEnable() {
            playerFSMState.OnValueChanged += PlayerFSMState_OnValueChanged;
            isBailOpen.OnValueChanged += IsBailOpen_OnValueChanged;
            currentRod.OnValueChanged += CurrentRod_OnValueChanged;
            onGearUpdate.OnRaised += OnGearUpdate_OnRaised;
            onFishCatched.OnRaised += OnFishCatched_OnRaised;
            onFishCollected.OnRaised += OnFishCollected_OnRaised;
            onFishRelease.OnRaised += OnFishRelease_OnRaised;
        }

        private void OnDisable() {
            playerFSMState.OnValueChanged -= PlayerFSMState_OnValueChanged;
            isBailOpen.OnValueChanged -= IsBailOpen_OnValueChanged;
            currentRod.OnValueChanged -= CurrentRod_OnValueChanged;
            onGearUpdate.OnRaised -= OnGearUpdate_OnRaised;
            onFishCatched.OnRaised -= OnFishCatched_OnRaised;
            onFishCollected.OnRaised -= OnFishCollected_OnRaised;
            onFishRelease.OnRaised -= OnFishRelease_OnRaised;
        }

        private void OnFishRelease_OnRaised(FishData obj) {
            bipedIK.solvers.leftHand.target = previousLeftHandTarget;
        }

        private void OnFishCollected_OnRaised(FishData obj) {
            bipedIK.solvers.leftHand.target = previousLeftHandTarget;
        }

        private void OnFishCatched_OnRaised(FishData obj) {
            // The check stops a repeated catch event from saving fishCatchTarget itself as the
            // previous target, which would make the later restore do nothing.
            if (bipedIK.solvers.leftHand.target != fishCatchTarget.transform) {
                previousLeftHandTarget = bipedIK.solvers.leftHand.target;
                bipedIK.solvers.leftHand.target = fishCatchTarget.transform;
            }
        }

        /// <summary>
        /// Any non-null gear item turns full-body, aim and biped IK on, and null turns all three
        /// off; LookAtIK is left as it is.
        /// </summary>
        private void OnGearUpdate_OnRaised(BaseItemData item) {
            if (item != null) {
                fullBodyIK.enabled = true;
                aimIK.enabled = true;
                bipedIK.enabled = true;
            } else {
                fullBodyIK.enabled = false;
                aimIK.enabled = false;
                bipedIK.enabled = false;
            }
        }

        /// <summary>
        /// The right-arm layer is fully weighted while a rod is held and zeroed without one.
        /// </summary>
        private void CurrentRod_OnValueChanged(BaseItemData item) {
            if (item != null) {
                SetLayerWeight("R Arm", 1f);
            }
            else {
                SetLayerWeight("R Arm", 0f);
            }
        }

        /// <summary>
        /// Bail changes animate only in the prepare state: open crossfades the right arm to Hands,
        /// and closed crossfades it back to Idle.
        /// </summary>
        private void IsBailOpen_OnValueChanged(bool isOpen) {
            if (playerFSMState.Value == State.prepare) {
                var pickState = isOpen ? "Hands" : "Idle";
                PlayAnimation(pickState, "R Arm");
            }
        }

        private void PlayAnimation(string state, string layer) {
            // Crossfades over 0.3 of normalized time on the named layer; an unknown layer name
            // gives index -1.
            animator.CrossFade(state, 0.3f, animator.GetLayerIndex(layer));
        }

        private void SetLayerWeight(string layer, float weight) {
            animator.SetLayerWeight(animator.GetLayerIndex(layer), weight);
        }

        /// <summary>
        /// Only baitFlies and unlisted states fall through to the default, which crossfades the
        /// right arm to Idle; the other four cases do nothing.
        /// </summary>
        private void PlayerFSMState_OnValueChanged(State state) {
            switch (state) {
                case State.prepare:
                    break;
                case State.casting:
                    break;
                case State.fishing:
                    break;
                case State.fight:
                    break;
                case State.baitFlies:
                default:
                    PlayAnimation("Idle", "R Arm");
                    break;
            }
        }

        /// <summary>
        /// Tweens the left-hand position weight and the arm mapping weight to 1 or 0, and the
        /// shoulder weight to 0.081 or 0, over 0.15 s.
        /// </summary>
        private void DoLeftHandIK(bool enabled) {
            var leftHand = fullBodyIK.solver.leftHandEffector;
            var leftHandMapping = fullBodyIK.solver.leftArmMapping;
            var leftShoulder = fullBodyIK.solver.leftShoulderEffector;
            float seconds = 0.15f;

            DOTween.To(() => { return leftHand.positionWeight; }, x => { leftHand.positionWeight = x; },
                enabled ? 1f : 0f, seconds);
            DOTween.To(() => { return leftHandMapping.weight; }, x => { leftHandMapping.weight = x; },
                enabled ? 1f : 0f, seconds);
            DOTween.To(() => { return leftShoulder.positionWeight; }, x => { leftShoulder.positionWeight = x; },
                enabled ? 0.081f : 0f, seconds);
        }


        private void LateUpdate() {
            // Lerps toward speed / 5, so a speed of 5 maps to 1. At 60 fps t is about 0.42 per
            // frame, and because Lerp clamps t, below 40 fps the value snaps straight to the
            // target. The result is then clamped to 0..1.
            var forward = Mathf.Lerp(animator.GetFloat("Forward"), currentMoveSpeed.Value / 5f,
                Time.deltaTime * 25);
            animator.SetFloat("Forward", Mathf.Clamp01(forward));

            float turnValue = 0;
            // Dead zone: a rotation y within ±0.4 gives no turn. Beyond it y is halved and
            // clamped, so 1 gives 0.5 and 3 gives 1.
            if (Mathf.Abs(rotateVector.Value.y) > 0.4f) {
                turnValue = Mathf.Clamp(rotateVector.Value.y / 2f, -1, 1);
            }

            // MoveTowards at 2 units per second, so a swing from -1 to 1 takes one second at any
            // frame rate.
            float turn = Mathf.MoveTowards(animator.GetFloat("Turn"), turnValue,
                Time.deltaTime * 2f);
            animator.SetFloat("Turn", turn);

            animator.SetBool("OnGround", isGrounded);
            animator.SetFloat("RodRight", rodPosition.Value.x);
            animator.SetFloat("RodFront", rodPosition.Value.y);

            // The solvers run after the Animator values are set, aim first, so the full-body pass
            // works on the aimed pose.
            aimIK.UpdateSolverExternal();
            fullBodyIK.UpdateSolverExternal();
        }
    }
}

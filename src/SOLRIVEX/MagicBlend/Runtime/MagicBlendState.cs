/*
 * An animator state behaviour that, on entering its state, passes its MagicBlendAsset to the
 * MagicBlending component on the animator's object, using the current transition's duration as the
 * blend time and linear blending. The component is cached after the first successful lookup. If
 * the component is missing, the call does nothing and the lookup is retried on the next entry.
 */
using UnityEngine;

namespace SOLRIVEX.MagicBlend.Runtime
{
    public class MagicBlendState : StateMachineBehaviour
    {
        [SerializeField] private MagicBlendAsset magicBlendAsset;

        private bool _isInitialized;

        private MagicBlending _magicBlending;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!_isInitialized)
            {
                _magicBlending = animator.gameObject.GetComponent<MagicBlending>();

                if (_magicBlending == null)
                    return;

                _isInitialized = true;
            }

            // Read for this state's layer, so the blend time matches the transition currently
            // leading into the state.
            var blendDuration = animator.GetAnimatorTransitionInfo(layerIndex).duration;
            
            _magicBlending.UpdateMagicBlendAsset(magicBlendAsset, new MagicBlendingData
            {
                blendTime = blendDuration,
                useLinear = true
            }, false);
        }
    }
}

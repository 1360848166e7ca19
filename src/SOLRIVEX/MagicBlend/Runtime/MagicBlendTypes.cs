/*
 * Serializable animation blend settings: per-chain weights, blend-out choices, and an overlay clip
 * with mask and weight.
 */
using UnityEngine;

namespace SOLRIVEX.MagicBlend.Runtime
{
    [System.Serializable]
    public struct LayeredBlend
    {
        [SOLRIVEX.KAnimationCore.Runtime.Attributes.CustomElementChainDrawer(false, true)]
        public SOLRIVEX.KAnimationCore.Runtime.Rig.KRigElementChain layer;
        /// <summary>
        /// Range limits these weights to 0 to 1 only in the Inspector; values assigned from code
        /// are not clamped by the attribute.
        /// </summary>
        [Range(0f, 1f)] public float baseWeight;
        [Range(0f, 1f)] public float additiveWeight;
        [Range(0f, 1f)] public float localWeight;
    }

    public enum MagicBlendOutType
    {
        DoNotBlendOut = 0,
        AutoBlendOut = 1,
        AutoBlendOutToPreviousAsset = 2,
    }

    [System.Serializable]
    public struct OverrideOverlay
    {
        public AnimationClip overlay;
        public AvatarMask mask;
        [Range(0f, 1f)] public float weight;
    }
}

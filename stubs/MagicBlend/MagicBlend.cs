// Stand-in for KINEMATION Magic Blend (here under the SOLRIVEX namespaces): the blending component and its asset,
// holders of the blend weight and of the last blend data.
using UnityEngine;

namespace SOLRIVEX.MagicBlend.Runtime
{
    public class MagicBlendAsset : ScriptableObject
    {
        public float globalWeight;
    }

    public class MagicBlending : MonoBehaviour
    {
        public MagicBlendAsset BlendAsset;

        void Awake() => BlendAsset ??= ScriptableObject.CreateInstance<MagicBlendAsset>();

        /// <summary>The blend data of the last UpdateMagicBlendAsset call.</summary>
        public MagicBlendingData BlendingData;

        public void SetMagicBlendAsset(MagicBlendAsset asset) => BlendAsset = asset;

        /// <summary>Switches to the asset over the data's blend time (at once when ignoreBlending); null is ignored.</summary>
        public void UpdateMagicBlendAsset(MagicBlendAsset newAsset, MagicBlendingData blendingData = default, bool ignoreBlending = false)
        {
            if (newAsset == null) return;
            BlendAsset = newAsset;
            if (ignoreBlending) blendingData.blendTime = 0f;
            BlendingData = blendingData;
        }
    }

    public struct MagicBlendingData
    {
        public float blendTime;
        public bool useLinear;
    }

    /// <summary>One bone's stream handle in a blend job.</summary>
    public struct BlendStreamAtom
    {
        public UnityEngine.Animations.TransformStreamHandle handle;
    }
}

namespace SOLRIVEX.KAnimationCore.Runtime.Core { internal static class Placeholder { } }

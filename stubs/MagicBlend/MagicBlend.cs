// Stand-in for KINEMATION Magic Blend (here under the SOLRIVEX namespaces): the blending component and its asset,
// holders of the blend weight.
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

        public void SetMagicBlendAsset(MagicBlendAsset asset) => BlendAsset = asset;
    }
}

namespace SOLRIVEX.KAnimationCore.Runtime.Core { internal static class Placeholder { } }

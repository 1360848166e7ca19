// Stand-in for KINEMATION KAnimationCore (here under SOLRIVEX.KAnimationCore): the rig component, element chains and
// the chain drawer attribute.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLRIVEX.KAnimationCore.Runtime.Rig
{
    /// <summary>The rig's bones in order; with none listed, the whole hierarchy under it.</summary>
    public class KRigComponent : MonoBehaviour
    {
        [SerializeField] private List<Transform> hierarchy = new List<Transform>();

        public Transform[] GetRigTransforms()
        {
            if (hierarchy.Count == 0) hierarchy.AddRange(GetComponentsInChildren<Transform>(true));
            return hierarchy.ToArray();
        }
    }

    [Serializable]
    public class KRigElementChain { }
}

namespace SOLRIVEX.KAnimationCore.Runtime.Attributes
{
    /// <summary>Inspector drawing only.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class CustomElementChainDrawerAttribute : Attribute
    {
        public CustomElementChainDrawerAttribute(bool drawLayerName, bool drawTextField) { }
    }
}

// Stand-in for Unity's volume framework (UnityEngine.Rendering): profiles of override components holding values.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    /// <summary>profile gives a per-volume copy of sharedProfile (its components instantiated), made on first use.</summary>
    public class Volume : MonoBehaviour
    {
        public VolumeProfile sharedProfile;

        VolumeProfile _internalProfile;

        public VolumeProfile profile
        {
            get
            {
                if (_internalProfile == null)
                {
                    _internalProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null)
                    {
                        _internalProfile.name = sharedProfile.name;
                        foreach (VolumeComponent c in sharedProfile.components) _internalProfile.components.Add(Instantiate(c));
                    }
                }
                return _internalProfile;
            }
            set => _internalProfile = value;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>The first component of exactly type T.</summary>
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
                if (c != null && c.GetType() == typeof(T))
                {
                    component = (T)c;
                    return true;
                }
            component = null;
            return false;
        }
    }

    /// <summary>
    /// This stub's component has no members, unlike Unity's VolumeComponent, which has an active
    /// flag and a list of its parameters; only the fields a subclass declares are held here.
    /// </summary>
    public class VolumeComponent : ScriptableObject
    {
    }

    [Serializable]
    public class VolumeParameter<T>
    {
        public bool overrideState;
        protected T m_Value;

        public VolumeParameter(T value, bool overrideState = false)
        {
            m_Value = value;
            this.overrideState = overrideState;
        }

        public virtual T value { get => m_Value; set => m_Value = value; }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    /// <summary>A float kept at or above min.</summary>
    [Serializable]
    public class MinFloatParameter : VolumeParameter<float>
    {
        public float min;

        public MinFloatParameter(float value, float min, bool overrideState = false) : base(Mathf.Max(value, min), overrideState)
        {
            this.min = min;
        }

        public override float value { get => m_Value; set => m_Value = Mathf.Max(value, min); }
    }
}

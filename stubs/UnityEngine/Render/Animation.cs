// Stand-in for UnityEngine.Animator and animation assets: the Animator keeps its parameters, layer weights and played state; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo { }

    public struct AnimatorTransitionInfo
    {
        internal float _duration;
        /// <summary>The duration of the running transition; 0 when none runs.</summary>
        public float duration => _duration;
    }

    /// <summary>Receives state messages; the stand-in Animator has no state machine that sends them.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; set by whoever builds the clip.</summary>
        [field: SerializeField] public float length { get; set; }
    }

    public class AvatarMask : Object { }

    /// <summary>
    /// Parameters are created by the first Set call (name or hash) with that setter's type and
    /// listed in <see cref="parameters"/> in that order. Triggers stay set (GetBool reads them).
    /// Layers are named by the host in <see cref="LayerNames"/>; the base layer's weight is 1.
    /// A cross-fade counts as a running transition for its duration in seconds of game time.
    /// </summary>
    public class Animator : Behaviour
    {
        class Param
        {
            public AnimatorControllerParameter info;
            public float f;
            public int i;
            public bool b;
        }

        List<Param> _order;
        Dictionary<int, Param> _params;
        Dictionary<int, (float start, float duration)> _transitions;
        [SerializeField] float[] m_LayerWeights;

        /// <summary>Host-facing: the controller's layer names, index = layer index.</summary>
        public string[] LayerNames = { "Base Layer" };

        [field: SerializeField] public bool keepAnimatorStateOnDisable { get; set; }

        List<Param> Order => _order ??= new List<Param>();
        Dictionary<int, Param> Params => _params ??= new Dictionary<int, Param>();
        Dictionary<int, (float start, float duration)> Transitions => _transitions ??= new Dictionary<int, (float, float)>();

        static readonly Dictionary<int, string> _hashNames = new Dictionary<int, string>();

        /// <summary>A stable hash of the name (CRC-32 of its UTF-8 bytes); the name is remembered for parameters set by hash.</summary>
        public static int StringToHash(string name)
        {
            int hash = Crc32(name);
            lock (_hashNames) _hashNames[hash] = name ?? "";
            return hash;
        }

        static int Crc32(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte by in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= by;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new AnimatorControllerParameter[Order.Count];
                for (int k = 0; k < list.Length; k++)
                {
                    AnimatorControllerParameter p = Order[k].info;
                    list[k] = new AnimatorControllerParameter { name = p.name, nameHash = p.nameHash, type = p.type };
                }
                return list;
            }
        }

        Param Get(int hash, string name, AnimatorControllerParameterType type)
        {
            if (!Params.TryGetValue(hash, out Param p))
            {
                if (name == null) lock (_hashNames) _hashNames.TryGetValue(hash, out name);
                p = new Param { info = new AnimatorControllerParameter { name = name ?? "", nameHash = hash, type = type } };
                Params[hash] = p;
                Order.Add(p);
            }
            else if (name != null && p.info.name.Length == 0) p.info.name = name;
            return p;
        }

        public void SetFloat(string name, float value) => Get(StringToHash(name), name, AnimatorControllerParameterType.Float).f = value;
        public void SetFloat(int id, float value) => Get(id, null, AnimatorControllerParameterType.Float).f = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Params.TryGetValue(id, out Param p) ? p.f : 0f;

        public void SetBool(string name, bool value) => SetOn(Get(StringToHash(name), name, AnimatorControllerParameterType.Bool), value);
        public void SetBool(int id, bool value) => SetOn(Get(id, null, AnimatorControllerParameterType.Bool), value);
        public bool GetBool(int id) => Params.TryGetValue(id, out Param p) && p.b;

        public void SetInteger(int id, int value) => Get(id, null, AnimatorControllerParameterType.Int).i = value;
        public int GetInteger(int id) => Params.TryGetValue(id, out Param p) ? p.i : 0;

        public void SetTrigger(int id) => SetOn(Get(id, null, AnimatorControllerParameterType.Trigger), true);

        // Clip events: the clip that a bool or trigger parameter starts sends its events (messages to this
        // GameObject) at their times while the parameter stays on; the table is src/Resources/AnimatorClipEvents.json.
        class ClipEvent { public string parameter; public float time; public string function; }
        static List<ClipEvent> _clipEvents;
        static readonly List<(Animator animator, Param param, float at, string function)> _pendingEvents = new List<(Animator, Param, float, string)>();

        static List<ClipEvent> ClipEvents
        {
            get
            {
                if (_clipEvents != null) return _clipEvents;
                string file = System.IO.Path.Combine(Resources.Folder, "AnimatorClipEvents.json");
                _clipEvents = System.IO.File.Exists(file)
                    ? Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClipEvent>>(System.IO.File.ReadAllText(file)) : new List<ClipEvent>();
                return _clipEvents;
            }
        }

        void SetOn(Param p, bool value)
        {
            if (value && !p.b)
                foreach (ClipEvent e in ClipEvents)
                    if (e.parameter == p.info.name) _pendingEvents.Add((this, p, Time.time + e.time, e.function));
            p.b = value;
        }

        /// <summary>Sends the clip events that are due (called by the frame step after Update).</summary>
        internal static void FireClipEvents()
        {
            foreach (var e in _pendingEvents.ToArray())
            {
                if (e.at > Time.time + 1e-5f) continue;
                _pendingEvents.Remove(e);
                if (e.animator != null && e.animator.isActiveAndEnabled && e.param.b)
                    e.animator.gameObject.SendMessage(e.function, null, SendMessageOptions.DontRequireReceiver);
            }
        }

        public int GetLayerIndex(string layerName) => LayerNames == null ? -1 : System.Array.IndexOf(LayerNames, layerName);

        float[] Weights
        {
            get
            {
                int n = LayerNames?.Length ?? 0;
                if (m_LayerWeights == null || m_LayerWeights.Length != n)
                {
                    float[] w = m_LayerWeights ?? new float[0];
                    System.Array.Resize(ref w, n);
                    m_LayerWeights = w;
                }
                return m_LayerWeights;
            }
        }

        /// <summary>1 for the base layer, 0 for an unknown layer.</summary>
        public float GetLayerWeight(int layerIndex)
        {
            if (layerIndex == 0) return 1f;
            return layerIndex > 0 && layerIndex < Weights.Length ? Weights[layerIndex] : 0f;
        }

        /// <summary>The base layer and unknown layers keep their weight.</summary>
        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex > 0 && layerIndex < Weights.Length) Weights[layerIndex] = weight;
        }

        public void Play(string stateName) => Play(stateName, -1);
        public void Play(string stateName, int layer)
            => Transitions.Remove(layer < 0 ? 0 : layer);

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1)
            => Transitions[layer < 0 ? 0 : layer] = (Time.time, normalizedTransitionDuration);

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            if (Transitions.TryGetValue(layerIndex, out var t) && Time.time < t.start + t.duration)
                return new AnimatorTransitionInfo { _duration = t.duration };
            return default;
        }
    }
}

// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): runtime listeners plus the persistent calls a scene holds.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>
    /// How a persistent call gets its argument: from the event, none, or a fixed value.
    /// </summary>
    internal enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Int,
        String,
    }

    /// <summary>
    /// A call stored as the scene would hold it (target object, method name, fixed argument), so
    /// Instantiate copies it and remaps its target inside a cloned hierarchy.
    /// </summary>
    [Serializable]
    internal sealed class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal string m_StringArgument;

        [NonSerialized] private Type _cachedType;
        [NonSerialized] private MethodInfo _cachedMethod;

        /// <summary>
        /// Every stored call runs here, in this stub. Unity also keeps a call state on each
        /// persistent call (Off, EditorAndRuntime, RuntimeOnly) and skips calls that are set to
        /// Off.
        /// </summary>
        internal void Invoke(object[] eventArgs, Type[] eventTypes)
        {
            if (m_Target == null)
            {
                return;
            }
            Type targetType = m_Target.GetType();
            if (_cachedMethod == null || _cachedType != targetType)
            {
                _cachedMethod = FindMethod(targetType, eventTypes);
                _cachedType = targetType;
            }
            if (_cachedMethod == null)
            {
                Debug.LogError($"UnityEvent: no method {m_MethodName} on {targetType.Name}");
                return;
            }
            // Unity's PersistentListenerMode also has Object, Float and Bool modes. In this stub,
            // any mode after Int falls into the last arm and passes the string argument.
            object[] args = m_Mode switch
            {
                PersistentListenerMode.EventDefined => eventArgs,
                PersistentListenerMode.Void => Array.Empty<object>(),
                PersistentListenerMode.Int => new object[] { m_IntArgument },
                _ => new object[] { m_StringArgument },
            };
            _cachedMethod.Invoke(m_Target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        private MethodInfo FindMethod(Type targetType, Type[] eventTypes)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = targetType; t != null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == m_MethodName && Accepts(m.GetParameters(), eventTypes))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        private bool Accepts(ParameterInfo[] ps, Type[] eventTypes)
        {
            switch (m_Mode)
            {
                case PersistentListenerMode.EventDefined:
                    if (ps.Length != eventTypes.Length)
                    {
                        return false;
                    }
                    for (int i = 0; i < ps.Length; i++)
                    {
                        if (ps[i].ParameterType != eventTypes[i])
                        {
                            return false;
                        }
                    }
                    return true;
                case PersistentListenerMode.Void:
                    return ps.Length == 0;
                case PersistentListenerMode.Int:
                    return ps.Length == 1 && ps[0].ParameterType == typeof(int);
                default:
                    return ps.Length == 1 && ps[0].ParameterType == typeof(string);
            }
        }
    }

    /// <summary>
    /// Shared part of the UnityEvents: persistent calls run first, then runtime listeners, each from
    /// a snapshot, so listeners may be added or removed while the event is invoked.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [NonSerialized] private Delegate[] _runtimeCalls;

        internal void AddPersistentCall(PersistentCall call)
        {
            (m_PersistentCalls ??= new List<PersistentCall>()).Add(call);
        }

        protected void AddCall(Delegate call)
        {
            if (call is null)
            {
                return;
            }
            Delegate[] old = _runtimeCalls ?? Array.Empty<Delegate>();
            var calls = new Delegate[old.Length + 1];
            old.CopyTo(calls, 0);
            calls[old.Length] = call;
            _runtimeCalls = calls;
        }

        protected void RemoveCall(Delegate call)
        {
            if (_runtimeCalls != null)
            {
                _runtimeCalls = Array.FindAll(_runtimeCalls, d => !d.Equals(call));
            }
        }

        /// <summary>
        /// Runs the persistent calls and returns the runtime listeners to call (never null).
        /// </summary>
        protected Delegate[] PrepareInvoke(object[] eventArgs, Type[] eventTypes)
        {
            if (m_PersistentCalls != null && m_PersistentCalls.Count > 0)
            {
                foreach (PersistentCall call in m_PersistentCalls.ToArray())
                {
                    call.Invoke(eventArgs, eventTypes);
                }
            }
            return _runtimeCalls ?? Array.Empty<Delegate>();
        }

        internal bool HasPersistentCalls => m_PersistentCalls != null && m_PersistentCalls.Count > 0;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private static readonly Type[] s_types = Type.EmptyTypes;

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in PrepareInvoke(Array.Empty<object>(), s_types))
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private static readonly Type[] s_types = { typeof(T0) };

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            object[] args = HasPersistentCalls ? new object[] { arg0 } : null;
            foreach (Delegate d in PrepareInvoke(args, s_types))
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        private static readonly Type[] s_types = { typeof(T0), typeof(T1) };

        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0, T1> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            object[] args = HasPersistentCalls ? new object[] { arg0, arg1 } : null;
            foreach (Delegate d in PrepareInvoke(args, s_types))
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}

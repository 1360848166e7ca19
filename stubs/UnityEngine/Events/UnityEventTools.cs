// Stand-in for UnityEditor.Events.UnityEventTools: lets the host store a UnityEvent call the way a scene holds it.
using System;
using UnityEngine.Events;

namespace UnityEditor.Events
{
    /// <summary>
    /// Adds persistent calls (target object + method name + fixed argument) to a UnityEvent. Unlike
    /// AddListener, these are copied by Instantiate, with the target remapped inside a clone.
    /// The delegate's target must be a UnityEngine.Object.
    /// </summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            Add(unityEvent, call, PersistentListenerMode.EventDefined, null);
        }

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            Add(unityEvent, call, PersistentListenerMode.EventDefined, null);
        }

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call)
        {
            Add(unityEvent, call, PersistentListenerMode.Void, null);
        }

        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            Add(unityEvent, call, PersistentListenerMode.Int, c => c.m_IntArgument = argument);
        }

        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument)
        {
            Add(unityEvent, call, PersistentListenerMode.String, c => c.m_StringArgument = argument);
        }

        private static void Add(UnityEventBase unityEvent, Delegate call, PersistentListenerMode mode, Action<PersistentCall> setArgument)
        {
            if (unityEvent == null || call == null)
            {
                throw new ArgumentNullException(unityEvent == null ? nameof(unityEvent) : nameof(call));
            }
            if (!(call.Target is UnityEngine.Object target))
            {
                throw new ArgumentException("A persistent listener needs a method of a UnityEngine.Object.", nameof(call));
            }
            var persistent = new PersistentCall { m_Target = target, m_MethodName = call.Method.Name, m_Mode = mode };
            setArgument?.Invoke(persistent);
            unityEvent.AddPersistentCall(persistent);
        }
    }
}

// Stand-in for Unity's runtime basics: message lookup by name, coroutine yield types, Time and Debug.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Finds and calls Unity messages (Awake, Update, OnTriggerEnter...) by name, private ones too.</summary>
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> _cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name, int argCount)
            => _cache.GetOrAdd((type, name, argCount), k =>
            {
                for (Type t = k.Item1; t != null && t != typeof(object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(Flags))
                        if (m.Name == k.Item2 && m.GetParameters().Length == k.Item3 && !m.IsGenericMethodDefinition) return m;
                return null;
            });

        /// <summary>Calls a parameterless message; an exception is logged, as Unity does, and not thrown on.</summary>
        internal static object Call(Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (Exception e) { Engine.LogException(e); return null; }
        }

        /// <summary>Calls a message with one argument if the receiver takes one, else without; false when none exists.</summary>
        internal static bool Send(Object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            object[] args = new[] { arg };
            if (m == null || (arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
            {
                m = Find(target.GetType(), name, 0);
                args = null;
            }
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) Engine.StartCoroutine(mb, e);
            }
            catch (Exception e) { Engine.LogException(e); }
            return true;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal int yieldedFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class Time
    {
        internal static bool inFixedStep;
        static float _delta;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : _delta * timeScale;
        public static float unscaledDeltaTime => _delta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// This is the sum of the simulated frame steps, not real elapsed time, while Unity
        /// measures wall-clock time since startup.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        internal static void Advance(float dt)
        {
            _delta = dt;
            // Each frame step overwrites fixedDeltaTime with the scaled frame delta, so a value
            // the game sets lasts only until the next Advance, while Unity keeps the fixed step
            // that was set, whatever the frame time.
            fixedDeltaTime = dt * timeScale;
            time += dt * timeScale;
            unscaledTime += dt;
            frameCount++;
        }

        internal static void ResetAll()
        {
            time = unscaledTime = 0f;
            _delta = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where log lines go; the host may point it elsewhere. Null silences the log.</summary>
        public static Action<LogType, string> Sink = (type, msg) => Console.Error.WriteLine(type == LogType.Log ? msg : $"[{type}] {msg}");

        static void Write(LogType type, object message) => Sink?.Invoke(type, message?.ToString() ?? "Null");
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        /// <summary>
        /// The context object is ignored, while Unity uses it to link the message to that object.
        /// </summary>
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        /// <summary>
        /// DrawLine and DrawRay do nothing here, while Unity draws them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
    }
}

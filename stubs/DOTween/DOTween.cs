// Stand-in for DOTween (DG.Tweening): the tween manager, advanced by the host's frame step.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Easing curves. Tweeners default to OutQuad, sequences to Linear.</summary>
    public enum Ease
    {
        Linear,
        OutQuad
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>Creates and runs tweens; the host calls ManualUpdate once per frame.</summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool updating;

        /// <summary>A new float tween from getter() to endValue, starting with the next update.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new ValueTweener<float>(getter, setter, endValue, duration, TweenMath.Lerp));
        }

        /// <summary>A new empty sequence that plays on its own (no target until SetTarget).</summary>
        public static Sequence Sequence()
        {
            return Register(new Sequence());
        }

        /// <summary>Kills (or completes, then kills) every running tween whose target is the given object.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null)
            {
                return 0;
            }
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && !t.isSequenced && ReferenceEquals(t.target, targetOrId))
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Kills every tween; the host and tests use it to reset between runs.</summary>
        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && !t.isSequenced)
                {
                    t.DoKill(complete);
                    count++;
                }
            }
            if (!updating)
            {
                tweens.Clear();
            }
            return count;
        }

        /// <summary>
        /// Advances every active tween by the frame time (unscaledDeltaTime for ones that ignore the time scale).
        /// Tweens created during this call start with the next one. A tween whose target or link is a
        /// destroyed UnityEngine.Object is killed instead of updated.
        /// </summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            if (updating)
            {
                return;
            }
            updating = true;
            try
            {
                int count = tweens.Count;
                for (int i = 0; i < count; i++)
                {
                    Tween t = tweens[i];
                    if (!t.active || t.isSequenced)
                    {
                        continue;
                    }
                    if (IsDestroyed(t.target) || IsDestroyed(t.link))
                    {
                        t.DoKill(false);
                        continue;
                    }
                    try
                    {
                        t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
                    }
                    catch (Exception e)
                    {
                        // Safe mode: a tween whose setter throws is killed, the frame goes on.
                        UnityEngine.Debug.LogWarning("DOTween: a tween was killed after an error: " + e);
                        t.DoKill(false);
                    }
                }
            }
            finally
            {
                tweens.RemoveAll(t => !t.active || t.isSequenced);
                updating = false;
            }
        }

        internal static T Register<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static bool IsDestroyed(object o)
        {
            return o is UnityEngine.Object uo && uo == null;
        }
    }

    /// <summary>Tweens that are not tied to a property.</summary>
    public static class DOVirtual
    {
        /// <summary>Calls back once after the delay; by default in unscaled time, as DOTween does.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.delay = Math.Max(0f, delay);
            s.isIndependentUpdate = ignoreTimeScale;
            s.onStepComplete = callback;
            return s;
        }
    }
}

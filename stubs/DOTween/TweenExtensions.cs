// Stand-in for DOTween (DG.Tweening): chained settings, callbacks, control and sequence building.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Chained settings and callbacks (set them right after creating the tween).</summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>Applies a setting to a live tween; a killed one is left as it is.</summary>
        static T Set<T>(T t, System.Action<T> apply) where T : Tween
        {
            if (t != null && t.active) apply(t);
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active && !t.started)
            {
                t.delay = delay > 0f ? delay : 0f;
                t.elapsedDelay = 0f;
            }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween => Set(t, x => x.ease = ease);

        /// <summary>-1 loops forever; Yoyo plays every second loop backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active && !t.isSequenced)
            {
                t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>The object DOTween.Kill(target) and safe mode look at.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween => Set(t, x => x.target = target);

        /// <summary>Kills the tween when the GameObject is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween => Set(t, x => x.link = gameObject);

        /// <summary>Runs once, when the tween first plays after its delay.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onStart = action);

        /// <summary>Runs after each update that moved the tween (not during its delay).</summary>
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onUpdate = action);

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween => Set(t, x => x.onComplete = action);

        /// <summary>Adds a tween at the end of the sequence (after its own delay).</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active && !s.started)
            {
                s.Insert(s.duration, t);
            }
            return s;
        }

        /// <summary>Adds a tween at the start of the previously added one (after its own delay).</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active && !s.started)
            {
                s.Insert(s.LastInsert, t);
            }
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active && !s.started)
            {
                s.AddInterval(interval);
            }
            return s;
        }

        /// <summary>Calls back when the sequence reaches its current end.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && !s.started && callback != null)
            {
                s.AddCallback(callback);
            }
            return s;
        }
    }

    /// <summary>Control of a created tween.</summary>
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isComplete)
            {
                t.isPlaying = true;
            }
            return t;
        }

        /// <summary>Kills the tween; with complete it first jumps to the end (OnComplete runs).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && !t.isSequenced)
            {
                t.DoKill(complete);
            }
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }
    }
}

// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, stepped by the frame time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A running animation: delay, then duration per loop, with its callbacks.</summary>
    public abstract class Tween
    {
        internal object target;
        internal GameObject link;
        internal float delay;
        internal float elapsedDelay;
        internal float duration;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool started;
        internal bool isComplete;
        internal bool isSequenced;
        internal bool completing;
        internal TweenCallback onStart;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;

        /// <summary>Reads the start values; runs once, when the tween first plays after its delay.</summary>
        internal abstract void Startup();

        /// <summary>Shows the state at a position inside one loop (0..duration), mirrored on Yoyo's way back.</summary>
        internal abstract void Render(int loop, float position, bool backward);

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        /// <summary>Frame step of a top-level tween: delay first, the rest of the time goes on.</summary>
        internal void Advance(float dt)
        {
            if (!active || !isPlaying || isComplete)
            {
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay)
                {
                    return;
                }
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            GotoElapsed(elapsed + dt);
        }

        /// <summary>Goes to a time past the delay (across loops) and raises the callbacks it crosses.</summary>
        internal void GotoElapsed(float to)
        {
            if (!started)
            {
                started = true;
                Startup();
                Call(onStart);
                if (!active)
                {
                    return;
                }
            }
            float full = FullDuration;
            bool done = to >= full;
            if (done)
            {
                to = full;
            }
            elapsed = to;
            int loop;
            float position;
            if (done)
            {
                loop = Math.Max(0, loops - 1);
                position = duration;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                position = 0f;
            }
            else
            {
                loop = (int)(to / duration);
                position = to - loop * duration;
            }
            isComplete = false;
            Render(loop, position, loopType == LoopType.Yoyo && loop % 2 == 1);
            Call(onUpdate);
            if (done && active)
            {
                isComplete = true;
                isPlaying = false;
                Call(onStepComplete);
                Call(onComplete);
                if (autoKill && !isSequenced)
                {
                    DoKill(false);
                }
            }
        }

        /// <summary>
        /// Goes to the end at once (not for infinite loops); OnComplete runs, a sequence's own
        /// AppendCallback callbacks do not (as DOTween's Complete()).
        /// </summary>
        internal void DoComplete()
        {
            if (!active || isComplete || loops < 0)
            {
                return;
            }
            elapsedDelay = delay;
            completing = true;
            try
            {
                GotoElapsed(FullDuration);
            }
            finally
            {
                completing = false;
            }
        }

        internal void DoKill(bool complete)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                DoComplete();
                if (!active)
                {
                    return;
                }
            }
            active = false;
            isPlaying = false;
            // Killing a tween here only passes the kill on to the tweens nested in a sequence.
            // This stub has no OnKill callback, whereas DOTween raises a tween's OnKill callback
            // when the tween is killed.
            OnKilled();
        }

        internal virtual void OnKilled()
        {
        }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                // Safe mode, as DOTween: an error in a callback is reported and the tween goes on.
                UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e);
            }
        }
    }

    /// <summary>A tween of one value from its start (read when it starts) to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener(float duration)
        {
            this.duration = Math.Max(0f, duration);
            ease = Ease.OutQuad;
        }

        internal override void Render(int loop, float position, bool backward)
        {
            float t = duration <= 0f ? 1f : position / duration;
            if (backward)
            {
                t = 1f - t;
            }
            Apply(TweenMath.Evaluate(ease, t));
        }

        /// <summary>Sets the value at the eased fraction (0 = start, 1 = end exactly).</summary>
        internal abstract void Apply(float eased);
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly T endValue;
        private readonly Func<T, T, float, T> lerp;
        private T startValue;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
            : base(duration)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void Apply(float eased)
        {
            setter(lerp(startValue, endValue, eased));
        }
    }

    /// <summary>Transform.DOJump: x/z (and the base height) go straight to the end, each jump adds a parabola of jumpPower height.</summary>
    internal sealed class JumpTweener : Tweener
    {
        private readonly Transform transform;
        private readonly Vector3 endValue;
        private readonly float jumpPower;
        private readonly int numJumps;
        private Vector3 startValue;

        internal JumpTweener(Transform transform, Vector3 endValue, float jumpPower, int numJumps, float duration)
            : base(duration)
        {
            this.transform = transform;
            this.endValue = endValue;
            this.jumpPower = jumpPower;
            this.numJumps = Math.Max(1, numJumps);
            target = transform;
            ease = Ease.Linear;
        }

        internal override void Startup()
        {
            startValue = transform.position;
        }

        internal override void Apply(float eased)
        {
            if (eased >= 1f)
            {
                transform.position = endValue;
                return;
            }
            float phase = eased * numJumps;
            float f = phase - (float)Math.Floor(phase);
            float y = TweenMath.Lerp(startValue.y, endValue.y, eased) + jumpPower * 4f * f * (1f - f);
            transform.position = new Vector3(TweenMath.Lerp(startValue.x, endValue.x, eased), y,
                TweenMath.Lerp(startValue.z, endValue.z, eased));
        }
    }

    /// <summary>A timeline of nested tweens, intervals and callbacks, played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public Tween tween;
            public TweenCallback callback;
            public float start;
            public float end;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsert;
        private float lastPosition = -1f;
        private int renderedLoop;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        internal void Insert(float at, Tween t)
        {
            if (t == null || !t.active || t.isSequenced || t == this)
            {
                return;
            }
            at += t.delay;
            t.isSequenced = true;
            t.autoKill = false;
            t.delay = t.elapsedDelay = 0f;
            if (t.loops < 0)
            {
                t.loops = 1;
            }
            float end = at + t.FullDuration;
            items.Add(new Item { tween = t, start = at, end = end });
            lastInsert = at;
            duration = Math.Max(duration, end);
        }

        internal float LastInsert => lastInsert;

        internal void AddInterval(float interval)
        {
            duration += Math.Max(0f, interval);
        }

        internal void AddCallback(TweenCallback callback)
        {
            items.Add(new Item { callback = callback, start = duration, end = duration });
        }

        internal override void Startup()
        {
        }

        internal override void Render(int loop, float position, bool backward)
        {
            if (loop != renderedLoop)
            {
                // Finish the loop that was running; Restart then rewinds the nested tweens.
                bool yoyo = loopType == LoopType.Yoyo;
                MoveTo(yoyo && renderedLoop % 2 == 1 ? 0f : duration);
                if (!yoyo)
                {
                    for (int n = items.Count - 1; n >= 0; n--)
                    {
                        Tween t = items[n].tween;
                        if (t != null && t.active && t.started)
                        {
                            t.GotoElapsed(0f);
                        }
                    }
                    lastPosition = -1f;
                }
                renderedLoop = loop;
            }
            float p = backward ? duration - position : position;
            if (duration > 0f && ease != Ease.Linear)
            {
                p = duration * TweenMath.Evaluate(ease, p / duration);
            }
            MoveTo(p);
        }

        private void MoveTo(float p)
        {
            float from = lastPosition;
            lastPosition = p;
            bool forward = p >= from;
            float low = Math.Min(from, p);
            float high = Math.Max(from, p);
            for (int n = 0; n < items.Count; n++)
            {
                Item item = items[forward ? n : items.Count - 1 - n];
                if (!active)
                {
                    return;
                }
                if (item.callback != null)
                {
                    bool crossed = forward ? from < item.start && item.start <= p : p <= item.start && item.start < from;
                    if (crossed && !completing)
                    {
                        Call(item.callback);
                    }
                    continue;
                }
                Tween t = item.tween;
                if (!t.active || high < item.start || low > item.end || DOTween.IsDestroyed(t.target))
                {
                    continue;
                }
                t.GotoElapsed(Math.Min(Math.Max(p - item.start, 0f), item.end - item.start));
            }
        }

        internal override void OnKilled()
        {
            foreach (Item item in items)
            {
                if (item.tween != null)
                {
                    item.tween.DoKill(false);
                }
            }
        }
    }

    internal static class TweenMath
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                // Every ease other than Linear is evaluated as OutQuad, because the stub's Ease
                // enum holds only these two values; DOTween defines many more easing curves, each
                // with its own formula.
                default:
                    return -t * (t - 2f);
            }
        }

        /// <summary>Unclamped lerp that gives b exactly at t = 1.</summary>
        internal static float Lerp(float a, float b, float t)
        {
            return t == 1f ? b : a + (b - a) * t;
        }

        internal static Color Lerp(Color a, Color b, float t)
        {
            return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
        }
    }
}

// Stand-in for DOTween (DG.Tweening): shortcut tweens on Unity objects (Transform, CanvasGroup, Graphic).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Shortcuts on Transform and any Component.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            Tweener t = new ValueTweener<float>(() => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration, TweenMath.Lerp);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>
        /// Jumps the world position to endValue: x, z and the base height move linearly, each of the
        /// numJumps jumps adds a parabola peaking jumpPower above it; lands exactly on endValue.
        /// </summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Sequence s = DOTween.Sequence();
            s.target = target;
            s.Append(DOTween.Register(new JumpTweener(target, endValue, jumpPower, numJumps, duration)));
            return s;
        }
    }

    /// <summary>Shortcuts on UI objects (DOTween's UI module).</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            Tweener t = new ValueTweener<float>(() => target.alpha, a => target.alpha = a, endValue, duration,
                TweenMath.Lerp);
            t.target = target;
            return DOTween.Register(t);
        }

        /// <summary>Tweens only the alpha of Graphic.color.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            Tweener t = new ValueTweener<float>(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, TweenMath.Lerp);
            t.target = target;
            return DOTween.Register(t);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Tweener t = new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration,
                TweenMath.Lerp);
            t.target = target;
            return DOTween.Register(t);
        }
    }
}

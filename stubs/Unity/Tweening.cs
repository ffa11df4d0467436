// Stand-in for DOTween's tweens (not DOTween's code): only what the game's scripts call.
// Tweens are advanced by StandIn.Engine.Frame after Update, starting the frame after creation.
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutQuad,
        OutCubic,
        InExpo,
        OutExpo
    }

    public class Tween
    {
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action<float> apply;
        internal int createdFrame;
        internal object target;
        internal bool killed;

        // Returns true when finished (end value set, OnComplete called).
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            if (elapsed < duration)
            {
                apply(Evaluate(ease, elapsed / duration));
                return false;
            }
            apply(1f);
            onComplete?.Invoke();
            return true;
        }

        internal static float Evaluate(Ease ease, float k)
        {
            switch (ease)
            {
                case Ease.OutQuad: return k * (2f - k);
                case Ease.OutCubic: return 1f - (1f - k) * (1f - k) * (1f - k);
                case Ease.InExpo: return k <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * k - 10.0);
                case Ease.OutExpo: return k >= 1f ? 1f : 1f - (float)Math.Pow(2.0, -10.0 * k);
                default: return k;
            }
        }

        // k = 1 gives exactly b.
        internal static float Lerp(float a, float b, float k)
        {
            return k >= 1f ? b : a + (b - a) * k;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            Engine.AddTween(this);
        }
    }

    public static class ShortcutExtensions
    {
        // Stops the target's running tweens without completing them: no end value, no OnComplete.
        public static void DOKill(this Component target)
        {
            Engine.KillTweens(target);
        }

        public static Tweener DOFade(this Image target, float endAlpha, float duration)
        {
            // Start values are read when the tween is made, here and in DOScale and
            // DOAnchorPos3DX. DOTween reads them when the tween starts playing.
            float start = target.color.a;
            return new Tweener(target, duration, k =>
            {
                Color c = target.color;
                c.a = Tween.Lerp(start, endAlpha, k);
                target.color = c;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 s = target.localScale;
            return new Tweener(target, duration, k => target.localScale = new Vector3(
                Tween.Lerp(s.x, endValue.x, k), Tween.Lerp(s.y, endValue.y, k), Tween.Lerp(s.z, endValue.z, k)));
        }

        public static Tweener DOAnchorPos3DX(this RectTransform target, float endValue, float duration)
        {
            float start = target.localPosition.x;
            return new Tweener(target, duration, k =>
            {
                Vector3 p = target.localPosition;
                p.x = Tween.Lerp(start, endValue, k);
                target.localPosition = p;
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}

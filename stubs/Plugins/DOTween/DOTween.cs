// Stand-in for DOTween (not the original code): tweens animate their target from its value at start (after the delay)
// to the end value over their duration, stepped in the player loop (Engine.OnFrame) with Time.deltaTime.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, InOutSine, OutQuad, OutCubic, InBack, OutBack, OutElastic }

    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal bool started, playing = true, killed, unscaled;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal Func<Action<float>> startup; // reads the start value, returns the setter for an eased fraction
        Action<float> apply;

        // Advances the tween; true when it has ended.
        internal bool Step(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 0) return false;
                dt = -delay;
                started = true;
                apply = startup?.Invoke();
            }
            elapsed += dt;
            int loop = duration > 0 ? (int)(elapsed / duration) : int.MaxValue;
            if (loops >= 0 && loop >= Math.Max(loops, 1))
            {
                Apply(loopType == LoopType.Yoyo && loops > 1 && loops % 2 == 0 ? 0 : 1);
                return true;
            }
            float p = (elapsed - loop * duration) / duration;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - p : p);
            return false;
        }

        void Apply(float p) => apply?.Invoke(EaseValue(ease, p));

        internal void Complete()
        {
            if (!started) { started = true; apply = startup?.Invoke(); }
            Apply(1);
            killed = true;
            onComplete?.Invoke();
        }

        static float EaseValue(Ease e, float t)
        {
            const float s = 1.70158f;
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - MathF.Cos(t * MathF.PI / 2);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * t) - 1);
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.OutElastic:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    const float period = 0.3f;
                    float s0 = period / (2 * MathF.PI) * MathF.Asin(1 / s);
                    return s * MathF.Pow(2, -10 * t) * MathF.Sin((t - s0) * 2 * MathF.PI / period) + 1;
            }
            return t;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Run(object target, float duration, Func<Action<float>> startup, bool unscaled = false)
        {
            var t = new Tweener { target = target, duration = duration, startup = startup, unscaled = unscaled };
            tweens.Add(t);
            Engine.OnFrame -= Update;
            Engine.OnFrame += Update;
            Engine.OnReset -= tweens.Clear;
            Engine.OnReset += tweens.Clear;
            return t;
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || !t.playing) continue;
                if (t.target is UnityEngine.Object o && !o) { t.killed = true; continue; }
                try
                {
                    if (t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)) { t.killed = true; t.onComplete?.Invoke(); }
                }
                catch (Exception e) { t.killed = true; Engine.LogException(e); }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (!t.killed && t.target != null && ReferenceEquals(t.target, target)) { action(t); n++; }
            return n;
        }

        public static int Kill(object target, bool complete = false) =>
            ForTarget(target, t => { if (complete) t.Complete(); t.killed = true; });
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var t = DOTween.Run(null, 0, null, ignoreTimeScale);
            t.delay = delay;
            t.onComplete = callback;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
    }

    static class Lerp
    {
        internal static float F(float a, float b, float t) => a + (b - a) * t;
        internal static Vector3 V(Vector3 a, Vector3 b, float t) => new Vector3(F(a.x, b.x, t), F(a.y, b.y, t), F(a.z, b.z, t));
        internal static Color C(Color a, Color b, float t) => new Color(F(a.r, b.r, t), F(a.g, b.g, t), F(a.b, b.b, t), F(a.a, b.a, t));
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.Run(t, duration, () => { var a = t.localScale; return e => t.localScale = Lerp.V(a, end, e); });

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration) =>
            DOTween.Run(t, duration, () => { var a = t.localPosition; return e => t.localPosition = Lerp.V(a, end, e); });

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration) =>
            DOTween.Run(t, duration, () =>
            {
                float a = t.localPosition.x;
                return e => { var p = t.localPosition; p.x = Lerp.F(a, end, e); t.localPosition = p; };
            });

        /// <summary>
        /// Each Euler component is interpolated straight from the value read back at start, so a
        /// turn from 350 to 10 degrees sweeps 340 degrees backwards here. DOTween's default
        /// RotateMode.Fast takes the short 20-degree way instead.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration) =>
            DOTween.Run(t, duration, () => { var a = t.localEulerAngles; return e => t.localEulerAngles = Lerp.V(a, end, e); });

        // Shakes around the start position with a decaying swing and comes back to it (vibrato 10, elasticity 1).
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration) =>
            DOTween.Run(t, duration, () =>
            {
                var a = t.localPosition;
                return e => t.localPosition = a + punch * (MathF.Sin(e * 10 * MathF.PI) * (1 - e));
            });

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOPause(this Component target) => DOTween.ForTarget(target, t => t.playing = false);
        public static int DOPlay(this Component target) => DOTween.ForTarget(target, t => t.playing = true);
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float end, float duration) =>
            DOTween.Run(target, duration, () =>
            {
                float a = target.color.a;
                return e => { var c = target.color; c.a = Lerp.F(a, end, e); target.color = c; };
            });

        public static Tweener DOFade(this CanvasGroup target, float end, float duration) =>
            DOTween.Run(target, duration, () => { float a = target.alpha; return e => target.alpha = Lerp.F(a, end, e); });

        public static Tweener DOFillAmount(this Image target, float end, float duration) =>
            DOTween.Run(target, duration, () => { float a = target.fillAmount; return e => target.fillAmount = Lerp.F(a, end, e); });

        public static Tweener DOColor(this Image target, Color end, float duration) =>
            DOTween.Run(target, duration, () => { var a = target.color; return e => target.color = Lerp.C(a, end, e); });

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float end, float duration, bool snapping) =>
            DOTween.Run(target, duration, () =>
            {
                float a = target.verticalNormalizedPosition;
                return e => { float v = Lerp.F(a, end, e); target.verticalNormalizedPosition = snapping ? MathF.Round(v) : v; };
            });

        public static Tweener DOAnchorPosX(this RectTransform target, float end, float duration) =>
            DOTween.Run(target, duration, () =>
            {
                float a = target.anchoredPosition.x;
                return e => { var p = target.anchoredPosition; p.x = Lerp.F(a, end, e); target.anchoredPosition = p; };
            });
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float end, float duration) =>
            DOTween.Run(target, duration, () =>
            {
                float a = target.color.a;
                return e => { var c = target.color; c.a = Lerp.F(a, end, e); target.color = c; };
            });
    }
}

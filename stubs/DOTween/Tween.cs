// Stand-in for DOTween (DG.Tweening): tweens that advance on the engine's frame clock (Engine.Ticked) and
// interpolate from the start value (read when the tween starts, after its delay) to the end value with the eases used.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eases exist here. DOTween's Ease also has Unset, the other In/Out/InOut families,
    /// Flash eases and more, so the numeric values differ from DOTween's.
    /// </summary>
    public enum Ease { Linear, InBack, OutBack, OutQuad, OutCubic, OutQuint, InOutQuint, InOutSine, OutElastic, OutBounce }

    /// <summary>
    /// DOTween also has LoopType.Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// DOTween also offers FastBeyond360, WorldAxisAdd and LocalAxisAdd. Here only Fast exists, and
    /// DORotate ignores its mode argument and turns each euler axis the short way.
    /// </summary>
    public enum RotateMode { Fast }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal bool relative, independent, started, active = true;
        internal TweenCallback onUpdate, onComplete;
        internal double elapsed;
        internal int bornFrame = Time.frameCount;

        internal abstract void Startup();
        internal abstract void Apply(float eased);

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) { if (!started) { started = true; Startup(); } Finish(); }
            else active = false;
        }

        // Puts the tween at its last position (the end value, or the start after an even number of yoyo loops).
        void Finish()
        {
            int n = Math.Max(loops, 1);
            Apply(EaseCurve.Evaluate(ease, loopType == LoopType.Yoyo && n % 2 == 0 ? 0f : 1f));
            onUpdate?.Invoke();
            active = false;
            onComplete?.Invoke();
        }

        // One frame: dt seconds more.
        internal void Advance(float dt)
        {
            if (target is UnityEngine.Object o && o == null) { active = false; return; } // target destroyed: safe mode kills it
            elapsed += dt;
            if (elapsed < delay) return;
            if (!started) { started = true; Startup(); }
            double t = elapsed - delay;
            if (duration <= 0 || (loops >= 0 && t + 1e-4 >= (double)duration * Math.Max(loops, 1))) { Finish(); return; }
            int loop = (int)(t / duration);
            float local = (float)((t - (double)loop * duration) / duration);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = 1f - local;
            Apply(EaseCurve.Evaluate(ease, local));
            onUpdate?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;
        internal override void Startup() => startup();
        internal override void Apply(float eased) => apply(eased);

        // A tween of any value: lerp interpolates unclamped (eases overshoot), add makes a relative end value.
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tw = new Tweener { target = target, duration = duration };
            T from = default, to = default;
            tw.startup = () => { from = get(); to = tw.relative ? add(from, end) : end; };
            tw.apply = f => set(lerp(from, to, f));
            TweenManager.Add(tw);
            return tw;
        }

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
            => Make(target, get, set, end, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b);

        internal static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
            => Make(target, get, set, end, duration,
                (a, b, f) => new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f),
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z));
    }

    static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static int lastFrame;

        // Time.frameCount going back means Engine.Load made a new world: the old world's tweens go with it.
        static void CheckReload()
        {
            if (Time.frameCount < lastFrame) tweens.Clear();
            lastFrame = Time.frameCount;
        }

        internal static void Add(Tween t)
        {
            CheckReload();
            tweens.Add(t);
            Engine.Ticked -= Tick; // exactly one subscription, even if the engine cleared its handlers on a reload
            Engine.Ticked += Tick;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            tweens.RemoveAll(t => !t.active);
            return n;
        }

        static void Tick()
        {
            CheckReload();
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.bornFrame == Time.frameCount) continue; // a tween made this frame starts moving next frame
                try { t.Advance(t.independent ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { t.active = false; Engine.ExceptionCount++; Debug.LogException(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    // Robert Penner's easing equations on normalized time 0..1.
    static class EaseCurve
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
                case Ease.OutQuad: return -t * (t - 2);
                case Ease.OutCubic: t -= 1; return t * t * t + 1;
                case Ease.OutQuint: t -= 1; return t * t * t * t * t + 1;
                case Ease.InOutQuint:
                    if (t < 0.5f) return 16 * t * t * t * t * t;
                    t -= 1; return 16 * t * t * t * t * t + 1;
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.OutElastic:
                    if (t <= 0) return 0;
                    if (t >= 1) return 1;
                    const float p = 0.3f;
                    return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - p / 4) * (2 * Math.PI) / p) + 1);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
            => Tweener.Float(null, getter, setter, endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's move shortcuts also take an optional snapping flag, which these stubs do not
        /// have.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 end, float duration)
            => Tweener.Vector(t, () => t.position, v => t.position = v, end, duration);
        public static Tweener DOMoveX(this Transform t, float end, float duration)
            => Tweener.Float(t, () => t.position.x, x => { var p = t.position; p.x = x; t.position = p; }, end, duration);
        public static Tweener DOMoveY(this Transform t, float end, float duration)
            => Tweener.Float(t, () => t.position.y, y => { var p = t.position; p.y = y; t.position = p; }, end, duration);
        public static Tweener DOMoveZ(this Transform t, float end, float duration)
            => Tweener.Float(t, () => t.position.z, z => { var p = t.position; p.z = z; t.position = p; }, end, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration)
            => Tweener.Vector(t, () => t.localPosition, v => t.localPosition = v, end, duration);
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration)
            => Tweener.Float(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = y; t.localPosition = p; }, end, duration);
        public static Tweener DOScale(this Transform t, Vector3 end, float duration)
            => Tweener.Vector(t, () => t.localScale, v => t.localScale = v, end, duration);
        public static Tweener DOScale(this Transform t, float end, float duration)
            => t.DOScale(new Vector3(end, end, end), duration);
        public static Tweener DOScaleY(this Transform t, float end, float duration)
            => Tweener.Float(t, () => t.localScale.y, y => { var s = t.localScale; s.y = y; t.localScale = s; }, end, duration);

        // RotateMode.Fast: each euler axis takes the shortest way to the end angle.
        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
            => Tweener.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration,
                (a, b, f) => new Vector3(a.x + Turn(a.x, b.x) * f, a.y + Turn(a.y, b.y) * f, a.z + Turn(a.z, b.z) * f),
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z));
        static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;

        public static Tweener DOFade(this CanvasGroup g, float end, float duration)
            => Tweener.Float(g, () => g.alpha, a => g.alpha = a, end, duration);
        public static Tweener DOValue(this UnityEngine.UI.Slider s, float end, float duration, bool snapping = false)
            => Tweener.Float(s, () => s.value, v => s.value = snapping ? (float)Math.Round(v) : v, end, duration);
        public static Tweener DOColor(this UnityEngine.UI.Graphic g, Color end, float duration)
            => Tweener.Make(g, () => g.color, c => g.color = c, end, duration,
                (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        public static int DOKill(this Component target, bool complete = false) => TweenManager.KillTarget(target, complete);
    }
}

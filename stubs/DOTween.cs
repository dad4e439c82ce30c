// Stand-in for DOTween (DG.Tweening): tweens of a transform's position and scale, and of an int, that
// advance each frame in scaled time, call OnUpdate each frame and OnComplete once at the end. A tween
// whose transform is destroyed stops. Not DOTween's code: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal float duration, elapsed;
        internal Action<float> apply;
        internal TweenCallback onUpdate, onComplete;
        internal UnityEngine.Object target;
        bool killed;

        internal Tween(float duration, Action<float> apply, UnityEngine.Object target = null)
        {
            this.duration = duration;
            this.apply = apply;
            this.target = target;
            DOTween.tweens.Add(this);
        }

        public void Kill() => killed = true;

        /// <summary>Moves the tween on by dt; false once it has ended.</summary>
        internal bool Step(float dt)
        {
            if (killed || (target is not null && !target)) return false;
            elapsed += dt;
            float progress = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(progress);
            onUpdate?.Invoke();
            if (progress < 1) return true;
            onComplete?.Invoke();
            return false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new();

        public static Tween To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            int from = getter();
            return new Tween(duration, p => setter((int)Math.Round(from + (endValue - from) * Core.Easing.EaseManager.Evaluate(p))));
        }

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToList())
                if (!t.Step(dt)) tweens.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        static Tween Move(Transform t, Func<Vector3, Vector3> end, float duration)
        {
            var from = t.position;
            return new Tween(duration, p => t.position = Vector3.Lerp(from, end(from), Core.Easing.EaseManager.Evaluate(p)), t);
        }

        public static Tween DOMove(this Transform t, Vector3 endValue, float duration) => Move(t, _ => endValue, duration);
        public static Tween DOMoveX(this Transform t, float endValue, float duration) => Move(t, v => new Vector3(endValue, v.y, v.z), duration);
        public static Tween DOMoveY(this Transform t, float endValue, float duration) => Move(t, v => new Vector3(v.x, endValue, v.z), duration);

        public static Tween DOScale(this Transform t, float endValue, float duration)
        {
            var from = t.localScale;
            return new Tween(duration, p => t.localScale = Vector3.Lerp(from, Vector3.one * endValue, Core.Easing.EaseManager.Evaluate(p)), t);
        }

        /// <summary>Pushes the scale by punch and springs back to where it was.</summary>
        public static Tween DOPunchScale(this Transform t, Vector3 punch, float duration)
        {
            var from = t.localScale;
            return new Tween(duration, p => t.localScale = from + punch * (MathF.Sin(p * MathF.PI * 2) * (1 - p)), t);
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    /// <summary>The default ease: fast at first, slowing to the end.</summary>
    public static class EaseManager
    {
        public static float Evaluate(float progress) => 1 - (1 - progress) * (1 - progress);
    }
}

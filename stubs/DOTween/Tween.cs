// Stand-in for DOTween: tweens and sequences stepped by the engine's frame loop, with delay, loops, eases and kill.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only four eases exist here; DOTween's Ease has many more, such as InQuad or OutBack.
    /// </summary>
    public enum Ease { Linear, OutQuad, OutExpo, InOutExpo }
    /// <summary>
    /// DOTween also has an Incremental loop type, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// DOTween's RotateMode also has FastBeyond360 and WorldAxisAdd, which this stub lacks.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayElapsed, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onKill;
        internal bool started, completed, active = true;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal virtual void Startup() { }
        internal abstract void Render(float time);

        // Puts the tween at p seconds after its delay; loops and yoyo fold p into one pass.
        internal void Goto(float p)
        {
            if (!started) { started = true; Startup(); }
            float t = duration;
            if (duration > 0)
            {
                int loop = (int)Math.Floor(p / duration);
                if (loops >= 0 && p >= FullDuration) loop = loops - 1;
                else t = Math.Min(p - loop * duration, duration);
                if (loopType == LoopType.Yoyo && loop % 2 == 1) t = duration - t;
            }
            Render(t);
        }

        // Default ease is OutQuad, as in DOTween.
        internal float Eased(float t)
        {
            float x = duration <= 0 ? 1f : Math.Clamp(t / duration, 0f, 1f);
            return x <= 0f || x >= 1f ? x : ease switch
            {
                Ease.Linear => x,
                Ease.OutExpo => 1f - MathF.Pow(2f, -10f * x),
                Ease.InOutExpo => x < 0.5f ? 0.5f * MathF.Pow(2f, 20f * x - 10f) : 1f - 0.5f * MathF.Pow(2f, -20f * x + 10f),
                _ => 1f - (1f - x) * (1f - x),
            };
        }

        // One frame of a free-standing tween, 0.1 ms slack; true once done.
        internal bool Step(float dt)
        {
            if (delayElapsed < delay && (delayElapsed += dt) < delay - 1e-4f) return false;
            if (delayElapsed >= delay - 1e-4f && delayElapsed != delay) { dt = Math.Max(0f, delayElapsed - delay); delayElapsed = delay; }
            position += dt;
            if (position >= FullDuration - 1e-4f) position = FullDuration;
            Goto(position);
            if (position < FullDuration) return false;
            completed = true;
            onComplete?.Invoke();
            return true;
        }

        /// <summary>
        /// This stub takes no complete flag, unlike DOTween's Kill, which can complete the tween
        /// first.
        /// </summary>
        public void Kill() { if (active) { active = false; onKill?.Invoke(); } }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> init;
        Action<float> apply;

        // init reads the start value when the tween starts and returns a setter for eased progress 0..1.
        internal Tweener(object target, float duration, Func<Action<float>> init) { this.target = target; this.duration = duration; this.init = init; }
        internal override void Startup() => apply = init();
        internal override void Render(float time) => apply(Eased(time));
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        void Put(float at, Tween t) { DOTween.tweens.Remove(t); items.Add((at, t)); duration = Math.Max(duration, at + t.delay + t.FullDuration); }

        public Sequence Append(Tween t) { lastStart = duration; Put(duration, t); return this; }
        public Sequence Join(Tween t) { Put(lastStart, t); return this; }
        public Sequence AppendInterval(float interval) { lastStart = duration; duration += interval; return this; }

        internal override void Render(float time)
        {
            foreach (var (at, t) in items)
            {
                float local = time - at - t.delay, full = t.FullDuration;
                if (local < 0f) { if (t.started) t.Goto(0f); continue; }
                t.Goto(Math.Min(local, full));
                if (local >= full && !t.completed) { t.completed = true; t.onComplete?.Invoke(); }
            }
        }
    }

    public static class DOTween
    {
        internal static List<Tween> tweens = new List<Tween>();
        static bool hooked;

        public static Sequence Sequence() => Add(new Sequence());

        // Re-hooks after a reset.
        static T Add<T>(T t) where T : Tween
        {
            if (!hooked) { hooked = true; Engine.TweenUpdate -= Update; Engine.TweenUpdate += Update; Engine.OnReset -= Reset; Engine.OnReset += Reset; }
            tweens.Add(t);
            return t;
        }

        internal static Tweener To(object target, float duration, Func<Action<float>> init) => Add(new Tweener(target, duration, init));

        // Kills the free-standing tweens and sequences whose target is target; tweens inside a sequence go with it.
        public static int Kill(object target)
        {
            var hit = tweens.FindAll(t => t.active && ReferenceEquals(t.target, target));
            foreach (var t in hit) t.Kill();
            tweens.RemoveAll(t => !t.active);
            return hit.Count;
        }

        static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) t.Kill();
                else if (t.Step(dt)) t.Kill();
            }
            tweens.RemoveAll(t => !t.active);
        }

        static void Reset() { tweens.ForEach(t => t.active = false); tweens = new List<Tween>(); hooked = false; }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// A -1 here stays infinite inside a sequence, making the sequence endless, whereas DOTween
        /// turns an infinite nested tween into one loop.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T Play<T>(this T t) where T : Tween => t;
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
}

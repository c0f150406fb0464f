// Stand-in for DOTween (DG.Tweening): the tween engine. Tweens run from Play() until they complete (then they are
// killed), advanced by the core engine's frames through DOTween.Step in scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only nine of DOTween's easings; others, such as the Cubic, Expo, Elastic and Bounce
    /// families, are absent here.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InQuart, InBack, OutBack }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// DOTween also has FastBeyond360 and WorldAxisAdd, which are absent here.
    /// </summary>
    public enum RotateMode { Fast, LocalAxisAdd }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, clock, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool speedBased, playing, started, killed;
        internal TweenCallback onStart, onUpdate, onComplete;

        // Captures the start values; returns the distance the tween covers (read by SetSpeedBased).
        internal abstract float Startup();

        // Sets the animated values for the given time since the start, loops included.
        internal abstract void Apply(float position);

        internal void Advance(float dt)
        {
            if (killed)
            {
                return;
            }
            if (target is UnityEngine.Object o && o == null)
            {
                Kill();
                return;
            }
            clock += dt;
            if (clock < delay)
            {
                return;
            }
            if (!started)
            {
                started = true;
                float distance = Startup();
                if (speedBased)
                {
                    duration = distance / duration;
                }
                onStart?.Invoke();
            }
            float full = Duration();
            elapsed = Math.Min(clock - delay, full);
            Apply(elapsed);
            onUpdate?.Invoke();
            if (elapsed >= full && !killed)
            {
                Kill();
                onComplete?.Invoke();
            }
        }

        public virtual void Kill()
        {
            killed = true;
        }

        public float Duration(bool includeLoops = true)
        {
            if (!includeLoops)
            {
                return duration;
            }
            return loops < 0 ? float.PositiveInfinity : duration * loops;
        }

        public float Elapsed(bool includeLoops = true)
        {
            if (includeLoops || duration <= 0)
            {
                return elapsed;
            }
            return elapsed - duration * Loop(elapsed);
        }

        // The index of the loop running at the given time since the start.
        internal int Loop(float position)
        {
            if (duration <= 0)
            {
                return Math.Max(loops, 1) - 1;
            }
            int loop = (int)(position / duration);
            return loops >= 0 ? Math.Min(loop, loops - 1) : loop;
        }

        public CustomYieldInstruction WaitForCompletion()
        {
            return new TweenWait(() => !killed);
        }

        public CustomYieldInstruction WaitForStart()
        {
            return new TweenWait(() => !started && !killed);
        }

        class TweenWait : CustomYieldInstruction
        {
            readonly Func<bool> wait;

            public TweenWait(Func<bool> wait)
            {
                this.wait = wait;
            }

            public override bool keepWaiting => wait();
        }
    }

    public class Tweener : Tween
    {
        readonly Func<float> startup;
        readonly Action<float> apply;

        // startup captures the start values and returns the distance; apply(p) sets start + change * p.
        internal Tweener(object target, float duration, Func<float> startup, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override float Startup()
        {
            return startup();
        }

        internal override void Apply(float position)
        {
            int loop = Loop(position);
            float t = duration > 0 ? Math.Min(1, position / duration - loop) : 1;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1 - t;
            }
            apply((loopType == LoopType.Incremental ? loop : 0) + Evaluate(ease, t));
        }

        // Robert Penner's easing equations.
        static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InQuart: return t * t * t * t;
                case Ease.InBack: return t * t * ((s + 1) * t - s);
                case Ease.OutBack: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            }
            throw new NotImplementedException("Ease " + ease);
        }
    }

    /// <summary>
    /// Of DOTween's Sequence building methods, only Append, Join and AppendInterval are public
    /// here: Insert is private, and Prepend and the callback appends are absent.
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float at, Tween tween)>();
        float lastAppend;

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            lastAppend = duration;
            return Insert(duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(lastAppend, t);
        }

        public Sequence AppendInterval(float interval)
        {
            lastAppend = duration;
            duration += interval;
            return this;
        }

        Sequence Insert(float at, Tween t)
        {
            t.playing = true;
            items.Add((at, t));
            duration = Math.Max(duration, at + t.delay + t.Duration());
            return this;
        }

        internal override float Startup()
        {
            return duration;
        }

        internal override void Apply(float position)
        {
            foreach (var (at, tween) in items)
            {
                if (position >= at)
                {
                    // At the sequence's end every nested tween runs to its own end, so its OnComplete fires.
                    float dt = position - at - tween.clock;
                    tween.Advance(position >= duration ? Math.Max(dt, tween.delay + tween.Duration() - tween.clock) : dt);
                }
            }
        }

        public override void Kill()
        {
            base.Kill();
            foreach (var item in items)
            {
                item.tween.Kill();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Float(null, getter, setter, endValue, duration);
        }

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return Float(null, () => getter(), x => setter((int)Math.Round(x)), endValue, duration);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0;
            return new Tweener(target, duration, () =>
            {
                start = getter();
                return Math.Abs(endValue - start);
            }, p => setter(start + (endValue - start) * p));
        }

        internal static void Play(Tween t)
        {
            if (!t.playing && !t.killed)
            {
                t.playing = true;
                active.Add(t);
            }
        }

        /// <summary>
        /// Searches only tweens added by Play, so a tween that was never played is not found by its
        /// target here, whereas DOTween kills it too.
        /// </summary>
        internal static int Kill(object target)
        {
            int count = 0;
            foreach (Tween t in active)
            {
                if (!t.killed && t.target == target)
                {
                    t.Kill();
                    count++;
                }
            }
            return count;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween t in active.ToArray())
            {
                try
                {
                    t.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.GetType().Name + " in a tween: " + e.Message + "\n" + e.StackTrace);
                }
            }
            active.RemoveAll(t => t.killed);
        }

        // Engine.Reset (tests): kills every tween.
        internal static void Clear()
        {
            foreach (Tween t in active)
            {
                t.Kill();
            }
            active.Clear();
        }
    }
}

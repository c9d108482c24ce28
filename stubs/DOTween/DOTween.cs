// Stand-in for DOTween (DG.Tweening): a small working replacement with only the members this
// project calls, written from those calls. Tweens really run over time: a hidden runner component
// steps them on the engine's frames, as the real one hooks into Unity's update loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, OutSine }

    /// <summary>
    /// A tween plays on its own from the frame after it is made, unless a sequence takes it.
    /// </summary>
    public class Tween
    {
        internal float delay, duration, elapsed;
        internal readonly int frame = Time.frameCount;
        internal Ease ease = Ease.OutQuad;
        internal Action begin, onUpdate, onComplete;
        internal Action<float> apply;
        internal bool started, complete;
        internal Sequence owner;

        internal Tween() { DOTween.Play(this); }

        internal virtual float Length { get { return delay + duration; } }

        /// <summary>Moves the tween to time, counted from its own start, delay included.</summary>
        internal virtual void Goto(float time)
        {
            if (complete || time < delay) return;
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            float f = duration > 0 ? Math.Min((time - delay) / duration, 1) : 1;
            apply?.Invoke(ease == Ease.OutSine ? (float)Math.Sin(f * Math.PI / 2) : 1 - (1 - f) * (1 - f));
            onUpdate?.Invoke();
            if (f < 1) return;
            complete = true;
            onComplete?.Invoke();
        }

        public Tween SetDelay(float seconds) { delay = seconds; return this; }
        public Tween SetEase(Ease value) { ease = value; return this; }
        public Tween OnUpdate(Action callback) { onUpdate = callback; return this; }
        public CustomYieldInstruction WaitForCompletion() { return new Completion(this); }

        class Completion : CustomYieldInstruction
        {
            readonly Tween tween;
            public Completion(Tween tween) { this.tween = tween; }
            public override bool keepWaiting { get { return !tween.complete; } }
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();
        float end, lastStart;

        // An empty sequence is complete at once.
        internal Sequence() { complete = true; }

        internal override float Length { get { return delay + end; } }

        Sequence Insert(float at, Tween tween)
        {
            tween.owner = this;
            items.Add((at, tween));
            lastStart = at;
            end = Math.Max(end, at + tween.Length);
            complete = false;
            return this;
        }

        /// <summary>After the sequence's current end.</summary>
        public Sequence Append(Tween tween) { return Insert(end, tween); }

        /// <summary>At the start of the item added last.</summary>
        public Sequence Join(Tween tween) { return Insert(lastStart, tween); }

        public Sequence AppendInterval(float interval)
        {
            end += interval;
            complete = false;
            return this;
        }

        internal override void Goto(float time)
        {
            if (complete) return;
            foreach (var item in items)
                if (time - delay >= item.at) item.tween.Goto(time - delay - item.at);
            onUpdate?.Invoke();
            if (time < Length) return;
            complete = true;
            onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        static Runner runner;

        internal static void Play(Tween tween)
        {
            if (!runner) runner = new GameObject("[DOTween]").AddComponent<Runner>();
            runner.tweens.Add(tween);
        }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tween To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return new Tween { duration = duration, apply = f => setter(startValue + (endValue - startValue) * f) };
        }
    }

    public static class DOVirtual
    {
        /// <summary>Time scale is not modelled, so ignoreTimeScale changes nothing.</summary>
        public static Tween DelayedCall(float delay, Action callback, bool ignoreTimeScale = true)
        {
            return new Tween { duration = delay, onComplete = callback };
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Swells by punch and back: the scale ends where it began.</summary>
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            Vector3 start = Vector3.zero;
            return new Tween
            {
                duration = duration,
                begin = () => start = target.localScale,
                apply = f => target.localScale = f < 1 ? start + punch * (float)Math.Sin(f * Math.PI) : start
            };
        }

        /// <summary>Adds by to the scale over the duration, on top of other tweens of it.</summary>
        public static Tween DOBlendableScaleBy(this Transform target, Vector3 by, float duration)
        {
            Vector3 applied = Vector3.zero;
            return new Tween
            {
                duration = duration,
                apply = f =>
                {
                    target.localScale = target.localScale + by * f - applied;
                    applied = by * f;
                }
            };
        }

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 start = Vector2.zero;
            return new Tween
            {
                duration = duration,
                begin = () => start = target.anchoredPosition,
                apply = f => target.anchoredPosition = start + (endValue - start) * f
            };
        }
    }

    class Runner : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.owner != null || tween.complete)
                    tweens.Remove(tween);
                else if (tween.frame < Time.frameCount)
                {
                    tween.elapsed += Time.deltaTime;
                    tween.Goto(tween.elapsed);
                }
            }
        }
    }
}

// Stand-in for DOTween (DG.Tweening): only the members the game calls. DOVirtual.DelayedCall, the
// Transform moves and scales, Material.DOFade, SetEase, SetLoops, the onComplete field and
// DOTween.KillAll. Tweens advance with the engine's frames: a hidden runner behaviour, kept over
// scene loads, moves every live tween on by Time.deltaTime in its Update. A tween reads its start
// value when it first advances, reaches its end value exactly at its duration, and is dropped without
// onComplete when its target has been destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        OutCubic,
        InBounce,
        OutBounce
    }

    public class Tween
    {
        public TweenCallback onComplete;

        // Slack for the float sum of frame times, so that e.g. 15 frames of 1/30 s end a 0.5 s tween.
        private const double Epsilon = 1e-5;

        internal float duration;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal bool killed;

        private double elapsed;
        private int completedLoops;
        private bool started;

        internal Tween()
        {
        }

        // True when the object the tween drives has been destroyed.
        internal virtual bool TargetGone()
        {
            return false;
        }

        // Reads the start value.
        internal virtual void Begin()
        {
        }

        // Sets the value for an eased progress in 0..1.
        internal virtual void Apply(float easedT)
        {
        }

        // Sets the end value exactly.
        internal virtual void ApplyEnd()
        {
        }

        // Runs at the end of every loop (the callback of a delayed call).
        internal virtual void LoopEnded()
        {
        }

        // Moves the tween on by dt seconds; returns true when it is finished (or dropped).
        internal bool Advance(float dt)
        {
            if (TargetGone())
            {
                return true;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += dt;
            if (elapsed < duration - Epsilon)
            {
                Apply(Evaluate(ease, (float)(elapsed / duration)));
                return false;
            }

            // One loop is done. Looping tweens start again from their start value next frame.
            ApplyEnd();
            completedLoops++;
            bool last = loops >= 0 && completedLoops >= loops;
            if (last)
            {
                killed = true;
            }
            LoopEnded();
            if (!last)
            {
                elapsed -= duration;
                if (elapsed < 0)
                {
                    elapsed = 0;
                }
                return false;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            return true;
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.OutCubic:
                    float u = 1f - t;
                    return 1f - u * u * u;
                case Ease.InBounce:
                    return 1f - Bounce(1f - t);
                case Ease.OutBounce:
                    return Bounce(t);
                default:
                    return t;
            }
        }

        // Three shrinking bounces that settle on 1.
        private static float Bounce(float t)
        {
            const float k = 7.5625f;
            const float w = 2.75f;
            if (t < 1f / w)
            {
                return k * t * t;
            }
            if (t < 2f / w)
            {
                t -= 1.5f / w;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / w)
            {
                t -= 2.25f / w;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / w;
            return k * t * t + 0.984375f;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease e) where T : Tween
        {
            t.ease = e;
            return t;
        }

        // -1 loops for ever; 0 counts as 1.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }
    }

    public static class DOVirtual
    {
        // ignoreTimeScale is accepted but has no effect: the engine stand-in has no time scale.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var tween = new DelayedCallTween();
            tween.duration = delay;
            tween.callback = callback;
            tween.ease = Ease.Linear;
            TweenRunner.Add(tween);
            return tween;
        }
    }

    public static class DOTween
    {
        public static void KillAll(bool complete = false)
        {
            foreach (var tween in TweenRunner.TakeAll())
            {
                tween.killed = true;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(new ValueTween(target, () => target.position, v => target.position = v, endValue, duration));
        }

        // snapping (rounding to whole units) is accepted but not applied.
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenRunner.Add(new ValueTween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration));
        }

        // Only y changes: x and z are read fresh, so other moves on them are kept.
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Add(new ValueTween(target, () => new Vector3(0, target.localPosition.y, 0),
                v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z), new Vector3(0, endValue, 0), duration));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return TweenRunner.Add(new ValueTween(target, () => target.localScale, v => target.localScale = v, endValue, duration));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        // Fades material.color.a (carried in x); materials are never destroyed, so this tween always runs to its end.
        public static Tweener DOFade(this Material target, float endValue, float duration)
        {
            return TweenRunner.Add(new ValueTween(target, () => new Vector3(target.color.a, 0, 0), v =>
            {
                Color c = target.color;
                c.a = v.x;
                target.color = c;
            }, new Vector3(endValue, 0, 0), duration));
        }
    }

    internal class DelayedCallTween : Tweener
    {
        internal TweenCallback callback;

        internal override void LoopEnded()
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    // Drives one value of its target from the value it has at the first update to the end value.
    internal class ValueTween : Tweener
    {
        private readonly Object target;
        private readonly System.Func<Vector3> get;
        private readonly System.Action<Vector3> set;
        private readonly Vector3 end;
        private Vector3 start;

        internal ValueTween(Object target, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 end, float duration)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.end = end;
            this.duration = duration;
        }

        internal override bool TargetGone()
        {
            return target == null;
        }

        internal override void Begin()
        {
            start = get();
        }

        internal override void Apply(float easedT)
        {
            set(start + (end - start) * easedT);
        }

        internal override void ApplyEnd()
        {
            set(end);
        }
    }

    // The hidden object that moves every live tween on once a frame. Static state is plain (not
    // readonly) so that a reset between tests can clear it; the runner object is made again when it
    // has been destroyed.
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner runner;
        private static List<Tween> tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
            return tween;
        }

        internal static List<Tween> TakeAll()
        {
            var all = tweens;
            tweens = new List<Tween>();
            return all;
        }

        private void Update()
        {
            if (runner != this)
            {
                return;
            }
            // A snapshot: callbacks add tweens (first moved next frame) and may kill them all.
            var snapshot = tweens.ToArray();
            float dt = Time.deltaTime;
            foreach (var tween in snapshot)
            {
                if (tween.killed)
                {
                    continue;
                }
                try
                {
                    if (tween.Advance(dt))
                    {
                        tween.killed = true;
                    }
                }
                catch (System.Exception e)
                {
                    // As DOTween's safe mode does: log the error, drop the tween and go on with the rest.
                    tween.killed = true;
                    Debug.Log(e);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }
    }
}

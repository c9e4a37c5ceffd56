// Stand-in for the DOTween tween package (namespace DG.Tweening): tweens that move their target
// over the stand-in engine's frames, sequences, eases and the shortcut extensions the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad,
        InOutQuad,
        OutBack,
        InBack
    }

    public enum ShakeRandomnessMode
    {
        Full,
        Harmonic
    }

    public abstract class Tween
    {
        internal object _target;
        internal Ease _ease = Ease.OutQuad;
        internal bool _unscaled;
        internal bool _nested;
        internal bool _killed;
        internal bool _completed;
        internal float _elapsed;
        internal TweenCallback _onUpdate;
        internal TweenCallback _onComplete;

        internal abstract float Duration { get; }

        internal abstract void Render(float time);

        /// <summary>
        /// Puts the tween at the given time from its start. A tween whose target was destroyed is
        /// killed quietly.
        /// </summary>
        internal void Seek(float time)
        {
            if (_killed || _completed) return;
            if (_target is UnityEngine.Object unityObject && unityObject == null)
            {
                _killed = true;
                return;
            }
            Render(time);
            DOTween.Safe(_onUpdate);
            if (time >= Duration)
            {
                _completed = true;
                DOTween.Safe(_onComplete);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Action _begin;
        private readonly Action<float> _apply;
        private bool _begun;

        internal Tweener(object target, float duration, Action begin, Action<float> apply)
        {
            _target = target;
            _duration = duration;
            _begin = begin;
            _apply = apply;
            DOTween.Add(this);
        }

        internal override float Duration => _duration;

        internal override void Render(float time)
        {
            if (!_begun)
            {
                _begun = true;
                _begin();
            }
            float t = _duration > 0f ? Mathf.Clamp01(time / _duration) : 1f;
            _apply(DOTween.Evaluate(_ease, t));
        }
    }

    /// <summary>
    /// A timeline of tweens, intervals and callbacks; a tween put into it runs only inside it.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween, TweenCallback callback)> _entries =
            new List<(float, Tween, TweenCallback)>();
        private readonly HashSet<int> _fired = new HashSet<int>();
        private float _end;
        private float _lastStart;

        internal Sequence()
        {
            DOTween.Add(this);
        }

        internal override float Duration => _end;

        public Sequence Append(Tween tween)
        {
            _lastStart = _end;
            return Insert(_end, tween);
        }

        public Sequence Join(Tween tween) => Insert(_lastStart, tween);

        public Sequence AppendInterval(float interval)
        {
            _end += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _entries.Add((_end, null, callback));
            return this;
        }

        private Sequence Insert(float at, Tween tween)
        {
            tween._nested = true;
            DOTween.Remove(tween);
            _entries.Add((at, tween, null));
            _end = Math.Max(_end, at + tween.Duration);
            return this;
        }

        /// <summary>
        /// The timeline is read at the raw time it is given, so the sequence's own ease is never
        /// applied, unlike DOTween, where SetEase on a sequence eases its whole timeline.
        /// </summary>
        internal override void Render(float time)
        {
            for (int i = 0; i < _entries.Count; i++)
            {
                var entry = _entries[i];
                if (time < entry.at) continue;
                if (entry.tween != null) entry.tween.Seek(time - entry.at);
                else if (_fired.Add(i)) DOTween.Safe(entry.callback);
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _active = new List<Tween>();

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween) => _active.Add(tween);

        internal static void Remove(Tween tween) => _active.Remove(tween);

        internal static void Clear() => _active.Clear();

        /// <summary>
        /// Advances every running tween by the frame's scaled time, or its unscaled time when the
        /// tween was set to ignore the time scale.
        /// </summary>
        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in _active.ToArray())
            {
                if (!tween._killed && !tween._completed)
                {
                    tween._elapsed += tween._unscaled ? unscaledDeltaTime : deltaTime;
                    tween.Seek(tween._elapsed);
                }
                if (tween._killed || tween._completed) _active.Remove(tween);
            }
        }

        internal static int Kill(object target)
        {
            int killed = 0;
            foreach (Tween tween in _active)
            {
                if (tween._target != target || tween._killed) continue;
                tween._killed = true;
                killed++;
            }
            return killed;
        }

        /// <summary>
        /// A callback that throws is logged and the tweens go on.
        /// </summary>
        internal static void Safe(TweenCallback callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogWarning("A tween callback failed: " + e);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack: t -= 1f; return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                default: return -t * (t - 2f);
            }
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// This delay runs on scaled time, so it stops while the time scale is zero, unlike
        /// DOTween, whose DelayedCall ignores the time scale by default.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback) =>
            DOTween.Sequence().AppendInterval(delay).AppendCallback(callback);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween._ease = ease;
            return tween;
        }

        /// <summary>
        /// True runs the tween on unscaled time, so it moves while the game is paused.
        /// </summary>
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween._unscaled = isIndependentUpdate;
            return tween;
        }

        public static T OnUpdate<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween._onUpdate = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween._onComplete = action;
            return tween;
        }

        public static T Play<T>(this T tween) where T : Tween => tween;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return new Tweener(target, duration, () => start = target.position,
                k => target.position = Vector3.LerpUnclamped(start, endValue, k));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            target.DORotateQuaternion(Quaternion.Euler(endValue), duration);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion start = default;
            return new Tweener(target, duration, () => start = target.rotation,
                k => target.rotation = Quaternion.SlerpUnclamped(start, endValue, k));
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.localScale.x, k =>
            {
                Vector3 scale = target.localScale;
                target.localScale = new Vector3(start + (endValue - start) * k, scale.y, scale.z);
            });
        }

        /// <summary>
        /// Shakes the camera's position in vibrato swings of up to strength, fading out if asked,
        /// and ends where it began. Harmonic swings go back and forth along one line.
        /// </summary>
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            // The shake moves and restores the transform's world position, unlike DOTween, whose
            // camera shake works on localPosition; the two differ only when the camera has a moved
            // or rotated parent.
            Transform transform = target.transform;
            Vector3 start = default;
            var swings = new Vector3[Math.Max(vibrato, 1)];
            var random = new System.Random();
            Tweener tween = new Tweener(target, duration, () =>
            {
                start = transform.position;
                Vector3 line = RandomDirection(random);
                for (int i = 0; i < swings.Length; i++)
                {
                    Vector3 turn = Vector3.LerpUnclamped(line, RandomDirection(random), randomness / 180f).normalized;
                    swings[i] = randomnessMode == ShakeRandomnessMode.Harmonic ? (i % 2 == 0 ? line : -line) : turn;
                }
            }, k =>
            {
                if (k >= 1f)
                {
                    transform.position = start;
                    return;
                }
                float phase = k * swings.Length;
                int swing = (int)phase;
                float amount = strength * (float)Math.Sin((phase - swing) * Math.PI) * (fadeOut ? 1f - k : 1f);
                transform.position = start + swings[swing] * amount;
            });
            return tween.SetEase(Ease.Linear);
        }

        private static Vector3 RandomDirection(System.Random random) =>
            new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f).normalized;

        public static int DOKill(this Component target) => DOTween.Kill(target);
    }
}

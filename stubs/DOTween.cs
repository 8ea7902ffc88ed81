// Stand-in for DOTween (DG.Tweening): the tweens the scripts start (DOFade on an AudioSource,
// DOShakePosition, DOShakeRotation and DOMoveY on a Transform) with SetEase and SetLoops. Tweens run
// on scaled time from the stand-in's own per-frame updater, as DOTween runs from its component.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only these two eases exist here, while DOTween has many more.
    /// </summary>
    public enum Ease { OutQuad, InOutSine }
    public enum LoopType { Restart, Yoyo }

    public class Tween
    {
        internal UnityEngine.Object _target;
        internal float _duration, _elapsed;
        internal Ease _ease = Ease.OutQuad;
        internal int _loops = 1;
        internal LoopType _loopType;
        internal Action<float> _apply;
        internal Action _complete;

        internal float Eased(float t) => _ease == Ease.InOutSine
            ? (float)(-(Math.Cos(Math.PI * t) - 1) / 2)
            : 1 - (1 - t) * (1 - t);

        // Moves the tween on; false once it has ended.
        internal bool Advance(float deltaTime)
        {
            _elapsed += deltaTime;
            int loop = _duration > 0 ? (int)(_elapsed / _duration) : int.MaxValue;
            if (_loops >= 0 && loop >= _loops)
            {
                bool backwards = _loopType == LoopType.Yoyo && _loops % 2 == 0;
                _apply(Eased(backwards ? 0f : 1f));
                _complete?.Invoke();
                return false;
            }
            float t = (_elapsed - loop * _duration) / _duration;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            _apply(Eased(t));
            return true;
        }
    }

    public class Tweener : Tween { }

    internal static class TweenRunner
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        internal static Tweener Start(UnityEngine.Object target, float duration, Action<float> apply, Action complete = null)
        {
            var tween = new Tweener { _target = target, _duration = duration, _apply = apply, _complete = complete };
            _tweens.Add(tween);
            return tween;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
                if (tween._target == null || !tween.Advance(deltaTime)) _tweens.Remove(tween);
        }

        internal static void Kill(UnityEngine.Object target) => _tweens.RemoveAll(t => ReferenceEquals(t._target, target));
        internal static void Reset() => _tweens.Clear();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t._ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t._loops = loops; t._loopType = loopType; return t; }
    }

    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float from = target.volume;
            return TweenRunner.Start(target, duration, t => target.volume = from + (endValue - from) * t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.position.y;
            return TweenRunner.Start(target, duration, t =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, from + (endValue - from) * t, p.z);
            });
        }

        // Random offsets within the strength that die away, then back where it started.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            // vibrato and randomness are ignored, and each frame takes a fresh random direction,
            // while DOTween uses vibrato to set how many shakes happen.
            Vector3 start = target.localPosition;
            return TweenRunner.Start(target, duration,
                t => target.localPosition = start + RandomDirection() * (strength * (1 - t)),
                () => target.localPosition = start).SetEase(Ease.OutQuad);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength, int vibrato, float randomness)
        {
            // As with DOShakePosition, vibrato and randomness are ignored here, unlike DOTween.
            Quaternion start = target.localRotation;
            return TweenRunner.Start(target, duration,
                t => target.localRotation = start * Quaternion.Euler(RandomDirection() * (strength * (1 - t))),
                () => target.localRotation = start);
        }

        static Vector3 RandomDirection() => new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
    }
}

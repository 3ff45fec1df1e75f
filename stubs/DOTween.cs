// Stand-in for DOTween (DG.Tweening), which no registry serves: a small tween engine with the calls
// the game makes. Tweens advance each frame from a hidden MonoBehaviour of the engine stand-in; the
// start value is read on a tween's first frame, every curve is linear, and a tween ends exactly on
// its end value before its OnComplete runs. A killed tween runs no OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutBack
    }

    public abstract class Tween
    {
        internal float Duration, Elapsed, StartsAt;
        internal TweenCallback Completed;
        internal bool Killed, Done;

        internal virtual void Goto(float time)
        {
            Elapsed = time;
            if (time >= Duration && !Done)
            {
                Done = true;
                if (Completed != null) Completed();
            }
        }

        public bool IsPlaying()
        {
            return !Killed && !Done;
        }

        public void Kill()
        {
            Killed = true;
        }
    }

    public class Tweener : Tween
    {
        readonly Action _start;
        readonly Action<float> _apply;
        bool _started;

        Tweener(float duration, Action start, Action<float> apply)
        {
            Duration = duration;
            _start = start;
            _apply = apply;
        }

        internal static Tweener Of<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T from = default(T);
            return DOTween.Play(new Tweener(duration, () => from = getter(),
                t => setter(t >= 1f ? endValue : lerp(from, endValue, t))));
        }

        internal override void Goto(float time)
        {
            if (!_started)
            {
                _started = true;
                _start();
            }
            _apply(Duration > 0f ? Mathf.Clamp01(time / Duration) : 1f);
            base.Goto(time);
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> _tweens = new List<Tween>();
        float _lastStart;

        public Sequence Append(Tween tween)
        {
            _lastStart = Duration;
            return Insert(tween, Duration);
        }

        /// <summary>
        /// Starts with the last tween or interval appended.
        /// </summary>
        public Sequence Join(Tween tween)
        {
            return Insert(tween, _lastStart);
        }

        public Sequence AppendInterval(float interval)
        {
            _lastStart = Duration;
            Duration += interval;
            return this;
        }

        Sequence Insert(Tween tween, float at)
        {
            DOTween.Running.Remove(tween);
            tween.StartsAt = at;
            _tweens.Add(tween);
            Duration = Math.Max(Duration, at + tween.Duration);
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (Tween tween in _tweens)
            {
                if (!tween.Done && !tween.Killed && time >= tween.StartsAt) tween.Goto(time - tween.StartsAt);
            }
            base.Goto(time);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();
        static DOTweenComponent _component;

        internal static T Play<T>(T tween) where T : Tween
        {
            if (_component == null) _component = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            Running.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            foreach (Tween tween in Running.ToArray())
            {
                if (!tween.Killed) tween.Goto(tween.Elapsed + Time.deltaTime);
                if (tween.Killed || tween.Done) Running.Remove(tween);
            }
        }

        public static Sequence Sequence()
        {
            return Play(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Of(getter, setter, endValue, duration, Mathf.Lerp);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Of(getter, setter, endValue, duration, Color.Lerp);
        }
    }

    /// <summary>
    /// The hidden object that advances the tweens; unloading the scene drops them.
    /// </summary>
    class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }

        /// <summary>
        /// DOTween keeps its own object across scene loads, so its tweens survive a scene change;
        /// this stub clears every running tween when its object is destroyed.
        /// </summary>
        void OnDestroy()
        {
            DOTween.Running.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Of(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.Lerp);
        }

        public static Tweener DOColor(this Camera target, Color endValue, float duration)
        {
            return Tweener.Of(() => target.backgroundColor, v => target.backgroundColor = v, endValue, duration, Color.Lerp);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return Tweener.Of(() => target.color, v => target.color = v, endValue, duration, Color.Lerp);
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            return DOTween.To(() => target.fieldOfView, v => target.fieldOfView = v, endValue, duration);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, v => target.color.a = v, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return DOTween.To(() => target.volume, v => target.volume = v, endValue, duration);
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.Completed = action;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            // This stub drops the ease argument, so OutBack gives no overshoot past the end value;
            // DOTween shapes the tween with the chosen ease.
            return tween;
        }
    }
}

// Stand-in for the TinyTween library: plain replacement so the project's code runs outside Unity.
using System;
using UnityEngine;

namespace TinyTween
{
    /// <summary>
    /// TinyTween also has a Paused state, set by Pause and left by Resume on the tween; this stub
    /// has only Running and Stopped.
    /// </summary>
    public enum TweenState
    {
        Running,
        Stopped
    }

    public enum StopBehavior
    {
        AsIs
    }

    // Maps progress in [0,1] to an eased progress.
    public delegate float ScaleFunc(float progress);

    public static class ScaleFuncs
    {
        public static readonly ScaleFunc Linear = p => p;
        public static readonly ScaleFunc QuadraticEaseIn = p => p * p;
        public static readonly ScaleFunc QuadraticEaseOut = p => p * (2f - p);
        public static readonly ScaleFunc QuadraticEaseInOut = p => p < 0.5f ? 2f * p * p : -2f * p * p + 4f * p - 1f;
    }

    public interface ITween
    {
        TweenState State { get; }
        void Stop(StopBehavior stopBehavior);
        void Update(float elapsedTime);
    }

    // A new tween is Stopped; Update does nothing unless Running; the Update that reaches the
    // duration sets CurrentValue to the end value and State to Stopped in the same call.
    public abstract class Tween<T> : ITween
    {
        private T startValue;
        private T endValue;
        private float duration;
        private float currentTime;
        private ScaleFunc scaleFunc;

        public TweenState State { get; private set; } = TweenState.Stopped;

        public T CurrentValue { get; private set; }

        public void Start(T start, T end, float duration, ScaleFunc scaleFunc)
        {
            if (duration <= 0f)
            {
                throw new ArgumentException("duration must be greater than 0");
            }
            if (scaleFunc == null)
            {
                throw new ArgumentNullException(nameof(scaleFunc));
            }
            startValue = start;
            endValue = end;
            this.duration = duration;
            this.scaleFunc = scaleFunc;
            currentTime = 0f;
            CurrentValue = start;
            State = TweenState.Running;
        }

        public void Stop(StopBehavior stopBehavior)
        {
            // The argument is ignored, so the value stays where it was. TinyTween's ForceComplete,
            // which jumps to the end value, is not defined here.
            State = TweenState.Stopped;
        }

        public void Update(float elapsedTime)
        {
            if (State != TweenState.Running)
            {
                return;
            }
            currentTime += elapsedTime;
            if (currentTime >= duration)
            {
                currentTime = duration;
                CurrentValue = endValue;
                State = TweenState.Stopped;
                return;
            }
            CurrentValue = Lerp(startValue, endValue, scaleFunc(currentTime / duration));
        }

        protected abstract T Lerp(T start, T end, float progress);
    }

    public class FloatTween : Tween<float>
    {
        protected override float Lerp(float start, float end, float progress)
        {
            return start + (end - start) * progress;
        }
    }

    public class Vector3Tween : Tween<Vector3>
    {
        protected override Vector3 Lerp(Vector3 start, Vector3 end, float progress)
        {
            return new Vector3(
                start.x + (end.x - start.x) * progress,
                start.y + (end.y - start.y) * progress,
                start.z + (end.z - start.z) * progress);
        }
    }
}

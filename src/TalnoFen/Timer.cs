using System;
using System.Collections;
using UnityEngine;

namespace TalnoFen
{
    /// <summary>
    /// Counts whole seconds from 0 up to maxSeconds on the main thread, through a coroutine on
    /// AsyncUtil.control. While playing, each counted second calls onUpdate(id, elapsed, true);
    /// reaching the maximum stops the timer and calls onDone(id) once. SetTime and Stop report the
    /// new value through onUpdate with isTick false.
    /// </summary>
    public class Timer : IDisposable
    {
        private readonly string id;
        private readonly int maxSeconds;
        private System.Action<string, int, bool> onUpdate;
        private System.Action<string> onDone;

        private int elapsed;
        // Game time gathered toward the next whole second. Pause keeps it, Stop clears it.
        private float fraction;
        private bool playing;
        private bool disposed;
        // Counts Play calls, so a run that was paused and replaced by a new one ends by itself.
        private int run;
        private Coroutine routine;

        public Timer(string id, int maxSeconds, bool autoplay, System.Action<string, int, bool> onUpdate, System.Action<string> onDone)
        {
            this.id = id;
            this.maxSeconds = maxSeconds;
            this.onUpdate = onUpdate;
            this.onDone = onDone;
            if (autoplay)
            {
                Play();
            }
        }

        public int GetTime()
        {
            return elapsed;
        }

        public int GetMaxTime()
        {
            return maxSeconds;
        }

        public bool IsPlaying()
        {
            return playing;
        }

        /// <summary>
        /// Does nothing while playing. A timer that already reached its maximum starts again
        /// from 0.
        /// </summary>
        public void Play()
        {
            if (playing || disposed)
            {
                return;
            }
            if (elapsed >= maxSeconds)
            {
                elapsed = 0;
                fraction = 0f;
            }
            playing = true;
            run++;
            routine = AsyncUtil.control.StartCoroutine(Run(run));
        }

        public void Pause()
        {
            playing = false;
            StopRoutine();
        }

        public void Stop()
        {
            Pause();
            elapsed = 0;
            fraction = 0f;
            onUpdate?.Invoke(id, elapsed, false);
        }

        /// <summary>
        /// Sets the elapsed seconds, kept within 0 and the maximum. A playing timer keeps counting
        /// from there, and finishes on its next second if the maximum was set.
        /// </summary>
        public void SetTime(int time)
        {
            elapsed = Mathf.Clamp(time, 0, maxSeconds);
            fraction = 0f;
            onUpdate?.Invoke(id, elapsed, false);
        }

        /// <summary>
        /// Stops counting for good and drops the callbacks.
        /// </summary>
        public void Dispose()
        {
            Pause();
            disposed = true;
            onUpdate = null;
            onDone = null;
        }

        private IEnumerator Run(int myRun)
        {
            while (playing && run == myRun)
            {
                yield return null;
                fraction += Time.deltaTime;
                while (playing && run == myRun && fraction >= 1f)
                {
                    fraction -= 1f;
                    Step();
                }
            }
        }

        private void Step()
        {
            if (elapsed < maxSeconds)
            {
                elapsed++;
                onUpdate?.Invoke(id, elapsed, true);
            }
            if (playing && elapsed >= maxSeconds)
            {
                playing = false;
                routine = null;
                onDone?.Invoke(id);
            }
        }

        private void StopRoutine()
        {
            if (routine != null && AsyncUtil.control != null)
            {
                AsyncUtil.control.StopCoroutine(routine);
            }
            routine = null;
        }
    }
}

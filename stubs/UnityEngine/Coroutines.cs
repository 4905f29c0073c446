// Stand-in for the Unity engine (coroutines, yield instructions, AsyncOperation): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running routine; yielding it waits until it has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object waitFor;
        internal int yieldFrame;
        internal double yieldTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    /// <summary>Waits the given seconds of game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Polled once a frame; the coroutine resumes once keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }

        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>A background operation; a coroutine yielding it resumes once isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool finished;

        public virtual bool isDone { get { return finished; } }
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed;

        /// <summary>Marks the operation done and raises completed (for subclasses and the engine).</summary>
        protected internal void Complete()
        {
            finished = true;
            completed?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}

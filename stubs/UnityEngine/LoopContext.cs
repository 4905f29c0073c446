// Stand-in for the Unity engine (its main-thread SynchronizationContext): plain replacement so the project's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>Queues work for the loop thread; the loop runs the queue at the start of each frame.</summary>
    internal sealed class LoopContext : SynchronizationContext
    {
        static readonly Queue<(SendOrPostCallback call, object state)> queue = new Queue<(SendOrPostCallback, object)>();
        internal static readonly LoopContext Instance = new LoopContext();
        internal static Thread loopThread;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == loopThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() { return this; }

        /// <summary>Runs what was queued before this call; each item's exception is logged.</summary>
        internal static void Pump()
        {
            int n;
            lock (queue)
            {
                n = queue.Count;
            }
            for (int i = 0; i < n; i++)
            {
                (SendOrPostCallback call, object state) item;
                lock (queue)
                {
                    item = queue.Dequeue();
                }
                try
                {
                    item.call(item.state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }
    }
}

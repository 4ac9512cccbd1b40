// Stand-in for Unity's UnitySynchronizationContext: the frame thread's SynchronizationContext. Work posted to it from other threads
// (a SmtpClient's SendCompleted, an await's continuation) runs on the frame thread during Engine.Step, as in the player loop.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    sealed class UnitySynchronizationContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        int operations;

        // Asynchronous operations started on this context (AsyncOperationManager) and not yet completed.
        internal bool Busy => Volatile.Read(ref operations) > 0;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue) queue.Enqueue((d, state));
        }

        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        public override SynchronizationContext CreateCopy() => this;

        // Runs what was posted before this frame's turn; what that work posts waits for the next frame.
        internal void Exec()
        {
            int count;
            lock (queue) count = queue.Count;
            for (int i = 0; i < count; i++)
            {
                (SendOrPostCallback d, object state) work;
                lock (queue) work = queue.Dequeue();
                try { work.d(work.state); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

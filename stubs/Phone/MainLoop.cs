// Stand-in for the phone's main thread (Android's Looper and the SynchronizationContext on it): one queue of work, run on the thread that runs the phone.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Phone
{
    /// <summary>The phone's main loop: work posted from any thread runs, in order, on the loop's thread.</summary>
    sealed class MainLoop : SynchronizationContext
    {
        readonly object _lock = new object();
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly Thread _thread = Thread.CurrentThread;
        int _operations;
        bool _closed;

        /// <summary>True when called on the loop's own thread.</summary>
        public bool IsLoopThread => Thread.CurrentThread == _thread;

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsLoopThread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                if (Enqueue(() => { try { d(state); } finally { done.Set(); } }))
                    done.Wait();
            }
        }

        // Counted so the screen knows async void work is still running on the loop.
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted()
        {
            lock (_lock)
            {
                _operations--;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Queues work for the loop's thread; work posted after the loop closed is dropped.</summary>
        public bool Enqueue(Action action)
        {
            lock (_lock)
            {
                if (_closed)
                    return false;
                _queue.Enqueue(action);
                Monitor.PulseAll(_lock);
                return true;
            }
        }

        /// <summary>Wakes a waiting <see cref="Settle"/> so it checks again (e.g. a dialog came up).</summary>
        public void Wake()
        {
            lock (_lock)
                Monitor.PulseAll(_lock);
        }

        /// <summary>
        /// Runs queued work until nothing is queued and no async void work is running, or until
        /// <paramref name="stop"/> says so (a dialog waits) with nothing queued. Blocks while waiting.
        /// Returns false when the app stayed busy, with nothing to run, for <paramref name="idle"/>.
        /// </summary>
        public bool Settle(Func<bool> stop, Action afterEach, TimeSpan idle)
        {
            while (true)
            {
                Action next;
                lock (_lock)
                {
                    while (_queue.Count == 0)
                    {
                        if (Volatile.Read(ref _operations) <= 0 || stop())
                            return true;
                        if (!Monitor.Wait(_lock, idle))
                            return false;
                    }
                    next = _queue.Dequeue();
                }
                next();
                afterEach();
            }
        }

        /// <summary>Stops the loop: queued and later work is dropped.</summary>
        public void Close()
        {
            lock (_lock)
            {
                _closed = true;
                _queue.Clear();
            }
        }
    }
}

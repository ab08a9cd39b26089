// Stand-in for Android's main Looper (part of the Android host): one queue of work on the thread
// that starts the app, which is also its SynchronizationContext. The host pumps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public class Looper : SynchronizationContext
    {
        public static Looper MainLooper { get; private set; }
        public Thread Thread { get; private set; }
        /// <summary>Runs when the queue has been worked off (Android draws a frame then).</summary>
        public event Action Frame;

        readonly List<KeyValuePair<long, Action>> queue = new List<KeyValuePair<long, Action>>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        bool dirty;

        /// <summary>
        /// Makes this thread the main thread. The phone has one main looper: an app started again
        /// in the same process finds the work that is still queued.
        /// </summary>
        public static void PrepareMainLooper()
        {
            MainLooper = MainLooper ?? new Looper();
            MainLooper.Thread = Thread.CurrentThread;
            SetSynchronizationContext(MainLooper);
        }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        public void Post(Action action, TimeSpan delay = default(TimeSpan))
        {
            lock (queue)
            {
                long due = clock.ElapsedMilliseconds + (long)delay.TotalMilliseconds;
                int index = queue.FindIndex(item => item.Key > due);
                queue.Insert(index < 0 ? queue.Count : index, new KeyValuePair<long, Action>(due, action));
                Monitor.PulseAll(queue);
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrentThread)
            {
                d(state);
                return;
            }
            var done = new ManualResetEventSlim();
            Post(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// Runs the work that is due, then a frame if anything ran or one was asked for. False: neither
        /// work nor a frame ran (the frame counts as work: it can queue more).
        /// </summary>
        bool RunDue()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0 || queue[0].Key > clock.ElapsedMilliseconds) break;
                    action = queue[0].Value;
                    queue.RemoveAt(0);
                }
                action();
                dirty = true;
            }
            if (!dirty) return false;
            dirty = false;
            Frame?.Invoke();
            return true;
        }

        void Wait(int milliseconds)
        {
            lock (queue)
            {
                if (queue.Count > 0)
                    milliseconds = (int)Math.Max(0, Math.Min(milliseconds, queue[0].Key - clock.ElapsedMilliseconds));
                if (milliseconds > 0)
                    Monitor.Wait(queue, milliseconds);
            }
        }

        /// <summary>Pumps until the condition holds; false when the timeout passed first.</summary>
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = clock.Elapsed + timeout;
            RunDue();
            while (!condition())
            {
                if (clock.Elapsed > end) return false;
                if (!RunDue()) Wait(20);
            }
            return true;
        }

        /// <summary>
        /// Pumps until no work has come for the quiet time and none is under way or queued off the
        /// main thread (or the timeout passed).
        /// </summary>
        public void RunUntilIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var end = clock.Elapsed + timeout;
            var lastWork = clock.Elapsed;
            dirty = true;
            while (clock.Elapsed - lastWork < quiet && clock.Elapsed < end)
            {
                if (RunDue() || AndroidHost.Phone.Busy > 0 || ThreadPool.PendingWorkItemCount > 0) lastWork = clock.Elapsed;
                else Wait(20);
            }
        }
    }
}

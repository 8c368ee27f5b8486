// Stand-in for Xamarin.Forms.Platform.Android (not the real library): the phone's main thread, a single-threaded
// SynchronizationContext with posted work and Device timers, pumped by the console device.
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class MainLoop : SynchronizationContext, IPlatformServices
    {
        sealed class Timer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        readonly object gate = new object();
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly List<Timer> timers = new List<Timer>();
        Thread thread;

        public DateTime LastPost { get; private set; }
        public Action<Exception> Error;

        public void Install()
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue((d, state));
                LastPost = DateTime.UtcNow;
                Monitor.PulseAll(gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread)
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

        public void BeginInvokeOnMainThread(Action action) => Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                timers.Add(new Timer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
                Monitor.PulseAll(gate);
            }
        }

        public DateTime? NextTimer
        {
            get
            {
                lock (gate)
                {
                    DateTime? next = null;
                    foreach (var t in timers)
                    {
                        if (next == null || t.Due < next)
                        {
                            next = t.Due;
                        }
                    }
                    return next;
                }
            }
        }

        public bool RunNext()
        {
            SendOrPostCallback work = null;
            object state = null;
            Timer timer = null;
            lock (gate)
            {
                if (queue.Count > 0)
                {
                    (work, state) = queue.Dequeue();
                }
                else
                {
                    var now = DateTime.UtcNow;
                    foreach (var t in timers)
                    {
                        if (t.Due <= now && (timer == null || t.Due < timer.Due))
                        {
                            timer = t;
                        }
                    }
                    if (timer == null)
                    {
                        return false;
                    }
                    timers.Remove(timer);
                }
            }
            Install();
            try
            {
                if (work != null)
                {
                    work(state);
                }
                else if (timer.Callback())
                {
                    lock (gate)
                    {
                        timer.Due = DateTime.UtcNow + timer.Interval;
                        timers.Add(timer);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from posted work or timer callbacks go to Error and the loop keeps
                // running, unlike the Android main thread, where an unhandled exception ends the
                // app.
                Error?.Invoke(e);
            }
            return true;
        }

        public void WaitUntil(DateTime until)
        {
            lock (gate)
            {
                var next = NextTimer;
                if (next != null && next < until)
                {
                    until = next.Value;
                }
                var span = until - DateTime.UtcNow;
                if (queue.Count == 0 && span > TimeSpan.Zero)
                {
                    Monitor.Wait(gate, span);
                }
            }
        }
    }
}

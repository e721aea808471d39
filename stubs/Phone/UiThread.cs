// Stands in for the phone's main (UI) thread: one dedicated thread running posted work in order,
// with a SynchronizationContext so `await` continuations started there come back there.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Valnovik.Phone
{
    public static class UiThread
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static Thread _thread;

        /// <summary>Exceptions that escaped UI-thread work (on a real phone: a crash). Printed with [crash].</summary>
        public static readonly List<Exception> Crashes = new List<Exception>();

        public static bool IsCurrent => Thread.CurrentThread == _thread;

        internal static void EnsureStarted()
        {
            lock (Queue)
            {
                if (_thread != null) return;
                _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
                _thread.Start();
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext());
            foreach (var action in Queue.GetConsumingEnumerable())
            {
                // Unlike a phone, where an exception escaping main-thread work ends the app, this
                // loop records it and goes on with the next queued action.
                try { action(); }
                catch (Exception e)
                {
                    lock (Crashes) Crashes.Add(e);
                    Console.WriteLine($"[crash] {e}");
                }
            }
        }

        public static void Post(Action action) => Queue.Add(action);

        public static T Invoke<T>(Func<T> func)
        {
            if (IsCurrent) return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action) => Invoke(() => { action(); return 0; });

        sealed class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => UiThread.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

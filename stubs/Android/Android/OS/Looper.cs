// Stand-in for Android.OS (Looper, Handler, HandlerThread, Build, BatteryManager): one main thread that runs posted
// work in order, delayed work when it is due (kept by the looper itself, as Android's message queue does); a
// HandlerThread runs its own looper on a thread of its own.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Android.OS
{
    public sealed partial class Looper : Java.Lang.Object
    {
        private static Looper mainLooper;
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly List<(DateTime Due, Action Work, object Token)> delayed = new List<(DateTime, Action, object)>();
        private int busy;

        /// <summary>Queued animation ticks (see <see cref="Handler"/>), and whether the work running now is one.</summary>
        private int pendingTicks;
        private bool runningTick;
        private readonly HashSet<Action> delayedTicks = new HashSet<Action>();

        private Looper(Thread thread) { Thread = thread; }

        public static Looper MainLooper => mainLooper;

        public Thread Thread { get; private set; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        /// <summary>
        /// Only the main looper is found: on a HandlerThread's thread, or any other, this gives
        /// null, whereas Android gives that thread's own looper.
        /// </summary>
        public static Looper MyLooper() => mainLooper != null && mainLooper.IsCurrentThread ? mainLooper : null;

        /// <summary>
        /// Does nothing; Android creates a looper for the calling thread and throws if it already
        /// has one.
        /// </summary>
        public static void Prepare() { }

        /// <summary>Starts the main thread (once) and returns its looper. Unhandled errors go to <paramref name="onError"/>.</summary>
        public static Looper StartMainThread(Action<System.Exception> onError)
        {
            if (mainLooper != null) return mainLooper;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                Android.App.Application.SynchronizationContext = SynchronizationContext.Current;
                ready.Set();
                mainLooper.Loop(onError);
            }) { IsBackground = true, Name = "main" };
            mainLooper = new Looper(thread);
            thread.Start();
            ready.Wait();
            return mainLooper;
        }

        internal static int PendingOperations;

        /// <summary>A looper of its own thread (a HandlerThread's); an error in its work goes to the main thread.</summary>
        internal static Looper StartThread(string name)
        {
            Looper looper = null;
            var thread = new Thread(() => looper.Loop(e => mainLooper?.Post(() => throw e))) { IsBackground = true, Name = name };
            looper = new Looper(thread);
            thread.Start();
            return looper;
        }

        /// <summary>Runs posted work in order, and delayed work once it is due, until the looper quits.</summary>
        private void Loop(Action<System.Exception> onError)
        {
            while (!queue.IsCompleted)
            {
                Action work = null;
                lock (delayed)
                {
                    var now = DateTime.UtcNow;
                    int next = -1;
                    for (int i = 0; i < delayed.Count; i++)
                    {
                        if (delayed[i].Due <= now && (next < 0 || delayed[i].Due < delayed[next].Due)) next = i;
                    }

                    if (next >= 0)
                    {
                        work = delayed[next].Work;
                        delayed.RemoveAt(next);
                    }
                }

                if (work == null)
                {
                    TimeSpan wait;
                    lock (delayed) wait = delayed.Count == 0 ? Timeout.InfiniteTimeSpan : TimeSpan.FromTicks(Math.Max(0, (delayed.Min(d => d.Due) - DateTime.UtcNow).Ticks));
                    try
                    {
                        if (!queue.TryTake(out work, wait)) continue;
                    }
                    catch (InvalidOperationException)
                    {
                        return;
                    }
                }

                Interlocked.Increment(ref busy);
                try { work(); }
                catch (System.Exception e) { onError?.Invoke(e); }
                finally { Interlocked.Decrement(ref busy); }
            }
        }

        /// <summary>
        /// Work already in the queue still runs before the loop ends, and delayed work not yet due
        /// is left behind; Android's quit drops every pending message. Posting afterwards throws
        /// here.
        /// </summary>
        public void Quit() => queue.CompleteAdding();

        public void QuitSafely() => queue.CompleteAdding();

        internal void Post(Action work) => queue.Add(work);

        /// <summary>Posts a tick of an animation: it runs as any work does, but the looper counts as idle while only ticks wait.
        /// A tick waits at least for the next frame (16 ms), as drawing paces it on a device.</summary>
        internal void PostTick(Action work, long delayMillis, object token)
        {
            delayMillis = Math.Max(delayMillis, 16);
            Action tick = null;
            tick = () =>
            {
                Interlocked.Decrement(ref pendingTicks);
                lock (delayed) delayedTicks.Remove(tick);
                runningTick = true;
                try { work(); } finally { runningTick = false; }
            };
            Interlocked.Increment(ref pendingTicks);
            if (delayMillis <= 0)
            {
                queue.Add(tick);
                return;
            }

            lock (delayed) delayedTicks.Add(tick);
            PostDelayed(tick, delayMillis, token);
        }

        internal void PostDelayed(Action work, long delayMillis, object token)
        {
            if (delayMillis <= 0) { Post(work); return; }
            lock (delayed) delayed.Add((DateTime.UtcNow.AddMilliseconds(delayMillis), work, token));
            // Wakes the loop, which then waits until the earliest due work.
            queue.Add(() => { });
        }

        internal void RemoveDelayed(Func<Action, object, bool> match)
        {
            lock (delayed)
            {
                foreach (var d in delayed.Where(d => match(d.Work, d.Token) && delayedTicks.Remove(d.Work))) Interlocked.Decrement(ref pendingTicks);
                delayed.RemoveAll(d => match(d.Work, d.Token));
            }
        }

        /// <summary>Runs <paramref name="work"/> on the main thread and waits for it; returns its error, if any.</summary>
        public System.Exception Invoke(Action work)
        {
            if (IsCurrentThread) { work(); return null; }
            System.Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { work(); } catch (System.Exception e) { error = e; } finally { done.Set(); } });
            done.Wait();
            return error;
        }

        /// <summary>True when nothing is queued or running on the main thread and no posted work is due within <paramref name="horizon"/>.</summary>
        public bool IsIdle(TimeSpan horizon)
        {
            if (queue.Count - Volatile.Read(ref pendingTicks) > 0 || (Volatile.Read(ref busy) > 0 && !runningTick) || Volatile.Read(ref PendingOperations) > 0) return false;
            lock (delayed) return !delayed.Any(d => d.Due <= DateTime.UtcNow + horizon && !delayedTicks.Contains(d.Work));
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => mainLooper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => mainLooper.Invoke(() => d(state));


            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public partial class Handler : Java.Lang.Object
    {
        private readonly Looper looper;
        private readonly Action<Message> callback;
        private readonly HashSet<Message> pending = new HashSet<Message>();

        /// <summary>
        /// A thread without the main looper falls back to it; Android throws when the calling
        /// thread has no looper.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

        public Handler(Looper looper) { this.looper = looper ?? Looper.MainLooper; }

        protected Handler(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { looper = Looper.MainLooper; }

        public Handler(Looper looper, Action<Message> handleMessage) : this(looper) { callback = handleMessage; }

        public Handler(Action<Message> handleMessage) : this() { callback = handleMessage; }

        public Looper Looper => looper;

        /// <summary>
        /// Always true; Android returns false when the looper is quitting, where this stub's Post
        /// throws instead.
        /// </summary>
        public bool Post(Action action) { looper.Post(action); return true; }

        public bool Post(Java.Lang.IRunnable runnable) { looper.Post(runnable.Run); return true; }

        public bool PostDelayed(Action action, long delayMillis) { looper.PostDelayed(action, delayMillis, (this, (object)action)); return true; }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis) { looper.PostDelayed(runnable.Run, delayMillis, (this, (object)runnable)); return true; }

        public bool SendEmptyMessage(int what) => SendMessage(new Message { What = what });

        public bool SendMessage(Message message) => SendMessageDelayed(message, 0);

        /// <summary>The message this handler is handling now, if any.</summary>
        [ThreadStatic]
        private static Message handling;

        /// <summary>A message sent again while its own kind is being handled is an animation's tick (see Looper.PostTick).</summary>
        public bool SendMessageDelayed(Message message, long delayMillis)
        {
            message.Target = this;
            lock (pending) pending.Add(message);
            // A message re-sent with the What of the one being handled waits at least 16 ms here,
            // even with a zero delay; Android keeps the delay given.
            if (handling != null && handling.Target == this && handling.What == message.What) looper.PostTick(() => Dispatch(message), delayMillis, (this, (object)message));
            else looper.PostDelayed(() => Dispatch(message), delayMillis, (this, (object)message));
            return true;
        }

        public Message ObtainMessage(int what) => new Message { What = what, Target = this };

        /// <summary>
        /// Only delayed work is removed: work posted with no delay already sits in the queue and
        /// still runs, unlike Android, which removes pending callbacks either way.
        /// </summary>
        public void RemoveCallbacks(Action action) => looper.RemoveDelayed((w, t) => Mine(t, out var o) && Equals(o, action));

        public void RemoveCallbacks(Java.Lang.IRunnable runnable) => looper.RemoveDelayed((w, t) => Mine(t, out var o) && ReferenceEquals(o, runnable));

        public void RemoveCallbacksAndMessages(Java.Lang.Object token)
        {
            lock (pending) pending.RemoveWhere(m => token == null || m.Obj == token);
            looper.RemoveDelayed((w, t) => Mine(t, out var o) && (token == null || o is Message m && m.Obj == token));
        }

        public void RemoveMessages(int what)
        {
            lock (pending) pending.RemoveWhere(m => m.What == what);
            looper.RemoveDelayed((w, t) => Mine(t, out var o) && o is Message m && m.What == what);
        }

        public virtual void HandleMessage(Message msg) => callback?.Invoke(msg);

        private bool Mine(object token, out object item)
        {
            item = token is ValueTuple<Handler, object> pair && pair.Item1 == this ? pair.Item2 : null;
            return item != null;
        }

        private void Dispatch(Message message)
        {
            lock (pending) if (!pending.Remove(message)) return;
            var outer = handling;
            handling = message;
            try { HandleMessage(message); } finally { handling = outer; }
        }
    }

    public partial class HandlerThread : Java.Lang.Object
    {
        private readonly string name;

        public HandlerThread(string name) { this.name = name; }
        public Looper Looper { get; private set; }
        /// <summary>
        /// A second Start does nothing here; Android throws, as a thread cannot be started twice.
        /// </summary>
        public void Start() => Looper ??= Looper.StartThread(name);
        public bool Quit() { Looper?.Quit(); return Looper != null; }
        public bool QuitSafely() => Quit();
        protected override void Dispose(bool disposing) { if (disposing) Quit(); base.Dispose(disposing); }
    }

    public static partial class BatteryManager
    {
        public const string ExtraLevel = "level";
        public const string ExtraScale = "scale";
    }

    public sealed partial class Message : Java.Lang.Object
    {
        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Handler Target { get; set; }
        public Bundle Data { get; set; } = new Bundle();
        /// <summary>
        /// Without a target this does nothing; Android throws a NullPointerException.
        /// </summary>
        public void SendToTarget() => Target?.SendMessage(this);
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr2 = 18, Lollipop = 21, LollipopMr1 = 22, M = 23, N = 24, NMr1 = 25, O = 26, OMr1 = 27, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34, VanillaIceCream = 35,
    }

    public static partial class Build
    {
        /// <summary>
        /// Fixed device names; on Android they come from the system build.
        /// </summary>
        public static string Manufacturer => "StandIn";
        public static string Model => "Device";
        public static string Brand => "StandIn";
        public static string Device => "device";
        public static string Product => "device";

        public static partial class VERSION
        {
            /// <summary>
            /// Always API 34, release 14, whatever the host.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
            public static string Release => "14";
            public static int SdkIntValue => (int)SdkInt;
        }
    }
}

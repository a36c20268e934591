// Replacement for the WeakEvent package (WeakEventSource<T>): handlers are held by weak reference to their
// target, so a subscriber is not kept alive by the source (a static handler or a lambda's closure is held as it is).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace WeakEvent
{
    public class WeakEventSource<TEventArgs>
    {
        private readonly List<(WeakReference Target, MethodInfo Method, EventHandler<TEventArgs> Static)> handlers = new();

        public void Subscribe(EventHandler<TEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (this.handlers)
            {
                foreach (var d in handler.GetInvocationList())
                {
                    var h = (EventHandler<TEventArgs>)d;
                    this.handlers.Add(h.Target == null || h.Target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute)) ? (null, null, h) : (new WeakReference(h.Target), h.Method, null));
                }
            }
        }

        public void Unsubscribe(EventHandler<TEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (this.handlers)
            {
                foreach (var d in handler.GetInvocationList())
                {
                    int i = this.handlers.FindLastIndex(e => e.Static != null ? e.Static == (EventHandler<TEventArgs>)d : e.Method == d.Method && ReferenceEquals(e.Target.Target, d.Target));
                    if (i >= 0)
                    {
                        this.handlers.RemoveAt(i);
                    }
                }
            }
        }

        public void Raise(object sender, TEventArgs args)
        {
            var live = new List<Action>();
            lock (this.handlers)
            {
                this.handlers.RemoveAll(e => e.Static == null && !e.Target.IsAlive);
                foreach (var e in this.handlers)
                {
                    if (e.Static != null)
                    {
                        live.Add(() => e.Static(sender, args));
                    }
                    else if (e.Target.Target is object target)
                    {
                        live.Add(() => e.Method.Invoke(target, new object[] { sender, args }));
                    }
                }
            }

            foreach (var call in live)
            {
                try
                {
                    call();
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}

using System;
using System.Reflection;

namespace App.Claims
{
    /// <summary>
    /// Wraps a Func so that holding it does not keep the delegate's target alive unless
    /// keepTargetAlive is set.
    /// </summary>
    internal sealed class WeakFunc<T, TResult> : WeakHandlerBase<TResult>
    {
        private Func<T, TResult> staticFunc;

        public WeakFunc(Func<T, TResult> func, bool keepTargetAlive = false)
            : this((func != null) ? func.Target : null, func, keepTargetAlive)
        {
        }

        public WeakFunc(object target, Func<T, TResult> func, bool keepTargetAlive = false)
        {
            if (func != null)
            {
                MethodInfo method = func.Method;
                // A static method has no instance to lose, so the delegate itself is kept and
                // called directly.
                if (method != null && method.IsStatic)
                {
                    staticFunc = func;
                    if (target != null)
                    {
                        ypirrcroxghd = new WeakReference(target);
                    }

                    return;
                }
            }

            ypirrcroxgha = ((func != null) ? func.Method : null);
            ypirrcroxghb = new WeakReference(func.Target);
            // A strong reference is kept only when asked, pinning the target for the wrapper's
            // lifetime.
            ypirrcroxghc = (keepTargetAlive ? func.Target : null);
            ypirrcroxghd = new WeakReference(target);
        }

        public override string MethodName
        {
            get
            {
                if (staticFunc == null)
                {
                    return ypirrcroxgha.Name;
                }

                return staticFunc.Method.Name;
            }
        }

        public override bool IsAlive
        {
            get
            {
                // With neither a static delegate nor a tracked target there is nothing callable.
                if (staticFunc == null && ypirrcroxghd == null)
                {
                    return false;
                }

                if (staticFunc != null)
                {
                    if (ypirrcroxghd != null)
                    {
                        return ypirrcroxghd.IsAlive;
                    }

                    // A static delegate with no tracked target stays alive until Release.
                    return true;
                }

                return ypirrcroxghd?.IsAlive ?? false;
            }
        }

        public TResult InvokeWithDefault()
        {
            return Invoke(default(T));
        }

        public TResult Invoke(T parameter)
        {
            if (staticFunc != null)
            {
                return staticFunc(parameter);
            }

            object target = ypirrcroxghe;
            // Every part must still be present; otherwise the call is skipped and default(TResult)
            // comes back.
            if (IsAlive && ypirrcroxgha != null && (ypirrcroxghc != null || ypirrcroxghb != null) && target != null)
            {
                return (TResult)ypirrcroxgha.Invoke(target, new object[1] { parameter });
            }

            return default(TResult);
        }

        public object InvokeBoxed(object parameter)
        {
            // The cast throws if parameter is not a T; null passes only when T accepts null.
            return Invoke((T)parameter);
        }

        public void Release()
        {
            staticFunc = null;
            fggbtfsrfcxk();
        }
    }
}

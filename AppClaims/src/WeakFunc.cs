/*
 * Wraps a Func<T,TResult> so that holding the wrapper does not keep its target object alive. A
 * static method is kept as the delegate itself. An instance method is split into its MethodInfo
 * and a weak reference to its instance, then invoked by reflection; a strong reference is added
 * only when keepTargetAlive is set. IsAlive reports whether the target is still reachable, and
 * Invoke returns default(TResult) when the instance path cannot run.
 */
using System;
using System.Reflection;

namespace App.Claims
{
    internal sealed class WeakFunc<T, TResult> : WeakHandlerBase<TResult>
    {
        private Func<T, TResult> staticFunc;

        /// <summary>
        /// Uses the delegate's own Target as the tracked target.
        /// </summary>
        public WeakFunc(Func<T, TResult> func, bool keepTargetAlive = false)
            : this((func != null) ? func.Target : null, func, keepTargetAlive)
        {
        }

        public WeakFunc(object target, Func<T, TResult> func, bool keepTargetAlive = false)
        {
            if (func != null)
            {
                MethodInfo method = func.Method;
                // A static method has no instance, so the delegate is stored directly; a supplied
                // target is still tracked weakly so that IsAlive follows it.
                if (method != null && method.IsStatic)
                {
                    staticFunc = func;
                    if (target != null)
                    {
                        TargetReference = new WeakReference(target);
                    }

                    return;
                }
            }

            TargetMethod = ((func != null) ? func.Method : null);
            MethodTargetRef = new WeakReference(func.Target);
            // The instance is held strongly only when keepTargetAlive is true, which stops it from
            // being collected.
            StrongTarget = (keepTargetAlive ? func.Target : null);
            TargetReference = new WeakReference(target);
        }

        public override string MethodName
        {
            get
            {
                if (staticFunc == null)
                {
                    return TargetMethod.Name;
                }

                return staticFunc.Method.Name;
            }
        }

        public override bool IsAlive
        {
            get
            {
                // Cases: no static delegate and no target reference gives false; a static delegate
                // with a target follows that target; a static delegate alone is always alive;
                // otherwise the weak target decides.
                if (staticFunc == null && TargetReference == null)
                {
                    return false;
                }

                if (staticFunc != null)
                {
                    if (TargetReference != null)
                    {
                        return TargetReference.IsAlive;
                    }

                    return true;
                }

                return TargetReference?.IsAlive ?? false;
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

            object target = FunctionTarget;
            // Reflection runs only when the wrapper is alive, the method is known, a reference to
            // the method's target exists and FunctionTarget is non-null; otherwise the result is
            // default, such as null or 0.
            if (IsAlive && TargetMethod != null && (StrongTarget != null || MethodTargetRef != null) && target != null)
            {
                return (TResult)TargetMethod.Invoke(target, new object[1] { parameter });
            }

            return default(TResult);
        }

        public object InvokeBoxed(object parameter)
        {
            // The parameter is cast to T, so an object of another type throws
            // InvalidCastException.
            return Invoke((T)parameter);
        }

        public void Release()
        {
            // Clearing the static delegate means later calls no longer take the direct path in
            // Invoke.
            staticFunc = null;
            ClearReferences();
        }
    }
}

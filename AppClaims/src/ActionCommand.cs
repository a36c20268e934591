/*
 * Wraps a delegate so it can be called later without the wrapper keeping an instance target alive.
 * Static methods are stored as the delegate itself. Instance methods are stored as a MethodInfo
 * plus weak references to the target, so the delegate's own strong reference is not held. Before
 * an instance method is called, IsAlive and the resolved target are checked; if the target has
 * been collected, the call is skipped, or default is returned for the Func variant.
 * ActionCommandWithArg<T> passes one argument, WeakHandlerBase<TResult> returns a value, and
 * ClearReferences drops all stored state so later calls do nothing.
 */
using System;
using System.Reflection;

namespace App.Claims
{
    public class ActionCommand
    {
        private Action action;
        private MethodInfo method;
        private WeakReference reference;
        private object @object;
        private WeakReference staticTargetRef;

        /// <summary>
        /// Reads action.Target before anything else, so the action must not be null.
        /// </summary>
        public ActionCommand(Action action, bool weakHandler = false)
            : this(action.Target, action, weakHandler)
        {
        }

        public ActionCommand(object target, Action action, bool weakHandler = false)
        {
            // A static method has no instance to lose, so the delegate is kept as is; the optional
            // target is held weakly and only decides liveness.
            if (action.Method.IsStatic)
            {
                this.action = action;
                if (target != null)
                {
                    this.reference = new WeakReference(target);
                }

                return;
            }

            // A stored instance delegate would strongly root action.Target, so only its MethodInfo
            // is kept and the instance is held weakly.
            this.method = action.Method;
            this.staticTargetRef = new WeakReference(action.Target);
            // When weakHandler is true, the target is also held strongly in @object, so it cannot
            // be collected and IsAlive stays true.
            this.@object = weakHandler ? action.Target : null;
            // reference decides IsAlive and may point at a different object than action.Target
            // when the three-argument constructor is used.
            this.reference = new WeakReference(target);
        }

        /// <summary>
        /// Used by subclasses, which fill the state through the protected properties below.
        /// </summary>
        protected ActionCommand()
        {
        }

        /// <summary>
        /// Example: for a static action with no target, reference is null, so the result is true.
        /// For an instance method whose target was collected, with no strong copy,
        /// reference.IsAlive is false, so the result is false.
        /// </summary>
        public virtual bool IsAlive
        {
            get
            {
                if (this.action == null
                && this.reference == null
                && this.@object == null)
                {
                    return false;
                }

                if (this.action != null)
                {
                    return this.reference == null || this.reference.IsAlive;
                }

                if (this.@object != null)
                {
                    return true;
                }

                return this.reference != null && this.reference.IsAlive;
            }
        }

        /// <summary>
        /// Returns an empty string after ClearReferences, when both the delegate and the MethodInfo
        /// are null.
        /// </summary>
        public virtual string MethodName
        {
            get
            {
                if (this.action != null)
                {
                    return this.action.Method.Name;
                }

                if (this.method != null)
                {
                    return this.method.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Null after ClearReferences or once the tracked object has been collected.
        /// </summary>
        public object Target => this.reference?.Target;

        public bool HasAction => this.action != null;

        protected MethodInfo TargetMethod { get => method; set => method = value; }

        protected WeakReference MethodTargetRef { get => staticTargetRef; set => staticTargetRef = value; }

        protected object StrongTarget { get => @object; set => @object = value; }

        protected WeakReference TargetReference { get => reference; set => reference = value; }

        /// <summary>
        /// Prefers the strongly held target; otherwise reads the weak one, which yields null once
        /// collected.
        /// </summary>
        protected object ResolvedTarget
        {
            get
            {
                var target = this.StrongTarget;
                if (target == null)
                {
                    var reference = this.MethodTargetRef;
                    if (reference == null)
                    {
                        return null;
                    }

                    target = reference.Target;
                }

                return target;
            }
        }

        public void Execute() => this.InvokeTarget();

        public void Invoke() => this.InvokeTarget();

        /// <summary>
        /// The static path calls the delegate without checking IsAlive, so it runs even if its
        /// tracked target is gone.
        /// </summary>
        public void InvokeTarget()
        {
            if (action != null)
            {
                action();
                return;
            }

            // Copying the target into a local gives a strong reference, so it cannot be collected
            // between the checks and Invoke.
            var target = ResolvedTarget;
            if (IsAlive)
            {
                if (TargetMethod != null)
                {
                    // If the weak target was collected and there is no strong copy, the call is
                    // skipped silently.
                    if (this.@object != null || (this.MethodTargetRef != null && target != null))
                    {
                        TargetMethod.Invoke(target, null);
                    }
                }
            }
        }

        /// <summary>
        /// After this, IsAlive is false, MethodName is empty and InvokeTarget does nothing.
        /// </summary>
        public void ClearReferences()
        {
            reference = null;
            staticTargetRef = null;
            method = null;
            @object = null;
            action = null;
        }
    }

    public sealed class ActionCommandWithArg<T> : ActionCommand
    {
        /// <summary>
        /// Separate from the base class's private Action field; the base fields are set only
        /// through the protected properties.
        /// </summary>
        private Action<T> action;

        public ActionCommandWithArg(Action<T> action, bool weakHandler = false)
            : this(action?.Target, action, weakHandler)
        {
        }

        public ActionCommandWithArg(object target, Action<T> action, bool weakHandler = false)
        {
            if (action.Method.IsStatic)
            {
                this.action = action;
                if (target != null)
                {
                    this.TargetReference = new WeakReference(target);
                }

                return;
            }

            this.TargetMethod = action.Method;
            this.MethodTargetRef = new WeakReference(action.Target);
            this.StrongTarget = weakHandler ? action.Target : null;
            this.TargetReference = new WeakReference(target);
        }

        public override string MethodName
        {
            get
            {
                if (this.action != null)
                {
                    return this.action.Method.Name;
                }

                if (this.TargetMethod != null)
                {
                    return this.TargetMethod.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the base class, this ignores StrongTarget and checks only TargetReference for
        /// instance methods.
        /// </summary>
        public override bool IsAlive
        {
            get
            {
                if (this.action == null && this.TargetReference == null)
                {
                    return false;
                }

                if (this.action != null)
                {
                    if (this.TargetReference != null)
                    {
                        return this.TargetReference.IsAlive;
                    }

                    return true;
                }

                var reference = this.TargetReference;
                if (reference == null)
                {
                    return false;
                }

                return reference.IsAlive;
            }
        }

        /// <summary>
        /// A call with no argument passes default(T); the reflection path wraps the parameter in a
        /// one-element argument array.
        /// </summary>
        public void Execute(T parameter = default)
        {
            if (this.action != null)
            {
                this.action(parameter);
                return;
            }

            // The target is read into a local before the liveness check, so it stays reachable for
            // the Invoke call.
            var target = ResolvedTarget;
            if (!IsAlive)
            {
                return;
            }

            if (TargetMethod != null)
            {
                if (StrongTarget != null || (MethodTargetRef != null && target != null))
                {
                    TargetMethod.Invoke(target, new object[] { parameter });
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException for a wrong type, and throws NullReferenceException
        /// when null is unboxed to a value-type T.
        /// </summary>
        public void ExecuteUntyped(object parameter)
        {
            var parameterCasted = (T)parameter;
            Execute(parameterCasted);
        }

        /// <summary>
        /// Clears this class's typed delegate and then all base state.
        /// </summary>
        public void ClearAction()
        {
            this.action = null;
            ClearReferences();
        }
    }

    /// <summary>
    /// The same weak-target scheme as ActionCommand, for a parameterless Func whose result is
    /// returned.
    /// </summary>
    internal class WeakHandlerBase<TResult>
    {
        private Func<TResult> action;
        private MethodInfo method;
        private WeakReference reference;
        private object @object;
        private WeakReference staticTargetRef;

        protected WeakHandlerBase()
        {
        }

        public WeakHandlerBase(Func<TResult> action, bool weakHandler = false)
            : this(action?.Target, action, weakHandler)
        {
        }

        public WeakHandlerBase(object target, Func<TResult> action, bool weakHandler = false)
        {
            if (action.Method.IsStatic)
            {
                this.action = action;
                if (target != null)
                {
                    this.reference = new WeakReference(target);
                }

                return;
            }

            this.method = action.Method;
            this.staticTargetRef = new WeakReference(action.Target);
            this.@object = weakHandler ? action.Target : null;
            this.reference = new WeakReference(target);
        }

        public bool HasFunc => this.action != null;

        public virtual string MethodName
        {
            get
            {
                if (this.action != null)
                {
                    return this.action.Method.Name;
                }

                return this.method.Name;
            }
        }

        public virtual bool IsAlive
        {
            get
            {
                if (this.action == null
                    && this.reference == null
                    && this.@object == null)
                {
                    return false;
                }

                if (this.action != null)
                {
                    return this.reference == null || this.reference.IsAlive;
                }

                if (this.@object != null)
                {
                    return true;
                }

                return this.reference != null && this.reference.IsAlive;
            }
        }

        public object Target => this.reference?.Target;

        protected MethodInfo TargetMethod { get => method; set => method = value; }

        protected WeakReference MethodTargetRef { get => staticTargetRef; set => staticTargetRef = value; }

        protected object StrongTarget { get => @object; set => @object = value; }

        protected WeakReference TargetReference { get => reference; set => reference = value; }

        /// <summary>
        /// Prefers the strong copy; otherwise returns the weak target, or null once it is collected
        /// or cleared.
        /// </summary>
        protected object FunctionTarget
        {
            get
            {
                if (this.@object != null)
                {
                    return this.@object;
                }

                var targetRef = this.staticTargetRef;
                if (targetRef == null)
                {
                    return null;
                }

                return targetRef.Target;
            }
        }

        /// <summary>
        /// Returns default(TResult) when the handler is not alive or its target is gone, so a
        /// default result cannot be told apart from a real one.
        /// </summary>
        public TResult Execute()
        {
            if (this.action != null)
            {
                return this.action();
            }

            var funcTarget = this.FunctionTarget;
            if (!IsAlive)
            {
                return default;
            }

            if (this.method != null)
            {
                if ((this.@object != null) || (this.staticTargetRef != null && funcTarget != null))
                {
                    // Reflection returns object, so the result is cast back; a value-type result
                    // is unboxed here.
                    return (TResult)this.method.Invoke(funcTarget, null);
                }
            }

            return default;
        }

        public void ClearReferences()
        {
            this.reference = null;
            this.staticTargetRef = null;
            this.method = null;
            this.@object = null;
            this.action = null;
        }
    }
}

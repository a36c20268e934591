namespace App.Claims
{
    using System;
    using System.Linq.Expressions;
    using Autofac;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;

    /// <summary>
    /// Binding that forces source to target updates on the UI thread and logs updates made after disposal.
    /// </summary>
    /// <typeparam name="TSource">The event source type.</typeparam>
    /// <typeparam name="TValue">The event source value.</typeparam>
    public class ValueBinding<TSource, TValue>
        : Binding<TSource, TValue>
    {
        /// <summary>
        /// Resolved on first use, and that happens only in the catch below, so building a binding
        /// does not touch the container until a disposed-object error has to be logged.
        /// </summary>
        private readonly Lazy<ILoggingService> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueBinding{TSource, TValue}"/> class.
        /// </summary>
        /// <param name="source">The source binding.</param>
        /// <param name="sourceProperty">The binding source property.</param>
        /// <param name="target">The target binding.</param>
        /// <param name="targetProperty">The target binding property.</param>
        /// <param name="bindingMode">The view binding mode.</param>
        /// <param name="sourceConverter">A converter to be applied to the source data.</param>
        /// <param name="targetConverter">A converter  to be applied to the target data.</param>
        public ValueBinding(
            object source,
            string sourceProperty,
            object target = null,
            string targetProperty = null,
            BindingMode bindingMode = BindingMode.Default,
            TSource sourceConverter = default,
            TSource targetConverter = default)
            : base(
                source,
                sourceProperty,
                target,
                targetProperty,
                bindingMode,
                sourceConverter,
                targetConverter)
                => this._logger = new Lazy<ILoggingService>(() => ContainerBootstrap.Container.Resolve<ILoggingService>());

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueBinding{TSource, TValue}"/> class.
        /// </summary>
        /// <param name="source">The data source binding for lambda expressions.</param>
        /// <param name="sourceProperty">The source property.</param>
        /// <param name="target">The target property.</param>
        /// <param name="targetProperty">The target property.</param>
        /// <param name="bindingMode">The binding mode.</param>
        /// <param name="sourceConverter">A converter to be applied to the source data.</param>
        /// <param name="targetConverter">A converter  to be applied to the target data.</param>
        public ValueBinding(
            object source,
            Expression<Func<TSource>> sourceProperty,
            object target = null,
            Expression<Func<TValue>> targetProperty = null,
            BindingMode bindingMode = BindingMode.Default,
            TSource sourceConverter = default,
            TSource targetConverter = default)
            : base(
                source,
                sourceProperty,
                target,
                targetProperty,
                bindingMode,
                sourceConverter,
                targetConverter)
                => this._logger = new Lazy<ILoggingService>(() => ContainerBootstrap.Container.Resolve<ILoggingService>());

        /// <summary>
        /// Forces an update to take place using the data source.
        /// </summary>
        public override void ForceUpdateValueFromSourceToTarget()
        {
            // We need to run binding actions on the UI thread so that they're called in context.
            new global::Android.OS.Handler(global::Android.OS.Looper.MainLooper)
                .PostAtFrontOfQueue(this.ForceUpdateValueFromSourceToTargetCore);
        }

        /// <summary>
        /// Runs on the main looper some time after the caller returned, so the binding or its views
        /// may already be disposed by the time it executes.
        /// </summary>
        private void ForceUpdateValueFromSourceToTargetCore()
        {
            try
            {
                // PostAtFrontOfQueue makes this run before messages already waiting on the main
                // looper, so a forced update is not held behind queued UI work.
                base.ForceUpdateValueFromSourceToTarget();
            }
            catch (ObjectDisposedException exception)
            {
                // Only ObjectDisposedException is absorbed and logged. Any other exception escapes
                // into the main looper callback.
                this._logger.Value.LogHandledException(exception);
            }
        }
    }
}

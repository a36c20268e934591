/*
 * Keeps a target member in step with a source member path by compiling and evaluating expression
 * trees. The constructor subscribes along the source path, and also along the target path in
 * two-way mode, hooks a view's own change event where one is needed, and then pushes the first
 * value. A change on any link of the path drops every subscription and rebuilds them, so a
 * replaced intermediate object is followed. It then writes the target and raises the callback and
 * ValueChanged. Writes go through reflection on the member's owner, which is evaluated again each
 * time, and Detach turns both directions off.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace App.Claims
{
    /// <summary>
    /// Binds a source property path (observed through INotifyPropertyChanged at each step) to an
    /// optional target property. Modes: First and Third update the target on every change, Second
    /// once, Fourth also writes the target's value back when it is itself observable.
    /// </summary>
    public partial class Binding3<TSource, TTarget> : Binding2
    {
        /// <summary>
        /// Every owner and handler pair added while subscribing, kept so that Unsubscribe removes
        /// exactly these handlers and no others.
        /// </summary>
        private readonly List<(INotifyPropertyChanged Owner, PropertyChangedEventHandler Handler)> subscriptions = new();
        /// <summary>
        /// Kept so the path can be walked again on each rebuild. It is also the member written when
        /// a value flows back from the target.
        /// </summary>
        private readonly Expression sourceBody;
        private readonly Func<TSource> sourceGetter;
        /// <summary>
        /// Null when there is no target. In that case the binding only tracks the source and drives
        /// callbacks, ValueChanged and Value.
        /// </summary>
        private readonly Expression targetBody;
        private readonly ListStyle mode;
        private readonly TSource fallbackValue;
        private readonly TSource targetNullValue;
        private Func<TSource, TTarget> sourceToTarget;
        private Func<TTarget, TSource> targetToSource;
        private Action sourceChanged;
        /// <summary>
        /// Once set it is never cleared, so a detached binding stays inert.
        /// </summary>
        private bool detached;

        public Binding3(
            object source,
            Expression<Func<TSource>> sourceExpression,
            object target = null,
            Expression<Func<TTarget>> targetExpression = null,
            ListStyle mode = ListStyle.First,
            TSource fallbackValue = default,
            TSource targetNullValue = default)
        {
            // The source expression must not be null, because its Body is read here.
            this.sourceBody = sourceExpression.Body;
            this.sourceGetter = sourceExpression.Compile();
            this.targetBody = targetExpression?.Body;
            this.mode = mode;
            this.fallbackValue = fallbackValue;
            this.targetNullValue = targetNullValue;
            // Subscriptions come first so that changes made during the first push are seen. The
            // push runs before any converter can be set, so at this point only values already of
            // the target's type reach the target.
            this.Observe();
            this.ObserveDefaultTargetEvent();
            this.ForceUpdateValueFromSourceToTarget();
        }

        /// <summary>
        /// A name becomes a typed lambda on the constant source. For example, source vm with the
        /// name "Amount" gives () =&gt; (TSource)vm.Amount, and Subscribe strips the conversion and
        /// listens on vm for "Amount".
        /// </summary>
        public Binding3(
            object source,
            string sourcePropertyName,
            object target = null,
            string targetPropertyName = null,
            ListStyle mode = ListStyle.First,
            TSource fallbackValue = default,
            TSource targetNullValue = default)
            : this(
                source,
                Expression.Lambda<Func<TSource>>(Expression.Convert(Expression.PropertyOrField(Expression.Constant(source), sourcePropertyName), typeof(TSource))),
                target,
                target == null || targetPropertyName == null ? null : Expression.Lambda<Func<TTarget>>(Expression.PropertyOrField(Expression.Constant(target), targetPropertyName)),
                mode,
                fallbackValue,
                targetNullValue)
        {
        }

        public TSource Value
        {
            get
            {
                // A null result yields targetNullValue. A NullReferenceException, such as from a
                // null link in the path, yields fallbackValue. Other exceptions propagate to the
                // caller.
                try
                {
                    var value = this.sourceGetter();
                    return value == null ? this.targetNullValue : value;
                }
                catch (NullReferenceException)
                {
                    return this.fallbackValue;
                }
            }
        }

        public Binding3<TSource, TTarget> ConvertSourceToTarget(Func<TSource, TTarget> convert)
        {
            // Setting a converter pushes at once, so the target shows the converted value without
            // waiting for a source change.
            this.sourceToTarget = convert;
            this.ForceUpdateValueFromSourceToTarget();
            return this;
        }

        public Binding3<TSource, TTarget> ConvertTargetToSource(Func<TTarget, TSource> convert)
        {
            // Nothing is written here; the converter is used only on the next target-to-source
            // update.
            this.targetToSource = convert;
            return this;
        }

        public Binding3<TSource, TTarget> WhenSourceChanges(Action callback)
        {
            // Only one callback is kept, so a later call replaces an earlier one. It runs once now
            // and again after every observed source change.
            this.sourceChanged = callback;
            callback?.Invoke();
            return this;
        }

        public Binding3<TSource, TTarget> BindElseDo(Action callback) => this.WhenSourceChanges(callback);

        public override void ForceUpdateValueFromSourceToTarget()
        {
            // Only a plain member access can be written, so a missing target or a target built
            // from a call or a conversion is left alone.
            if (this.detached || this.targetBody is not MemberExpression member)
            {
                return;
            }

            // Example: a decimal source bound to a string Text with no converter yet is skipped by
            // the type check below. Once a converter that returns a string is set, that string is
            // written. A null value passes the check and is written.
            var value = this.Value;
            object converted = this.sourceToTarget != null ? this.sourceToTarget(value) : value;

            // Before its converter is given (ConvertSourceToTarget follows the constructor), a value the target
            // can't take is not written.
            if (converted != null && !(member.Member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member.Member).FieldType).IsInstanceOfType(converted))
            {
                return;
            }

            SetMember(member, converted);
        }

        /// <summary>
        /// Raised after each observed source change, after the target has been written and the
        /// callback has run.
        /// </summary>
        public override event EventHandler ValueChanged;

        /// <summary>
        /// Reads the target and writes it to the source whatever the mode.
        /// </summary>
        public override void ForceUpdateValueFromTargetToSource() => this.OnTargetChanged();

        public override void Detach()
        {
            // The flag is set first so that view-event handlers hooked by HookEvent, which are
            // never removed, return early from then on.
            this.detached = true;
            this.Unsubscribe();
        }

        private static object Evaluate(Expression expression)
        {
            // A fresh lambda is compiled on every call. Null stands for the missing owner of a
            // static member.
            return expression == null ? null : Expression.Lambda(expression).Compile().DynamicInvoke();
        }

        private static void SetMember(MemberExpression member, object value)
        {
            object owner = Evaluate(member.Expression);
            // A null owner behind a non-static member means a link in the path is null, so nothing
            // is written. A read-only property is also skipped without an error.
            if (owner == null && member.Expression != null)
            {
                return;
            }

            switch (member.Member)
            {
                case PropertyInfo property when property.CanWrite:
                    property.SetValue(owner, value);
                    break;
                case FieldInfo field:
                    field.SetValue(owner, value);
                    break;
            }
        }

        private void Observe()
        {
            this.Subscribe(this.sourceBody, this.OnSourceChanged);
            // The target is observed only in two-way mode; in the other modes target changes never
            // flow back.
            if (this.mode == ListStyle.Fourth && this.targetBody != null)
            {
                this.Subscribe(this.targetBody, this.OnTargetChanged);
            }
        }

        /// <summary>
        /// Recursion subscribes from the root of the path outwards. For () =&gt; vm.Claim.Amount,
        /// vm is subscribed for "Claim" and vm.Claim for "Amount". A null or empty property name
        /// counts as a change of every property.
        /// </summary>
        private void Subscribe(Expression expression, Action onChanged)
        {
            while (expression is UnaryExpression unary)
            {
                expression = unary.Operand;
            }

            if (expression is not MemberExpression member)
            {
                return;
            }

            this.Subscribe(member.Expression, onChanged);

            object owner;
            try
            {
                // DynamicInvoke wraps a failure such as a null link in TargetInvocationException.
                // The links nearer the root stay subscribed, so the rebuild after they change
                // picks up the rest.
                owner = Evaluate(member.Expression);
            }
            catch (TargetInvocationException)
            {
                return;
            }

            if (owner is INotifyPropertyChanged observable)
            {
                string name = member.Member.Name;
                PropertyChangedEventHandler handler = (sender, args) =>
                {
                    if (string.IsNullOrEmpty(args.PropertyName) || args.PropertyName == name)
                    {
                        onChanged();
                    }
                };
                observable.PropertyChanged += handler;
                this.subscriptions.Add((observable, handler));
            }
        }

        private void Unsubscribe()
        {
            foreach (var (owner, handler) in this.subscriptions)
            {
                owner.PropertyChanged -= handler;
            }

            this.subscriptions.Clear();
        }

        private void OnSourceChanged()
        {
            if (this.detached)
            {
                return;
            }

            // The changed link may now point at a different object. Without the rebuild, the
            // handlers would stay on the old object and later changes on the new one would be
            // missed.
            this.Unsubscribe();
            this.Observe();
            // In the one-time mode the target keeps the value pushed at construction, but the
            // callback and ValueChanged still fire.
            if (this.mode != ListStyle.Second)
            {
                this.ForceUpdateValueFromSourceToTarget();
            }

            this.sourceChanged?.Invoke();
            this.ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnTargetChanged()
        {
            // The source must be a plain member access, or there is nothing to write the value
            // into.
            if (this.detached || this.targetBody == null || this.sourceBody is not MemberExpression member)
            {
                return;
            }

            // Example: with TSource int and a target string "12" and no back converter, the value
            // is skipped. A back converter receives the value cast to TTarget.
            object value = Evaluate(this.targetBody);
            if (this.targetToSource == null && value != null && value is not TSource)
            {
                // As from source to target: until its converter is set, a value of another type is not written back.
                return;
            }

            SetMember(member, this.targetToSource != null ? this.targetToSource((TTarget)value) : value);
        }
    }
}

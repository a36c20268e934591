/*
 * Aliases under other names for the binding's converters, callbacks and event observation. Every
 * alias forwards unchanged to one of the core members, so they all behave the same way.
 * ObserveEvent and the default view event both use HookEvent, which finds an event by reflection
 * and compiles a handler of its exact delegate type that ignores its arguments. Handlers hooked
 * this way are bound to the owner found at hook time and are never removed.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace App.Claims
{
    /// <summary>
    /// The other names the app's files give the binding's members, and the view event that tells when
    /// a bound view's value changed (looked for on the source's owner, then on the target's).
    /// </summary>
    public partial class Binding3<TSource, TTarget>
    {
        /// <summary>
        /// Every source-converter alias pushes the converted value at once, through
        /// ConvertSourceToTarget.
        /// </summary>
        public Binding3<TSource, TTarget> ConvertSourceTo(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> ConvertSourceToDestination(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> WithConverter(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> WithConversion(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> WithTargetConverter(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> ConvertWith(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> ConvertUsing(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> ConvertTo(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> Convert(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> ToProperty(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> Select(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        /// <summary>
        /// The back-converter aliases only store the delegate and write nothing until the target
        /// next changes.
        /// </summary>
        public Binding3<TSource, TTarget> ConvertBack(Func<TTarget, TSource> convert) => this.ConvertTargetToSource(convert);

        public Binding3<TSource, TTarget> SetBack(Func<TTarget, TSource> convert) => this.ConvertTargetToSource(convert);

        public Binding3<TSource, TTarget> WithBackConverter(Func<TTarget, TSource> convert) => this.ConvertTargetToSource(convert);

        public Binding3<TSource, TTarget> WithSourceConverter(Func<TTarget, TSource> convert) => this.ConvertTargetToSource(convert);

        /// <summary>
        /// The callback aliases run the callback immediately, and each one replaces any callback
        /// set before.
        /// </summary>
        public Binding3<TSource, TTarget> WhenSourceChanged(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> WhenChanged(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> WhenValueChanged(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> OnChanged(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> OnChange(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> OnValueChanged(Action callback) => this.WhenSourceChanges(callback);

        /// <summary>
        /// The overload is chosen by the argument: an Action becomes the change callback, and a
        /// Func becomes the source converter.
        /// </summary>
        public Binding3<TSource, TTarget> Then(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> Then(Func<TSource, TTarget> convert) => this.ConvertSourceToTarget(convert);

        public Binding3<TSource, TTarget> WithCallback(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> ChangeProperty(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> ChangeTarget(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> BindAction(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> Do(Action callback) => this.WhenSourceChanges(callback);

        public Binding3<TSource, TTarget> OnTrigger(Action callback) => this.WhenSourceChanges(callback);

        /// <summary>
        /// The TEventArgs type argument of these aliases is never used. Only the event name
        /// matters.
        /// </summary>
        public Binding3<TSource, TTarget> ObserveSourceEvent(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> ObserveSourceEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> ObserveTargetEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> UpdateTargetTrigger(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> UpdateSourceOn<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> UpdateSourceByEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> UpdateOn<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> UpdateOnEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> ObserveEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> ObservesProperty<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> SourceEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> SetValueOnEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> Event<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> For<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> ForEvent<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> WithEventArg<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        public Binding3<TSource, TTarget> AddBinding<TEventArgs>(string eventName) => this.ObserveEvent(eventName);

        /// <summary>
        /// An event that neither owner has (a hidden name among them) leaves the binding as it is.
        /// </summary>
        public Binding3<TSource, TTarget> ObserveEvent(string eventName)
        {
            // The source owner is tried first, and an event found there re-reads the source as a
            // property change would. Only if it has no such event is the target's owner tried, and
            // that event writes the target back to the source in any mode, not only two-way. Each
            // call adds another handler, so naming the same event twice runs the update twice.
            if (!HookEvent(this.sourceBody, eventName, this.OnSourceChanged))
            {
                HookEvent(this.targetBody, eventName, this.OnTargetChanged);
            }

            return this;
        }

        /// <summary>
        /// A two-way binding to a view's Text or Checked (a view is not observable) follows the view's own change
        /// event, TextChanged or CheckedChange, as the binding library does when no event is named.
        /// </summary>
        private void ObserveDefaultTargetEvent()
        {
            // Applies only in two-way mode, to a member named Text or Checked whose owner's static
            // type is not observable. For example, () => editText.Text hooks TextChanged. An
            // observable owner is already covered by Subscribe.
            if (this.mode == ListStyle.Fourth && this.targetBody is MemberExpression { Member.Name: "Text" or "Checked" } member
                && member.Expression != null && !typeof(System.ComponentModel.INotifyPropertyChanged).IsAssignableFrom(member.Expression.Type))
            {
                HookEvent(this.targetBody, member.Member.Name == "Text" ? "TextChanged" : "CheckedChange", this.OnTargetChanged);
            }
        }

        private static bool HookEvent(Expression body, string eventName, Action onRaised)
        {
            // Conversion wrappers are stripped so that the member under them is reached.
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            // A static member has no owner instance to find an event on.
            if (body is not MemberExpression member || member.Expression == null)
            {
                return false;
            }

            object owner;
            try
            {
                owner = Evaluate(member.Expression);
            }
            catch (TargetInvocationException)
            {
                return false;
            }

            // The lookup uses the runtime type, so events declared by subclasses are found. A null
            // owner returns false.
            EventInfo info = owner?.GetType().GetEvent(eventName);
            if (info == null)
            {
                return false;
            }

            Type handlerType = info.EventHandlerType;
            // The parameters copy the delegate's Invoke signature. For example,
            // EventHandler<TextChangedEventArgs> gives (object sender, TextChangedEventArgs e),
            // and the compiled handler ignores both and calls onRaised.
            ParameterExpression[] arguments = Array.ConvertAll(handlerType.GetMethod(nameof(Action.Invoke)).GetParameters(), p => Expression.Parameter(p.ParameterType, p.Name));
            info.AddEventHandler(owner, Expression.Lambda(handlerType, Expression.Invoke(Expression.Constant(onRaised)), arguments).Compile());
            return true;
        }
    }
}

/*
 * Factory methods for bindings and for commands wired to view events. Every binding overload ends
 * in one of the two SetBinding forms: one with a target member, one with the source only.
 * SetCommand finds the view's event by reflection and compiles a handler of the event's delegate
 * type. The view's Enabled state then follows the command's CanExecute for that parameter.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.Views;

namespace App.Claims
{
    /// <summary>
    /// Creates the running program's bindings (<see cref="Binding3{TSource, TTarget}"/>) between an owner's
    /// properties, and wires view events to commands.
    /// </summary>
    public static partial class BindingFactory
    {
        /// <summary>
        /// The target expression holds its own owner, so the target may sit on a different object
        /// from the source.
        /// </summary>
        public static Binding3<TSource, TTarget> SetBinding<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => new Binding3<TSource, TTarget>(source, sourceExpression, source, targetExpression, mode, fallbackValue, targetNullValue);

        /// <summary>
        /// With no target, the binding tracks the source only and serves Value, the change callback
        /// and ValueChanged.
        /// </summary>
        public static Binding3<TSource, TSource> SetBinding<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => new Binding3<TSource, TSource>(source, sourceExpression, null, null, mode, fallbackValue, targetNullValue);

        /// <summary>
        /// This method and the other named overloads down to CreateSourceBinding forward unchanged
        /// to the two SetBinding forms.
        /// </summary>
        public static Binding3<TSource, TTarget> Create<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TSource> Create<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TTarget> CreateBinding<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TSource> CreateBinding<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TTarget> Bind<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TTarget> Set<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TTarget> CreateBindingPair<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TTarget> CreatePropertyBinding<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TTarget> CreateWithTarget<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TSource> BindSource<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TSource> CreateSourceBinding<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        /// <summary>
        /// Wires the Click event with a null parameter.
        /// </summary>
        public static void SetCommand(this View view, ICommand command) => SetCommand(view, nameof(View.Click), command);

        /// <summary>
        /// The explicit type argument and the cast select the overload that takes a plain
        /// parameter, not the one that takes a parameter binding.
        /// </summary>
        public static void SetCommand(this View view, string eventName, ICommand command) => SetCommand<object>(view, eventName, command, (object)null);

        public static void BindCommand(View view, ICommand command) => SetCommand(view, command);

        public static void BindCommand(View view, string eventName, ICommand command) => SetCommand(view, eventName, command);

        public static void BindEvent(View view, string eventName, ICommand command) => SetCommand(view, eventName, command);

        public static void BindEventToCommand(View view, string eventName, ICommand command) => SetCommand(view, eventName, command);

        /// <summary>
        /// The description is set before the command is wired.
        /// </summary>
        public static void BindCommandForContentDescription(View view, string contentDescription, ICommand command)
        {
            view.ContentDescription = contentDescription;
            SetCommand(view, command);
        }

        public static void BindEventToAction<T>(View view, string eventName, ICommand command, T parameter) => SetCommand(view, eventName, command, parameter);

        public static void BindLinkToCommand<T>(View view, ICommand command, T parameter) => SetCommand(view, nameof(View.Click), command, parameter);

        /// <summary>
        /// Runs the command with the parameter when the view raises the named event, and keeps the view
        /// enabled only while the command can run.
        /// </summary>
        public static void SetCommand<T>(this View view, string eventName, ICommand command, T parameter)
        {
            // The command must not be null, because CanExecute is called on it whether or not the
            // handler is ever wired.
            EventInfo info = view.GetType().GetEvent(eventName);
            if (info == null)
            {
                // A name the view has no event for (a hidden name's placeholder): the command stays unwired, and the
                // rest of the caller's setup goes on.
                Console.Error.WriteLine($"binding: no event {eventName} on {view.GetType().Name}; command not wired");
                return;
            }

            // CanExecute is checked again when the event fires, because the command's state may
            // have changed since Enabled was last set.
            Action run = () =>
            {
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            };
            Type handlerType = info.EventHandlerType;
            // For View.Click the delegate is EventHandler, so the compiled handler takes (object
            // sender, EventArgs e) and ignores both.
            ParameterExpression[] arguments = Array.ConvertAll(handlerType.GetMethod(nameof(Action.Invoke)).GetParameters(), p => Expression.Parameter(p.ParameterType, p.Name));
            info.AddEventHandler(view, Expression.Lambda(handlerType, Expression.Invoke(Expression.Constant(run)), arguments).Compile());
            // Sets the starting state. The subscription below then updates Enabled on every later
            // CanExecuteChanged of the command.
            view.Enabled = command.CanExecute(parameter);
            command.CanExecuteChanged += (sender, args) => view.Enabled = command.CanExecute(parameter);
        }
    }
}

/*
 * Shorter and renamed forms of the binding and command calls, plus factories for adapters.
 * Overloads without fallback or null values pass default(TSource) for both, so a broken path or a
 * null result reads as that default. One SetCommand form reads its parameter from a binding at the
 * moment the event fires. The adapter factories only fill in the properties of new adapter
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    /// <summary>
    /// The forms of the binding calls that the app's files make with fewer arguments or under other names.
    /// </summary>
    public static partial class BindingFactory
    {
        /// <summary>
        /// An extension on any object. For example, with an int source both defaults are 0, and
        /// with a reference type both are null.
        /// </summary>
        public static Binding3<TSource, TTarget> SetBinding<TSource, TTarget>(this object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode)
            => SetBinding(source, sourceExpression, targetExpression, mode, default, default);

        public static Binding3<TSource, TTarget> CreateBinding<TSource, TTarget>(object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode)
            => SetBinding(source, sourceExpression, targetExpression, mode, default, default);

        public static Binding3<TSource, TSource> Bind<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        /// <summary>
        /// Source-only binding with default values; it has no target to write.
        /// </summary>
        public static Binding3<TSource, TSource> CreateSourceBinding<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode)
            => SetBinding(source, sourceExpression, mode, default, default);

        public static Binding3<TSource, TSource> CreateSingleBinding<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TSource> CreatePropertyBinding<TSource>(object source, Expression<Func<TSource>> sourceExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, mode, fallbackValue, targetNullValue);

        public static Binding3<TSource, TTarget> CreateBindingSet<TSource, TTarget>(this object source, Expression<Func<TSource>> sourceExpression, Expression<Func<TTarget>> targetExpression, ListStyle mode, TSource fallbackValue, TSource targetNullValue)
            => SetBinding(source, sourceExpression, targetExpression, mode, fallbackValue, targetNullValue);

        public static void SetSearchCommand(View view, ICommand command) => SetCommand(view, command);

        /// <summary>
        /// Runs the command with the binding's current value when the target raises the named event.
        /// </summary>
        public static void SetCommand<T>(object target, string eventName, ICommand command, Binding3<T, T> parameterBinding)
        {
            // Unlike the view overload, a missing event throws here instead of being logged, and
            // Enabled is not touched.
            EventInfo info = target.GetType().GetEvent(eventName)
                ?? throw new ArgumentException($"Event {eventName} not found on {target.GetType().Name}", nameof(eventName));
            Action run = () =>
            {
                // The value is read at each firing, so the command gets the source's current
                // value, or the fallback or null value when the path cannot give one.
                T parameter = parameterBinding.Value;
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            };
            Type handlerType = info.EventHandlerType;
            ParameterExpression[] arguments = Array.ConvertAll(handlerType.GetMethod(nameof(Action.Invoke)).GetParameters(), p => Expression.Parameter(p.ParameterType, p.Name));
            info.AddEventHandler(target, Expression.Lambda(handlerType, Expression.Invoke(Expression.Constant(run)), arguments).Compile());
        }

        /// <summary>
        /// Forwards to the overload that takes a view and a plain parameter.
        /// </summary>
        public static void BindCommand<T>(View view, string eventName, ICommand command, T parameter) => SetCommand(view, eventName, command, parameter);

        /// <summary>
        /// Rows are inflated from a layout resource. The bind delegate receives the holder, the
        /// item and its position.
        /// </summary>
        public static BindingAdapter<TItem, TViewHolder> CreateAdapter<TItem, TViewHolder>(IList<TItem> items, int itemLayout, Action<TViewHolder, TItem, int> bind, Action<int, View, int, View> selected)
            where TViewHolder : RecyclerView.ViewHolder
            => new BindingAdapter<TItem, TViewHolder> { DataSource = items, ItemLayoutResource = itemLayout, BindViewHolderAction = bind, ItemSelectedAction = selected };

        /// <summary>
        /// Rows come from a view holder factory delegate instead of a layout resource.
        /// </summary>
        public static BindingAdapter<TItem, TViewHolder> CreateRecyclerAdapter<TItem, TViewHolder>(IList<TItem> items, Action<TViewHolder, TItem, int> bind, Func<ViewGroup, int, TViewHolder> create, Action<int, View, int, View> selected)
            where TViewHolder : RecyclerView.ViewHolder
            => new BindingAdapter<TItem, TViewHolder> { DataSource = items, BindViewHolderAction = bind, ViewHolderFactory = create, ItemSelectedAction = selected };

        public static BindingAdapter<TItem, TViewHolder> GetRecyclerAdapter<TItem, TViewHolder>(IList<TItem> items, Action<TViewHolder, TItem, int> bind, Func<ViewGroup, int, TViewHolder> create, Action<int, View, int, View> selected)
            where TViewHolder : RecyclerView.ViewHolder
            => CreateRecyclerAdapter(items, bind, create, selected);

        /// <summary>
        /// The closed spinner and its drop-down list each build their views with their own factory.
        /// </summary>
        public static MembersSpinnerAdapter<TItem> CreateSpinnerAdapter<TItem>(IList<TItem> items, Func<int, TItem, View, View> view, Func<int, TItem, View, View> dropDownView)
            => new MembersSpinnerAdapter<TItem> { DataSource = items, ViewFactory = view, DropDownViewFactory = dropDownView };

        public static MembersSpinnerAdapter<TItem> GetSpinnerAdapter<TItem>(IList<TItem> items, Func<int, TItem, View, View> view, Func<int, TItem, View, View> dropDownView)
            => CreateSpinnerAdapter(items, view, dropDownView);

        public static MembersSpinnerAdapter<TItem> CreateAdapter<TItem>(IList<TItem> items, Func<int, TItem, View, View> view, Func<int, TItem, View, View> dropDownView)
            => CreateSpinnerAdapter(items, view, dropDownView);

        /// <summary>
        /// A list of strings whose row views come from a single factory.
        /// </summary>
        public static StringListAdapter GetAdapter(IList<string> items, Func<int, string, View, View> view)
            => new StringListAdapter { Items = items, ViewFactory = view };

        public static StringListAdapter CreateStringListAdapter(IList<string> items, Func<int, string, View, View> view) => GetAdapter(items, view);
    }
}

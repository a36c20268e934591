using System.Linq.Expressions;

#pragma warning disable SA1629 // Tracked tech Debt

namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Android.Content;
    using Android.Views;
    using Android.Widget;
    using AndroidX.RecyclerView.Widget;

    /// <summary>
    /// The binding extensions.
    /// </summary>
    public static class BindingExtensions
    {
        /// <summary>
        /// The Register OneWay Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="object"/>.</param>
        /// <param name="getter">The getter expression <see cref="Expression{TDelegate}"/>.</param>
        /// <param name="mode">The binding mode <see cref="ListStyle"/>.</param>
        /// <param name="dataContext">The data context.</param>
        /// <param name="previousDataContext">The previous data context.</param>
        /// <typeparam name="TGetter">The type of getter value.</typeparam>
        /// <returns>The binding information <see cref="Binding{TGetter,TSetter}"/>.</returns>
        public static Binding3<TGetter, TGetter> BindProperty<TGetter>(
            this object @this,
            Expression<Func<TGetter>> getter,
            ListStyle mode = ListStyle.First,
            TGetter dataContext = default,
            TGetter previousDataContext = default)
        {
            // Getter and setter share one type, and no setter expression is passed, so this builds
            // a one-way binding.
            return new Binding3<TGetter, TGetter>(@this, getter, null, null, mode, dataContext, previousDataContext);
        }

        public static Binding<TGetter, TGetter> SetBinding<TGetter>(this object @this, Expression<Func<TGetter>> getter, ListStyle mode = ListStyle.First, TGetter dataContext = default, TGetter previousDataContext = default)
            => new Binding<TGetter, TGetter>(@this, getter, mode: mode, fallbackValue: dataContext, targetNullValue: previousDataContext);

        public static Binding<TGetter, TSetter> SetBinding<TGetter, TSetter>(this object @this, Expression<Func<TGetter>> getter, Expression<Func<TSetter>> setter, ListStyle mode = ListStyle.First, TGetter dataContext = default, TGetter previousDataContext = default)
            => new Binding<TGetter, TSetter>(@this, getter, null, setter, mode, dataContext, previousDataContext);

        public static Binding<TGetter, TGetter> SetSourceBinding<TGetter>(this object @this, Expression<Func<TGetter>> getter, ListStyle mode, TGetter dataContext, TGetter previousDataContext)
            => @this.SetBinding(getter, mode, dataContext, previousDataContext);

        public static Binding<TGetter, TSetter> CreateBinding<TGetter, TSetter>(this object @this, Expression<Func<TGetter>> getter, Expression<Func<TSetter>> setter, ListStyle mode)
            => BindingExtensions.SetBinding(@this, getter, setter, mode);

        /// <summary>
        /// The Register OneWay Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="object"/>.</param>
        /// <param name="getter">The getter expression <see cref="Expression{TDelegate}"/>.</param>
        /// <param name="setter">The setter expression <see cref="Expression"/>.</param>
        /// <param name="mode">The binding mode <see cref="ListStyle"/>.</param>
        /// <param name="dataContext">The data context.</param>
        /// <param name="previousDataContext">The previous data context.</param>
        /// <typeparam name="TGetter">The type of binding getter.</typeparam>
        /// <typeparam name="TSetter">The type of binding setter.</typeparam>
        /// <returns>The binding information <see cref="Binding{TGetter,TSetter}"/>.</returns>
        public static Binding3<TGetter, TSetter> BindPropertyPair<TGetter, TSetter>(
            this object @this,
            Expression<Func<TGetter>> getter,
            Expression<Func<TSetter>> setter = null,
            ListStyle mode = ListStyle.First,
            TGetter dataContext = default,
            TGetter previousDataContext = default)
        {
            // The setter may be null, in which case this also acts as a one-way binding with
            // distinct getter and setter types.
            return new Binding3<TGetter, TSetter>(
                @this,
                getter,
                null,
                setter,
                mode,
                dataContext,
                previousDataContext);
        }

        /// <summary>
        /// Activate collection binding for <see cref="IList{T}"/> wit default layout renderer.
        /// </summary>
        /// <param name="this">The collection reference <see cref="IList{T}"/>.</param>
        /// <param name="generate">The function to generate the rendered <see cref="View"/> for each item.</param>
        /// <param name="regenerate">The function to regenerate the rendered <see cref="View"/> for each item.</param>
        /// <typeparam name="TItem">The type of collection item.</typeparam>
        /// <returns>The initiated collection binding information <see cref="ManagedList{TItem}"/>.</returns>
        public static ManagedList<TItem> BindItemsList<TItem>(this IList<TItem> @this,
            Func<int, TItem, View, View> generate, Func<int, TItem, View, View> regenerate)
        {
            // The list is stored by reference rather than copied, so later changes to it are seen
            // by the returned ManagedList.
            return new ManagedList<TItem>
            {
                Collection = @this,
                Generator = generate,
                Regeneration = regenerate
            };
        }

        /// <summary>
        /// Activate collection binding for <see cref="ObservableCollection{T}"/> wit default layout renderer.
        /// </summary>
        /// <param name="this">The collection reference <see cref="ObservableCollection{T}"/>.</param>
        /// <param name="generate">The function to generate the rendered <see cref="View"/> for each item.</param>
        /// <param name="regenerate">The function to regenerate the rendered <see cref="View"/> for each item.</param>
        /// <typeparam name="TItem">The type of collection item.</typeparam>
        /// <returns>The initiated collection binding information <see cref="ManagedList{TItem}"/>.</returns>
        public static ManagedList<TItem> BindItemsObservable<TItem>(this ObservableCollection<TItem> @this,
            Func<int, TItem, View, View> generate, Func<int, TItem, View, View> regenerate)
        {
            // This matches the IList overload, but keeps the ObservableCollection as the
            // collection so its change events are available to ManagedList.
            return new ManagedList<TItem>
            {
                Collection = @this,
                Generator = generate,
                Regeneration = regenerate
            };
        }

        /// <summary>
        /// Activate collection binding for <see cref="IList{T}"/> with default layout renderer.
        /// </summary>
        /// <param name="this">The collection reference <see cref="IList{T}"/>.</param>
        /// <param name="generate">The function to generate the rendered <see cref="View"/> for each item.</param>
        /// <returns>The initiated collection binding information <see cref="SpinnerAdapter"/>.</returns>
        public static SpinnerAdapter BindStringItems(this IList<string> @this,
            Func<int, string, View, View> generate)
        {
            // The items list is stored by reference, and generate builds each row's view from its
            // position and string.
            return new SpinnerAdapter
            {
                ViewFactory = generate,
                Items = @this
            };
        }

        /// <summary>
        /// The Activate Recycler View Collection Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="IList{T}"/>.</param>
        /// <param name="generate">The Recycler View Binding Expression <see cref="Action{T1,T2,T3}"/>.</param>
        /// <param name="selector">The Selector <see cref="Func{T1,T2,T3}"/>.</param>
        /// <param name="select">The Resource Selector <see cref="Action{T1,T2,T3,T4}"/>.</param>
        /// <typeparam name="TItem">The Type of binding item.</typeparam>
        /// <typeparam name="TViewHolder">The Type of view holder.</typeparam>
        /// <returns>The binding information <see cref="BindingRecyclerAdapter{TItem,TViewHolder}"/>.</returns>
        public static BindingRecyclerAdapter<TItem, TViewHolder> BindRecyclerView<TItem, TViewHolder>(
            this IList<TItem> @this,
            Action<TViewHolder, TItem, int> generate,
            Func<ViewGroup, int, TViewHolder> selector,
            Action<int, View, int, View> select = null)
            where TItem : class
            where TViewHolder : RecyclerView.ViewHolder
        {
            // Here the selector creates the view holders, so no Resource is set; select is
            // optional and may stay null.
            return new BindingRecyclerAdapter<TItem, TViewHolder>
            {
                DataSource = @this,
                Generator = generate,
                Selector = selector,
                Selection = select
            };
        }

        /// <summary>
        /// The Activate Recycler View Collection Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="IList{T}"/>.</param>
        /// <param name="resource">The Resource Selector <see cref="int"/>.</param>
        /// <param name="generate">The Recycler View Binding Expression <see cref="Action{T1,T2,T3}"/>.</param>
        /// <param name="select">The Library Resource Selector <see cref="Action{T1,T2,T3,T4}"/>.</param>
        /// <typeparam name="TItem">The type of binding data.</typeparam>
        /// <typeparam name="TViewHolder">The type of view holder.</typeparam>
        /// <returns>The binding information <see cref="BindingRecyclerAdapter{TItem,TViewHolder}"/>.</returns>
        public static BindingRecyclerAdapter<TItem, TViewHolder> BindRecyclerViewWithCount<TItem, TViewHolder>(
            this IList<TItem> @this,
            int resource,
            Action<TViewHolder, TItem, int> generate,
            Action<int, View, int, View> select = null)
            where TItem : class
            where TViewHolder : RecyclerView.ViewHolder
        {
            // Here no Selector is given; the adapter is set up only from the layout resource id.
            return new BindingRecyclerAdapter<TItem, TViewHolder>
            {
                ItemLayoutResource = resource,
                DataSource = @this,
                Generator = generate,
                Selection = select
            };
        }

        /// <summary>
        /// The Activate Enhanced Recycler View Collection Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="IList{T}"/>.</param>
        /// <param name="generate">The Recycler View Binding Expression <see cref="Action{T1,T2,T3}"/>.</param>
        /// <param name="selector">The Selector <see cref="Func{T1,T2,T3}"/>.</param>
        /// <param name="select">The Resource Selector <see cref="Action{T1,T2,T3,T4}"/>.</param>
        /// <typeparam name="TItem">The type of list item.</typeparam>
        /// <typeparam name="TViewHolder">The type of view holder.</typeparam>
        /// <returns>The binding information <see cref="SelectableAdapter{TItem,TViewHolder}"/>.</returns>
        public static SelectableAdapter<TItem, TViewHolder> BindRecyclerViewTemplate<TItem, TViewHolder>(
            this IList<TItem> @this,
            Action<TViewHolder, TItem, int> generate,
            Func<ViewGroup, int, TViewHolder> selector,
            Action<int, View, int, View> select = null)
            where TItem : class
            where TViewHolder : CartItemViewHolder
        {
            // The view holder type must derive from CartItemViewHolder; a selector supplies the
            // holders instead of a resource id.
            return new SelectableAdapter<TItem, TViewHolder>
            {
                DataSource = @this,
                Generator = generate,
                Selector = selector,
                Selection = select
            };
        }

        /// <summary>
        /// The Activate Enhanced Recycler View Collection Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="IList{T}"/>.</param>
        /// <param name="generate">The Recycler View Binding Expression <see cref="Action{T1,T2,T3}"/>.</param>
        /// <param name="resource">The Resource Selector <see cref="int"/>.</param>
        /// <param name="select">The Library Resource Selector <see cref="Action{T1,T2,T3,T4}"/>.</param>
        /// <typeparam name="TItem">The type of binding data.</typeparam>
        /// <returns>The binding information <see cref="SelectableAdapter{TItem,TViewHolder}"/>.</returns>
        public static SelectableAdapter<TItem, CartItemViewHolder> BindRecyclerViewCount<TItem>(
            this IList<TItem> @this,
            Action<ChoiceViewHolder, TItem, int> generate,
            int resource,
            Action<int, View, int, View> select = null)
            where TItem : class
            => new SelectableAdapter<TItem, CartItemViewHolder>
            {
                // The generator takes a ChoiceViewHolder while the adapter is typed on
                // CartItemViewHolder, and holders come from the resource id.
                DataSource = @this,
                Generator = generate,
                ItemLayoutResource = resource,
                Selection = select
            };

        /// <summary>
        /// The Activate Enhanced Recycler View Collection Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="IList{T}"/>.</param>
        /// <param name="generate">The Recycler View Binding Expression <see cref="Action{T1,T2,T3}"/>.</param>
        /// <param name="resource">The Resource Selector.</param>
        /// <param name="ancillaryEventResource1">The Ancillary Event Resource 1 <see cref="int"/>.</param>
        /// <param name="ancillaryEventResource2">The Ancillary Event Resource 2 <see cref="int"/>.</param>
        /// <param name="position">The Position <see cref="int"/>.</param>
        /// <param name="select">The Selector Library Resource <see cref="Action{T1,T2,T3,T4}"/>.</param>
        /// <typeparam name="TItem">The type of list item.</typeparam>
        /// <returns>The binding information <see cref="SelectableAdapter{TItem,TViewHolder}"/>.</returns>
        public static SelectableAdapter<TItem, CartItemViewHolder> BindRecyclerViewLayouts<TItem>(this IList<TItem> @this,
            Action<ChoiceViewHolder, TItem, int> generate, int resource, int ancillaryEventResource1, int ancillaryEventResource2, int position, Action<int, View, int, View> select = null)
            where TItem : class
        {
            // Only DataSource, Generator, Resource and Selection are set on the adapter that this
            // returns.
            return new SelectableAdapter<TItem, CartItemViewHolder>
            {
                DataSource = @this,
                Generator = generate,
                ItemLayoutResource = resource,
                Selection = select
            };
        }

        /// <summary>
        /// The Activate Collection Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="IList{T}"/>.</param>
        /// <param name="generate">The Recycler View Binding Expression <see cref="Action{T1,T2,T3}"/>.</param>
        /// <param name="resource">The Resource Selector <see cref="int"/>.</param>
        /// <param name="select">The Resource Selector <see cref="Action{T1,T2,T3,T4}"/>.</param>
        /// <typeparam name="TItem">The type of list item.</typeparam>
        /// <returns>The binding information <see cref="CollectionAdapter{TItem,TViewHolder}"/>.</returns>
        public static CollectionAdapter<TItem, CartItemViewHolder> BindRecyclerViewSimple<TItem>(this IList<TItem> @this,
            Action<ChoiceViewHolder, TItem, int> generate, int resource, Action<int, View, int, View> select = null)
            where TItem : class
        {
            // This is a CollectionAdapter, not a SelectableAdapter; otherwise it is set up the
            // same way as BindRecyclerViewCount.
            return new CollectionAdapter<TItem, CartItemViewHolder>
            {
                DataSource = @this,
                Generator = generate,
                ItemLayoutResource = resource,
                Selection = select
            };
        }

        /// <summary>
        /// The Activate Collection Binding.
        /// </summary>
        /// <param name="this">The sender <see cref="IList{T}"/>.</param>
        /// <param name="selector">The Selector <see cref="Func{T1,T2,T3}"/>.</param>
        /// <param name="generate">The Recycler View Binding Expression <see cref="Action{T1,T2,T3}"/>.</param>
        /// <param name="select">The Resource Selector <see cref="Action{T1,T2,T3,T4}"/>.</param>
        /// <typeparam name="TItem">The type of list item.</typeparam>
        /// <returns>The binding information <see cref="CollectionAdapter{TItem,TViewHolder}"/>.</returns>
        public static CollectionAdapter<TItem, CartItemViewHolder> BindRecyclerViewFactory<TItem>(
            this IList<TItem> @this,
            Func<ViewGroup, int, CartItemViewHolder> selector,
            Action<ChoiceViewHolder, TItem, int> generate,
            Action<int, View, int, View> select = null)
            where TItem : class
            => new CollectionAdapter<TItem, CartItemViewHolder>
            {
                // Holders come from the selector, and no Resource is set.
                DataSource = @this,
                Selector = selector,
                Generator = generate,
                Selection = select
            };
    }
}

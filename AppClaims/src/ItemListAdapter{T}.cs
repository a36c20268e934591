namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.Content;
    using AndroidX.RecyclerView.Widget;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Droid;
    using static Android.Views.ViewStates;

    /// <summary>
    /// Base <see cref="RecyclerView.Adapter"/> holding a list of benefits items, with a spacer between each item.
    /// </summary>
    public abstract class ItemListAdapter<TBaseBenefitsViewModel> : BindingAdapter<ServiceBenefit, ItemViewHolder2>
        where TBaseBenefitsViewModel : IBenefitsViewModel
    {
        /// <summary>
        /// The icon loader is resolved from the container when the field initializer runs, not on
        /// first use. Only the date formatter below defers resolution until its Value is read.
        /// </summary>
        private readonly Lazy<IIconLoader> imageLoaderService = new Lazy<IIconLoader>(ContainerBootstrap.Container.Resolve<IIconLoader>());
        private readonly Lazy<IDateFormatter> dateFormatterService = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());

        /// <summary>
        /// The context is held weakly so that a cached adapter does not keep an activity alive.
        /// GetColor and GetString fall back to the application context when this reference has been
        /// cleared.
        /// </summary>
        private WeakReference<Context> contextRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemListAdapter{TBaseBenefitsViewModel}"/> class.
        /// </summary>
        /// <param name="bind">The binding context to apply to the adapter.</param>
        protected ItemListAdapter(TBaseBenefitsViewModel bind)
        {
            this.Source = bind;
            this.Initialize(bind.Items);

            this.ViewHolderFactory = this.OnCreateItemViewHolder;
            this.BindViewHolderAction = this.OnBindItemViewHolder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemListAdapter{TBaseBenefitsViewModel}"/> class.
        /// Specialized constructor for use only by subclasses.
        /// </summary>
        /// <param name="block">The block or pointer value to use with this instance of the class.</param>
        /// <param name="ownership">Represents whether to handle JNI or XAMarin.Android object ownership.</param>
        protected ItemListAdapter(nint block, JniHandleOwnership ownership)
            : base(block, ownership)
        {
        }

        /// <summary>
        /// The type of the list item.
        /// </summary>
        protected enum ItemKind
        {
            /// <summary>
            /// A limited benefit shown with its progress.
            /// </summary>
            None = 0,

            /// <summary>
            /// The spacer between two items.
            /// </summary>
            Standard = 1,

            /// <summary>
            /// An unlimited benefit.
            /// </summary>
            Unlimited = 2,

            /// <summary>
            /// A benefit whose limit is suppressed, or an item that could not be found.
            /// </summary>
            Missing = 3,

            /// <summary>
            /// An item of the accident service limit kind.
            /// </summary>
            Accident = 4,

            /// <summary>
            /// An item without a service limit kind.
            /// </summary>
            Restricted = 5,
        }

        /// <summary>
        /// Gets the view model instance as a benefits view model asset.
        /// </summary>
        protected TBaseBenefitsViewModel? Source { get; }

        /// <summary>
        /// Returns the total number of list items to display.
        /// </summary>
        /// <returns>Item count in this list.</returns>
        public override int ItemCount
        {
            // Each benefit takes an even row and a spacer takes every odd row, so the count is one
            // spacer short of doubling. For example, 3 benefits give 5 rows: item, spacer, item,
            // spacer, item. An empty or missing list gives 0 rows, which avoids the -1 that 0 * 2
            // - 1 would produce.
            get { return this.Source?.Items == null || this.Source.Items.Count == 0 ? 0 : this.Source.Items.Count * 2 - 1; }
        }

        /// <summary>
        /// Gets the layout type at the supplied index.
        /// </summary>
        /// <param name="position">Position to return list item type for.</param>
        /// <returns>The index of the selected item.</returns>
        public override int GetItemViewType(int position)
        {
            // Even rows map back to the benefit at position / 2 (row 4 is benefit 2). Odd rows are
            // always reported as Standard, which OnCreateItemViewHolder inflates as the spacer
            // layout.
            return (position % 2 == 0) ? (int)this.GetItemKind(position / 2) : (int)ItemKind.Standard;
        }

        /// <summary>
        /// Handles binding of item data to it's view.
        /// </summary>
        /// <param name="holder">ViewHolder which corresponds to the item position.</param>
        /// <param name="position">Position to get item for.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Spacer rows have no data item, so they are never bound. Passing an odd row on would
            // point the base binder at the wrong benefit.
            if (position % 2 == 1)
            {
                return;
            }

            // The base binder indexes the data source directly, so the row position has to be
            // halved first. Row 6 binds benefit 3.
            int actualPosition = position / 2;
            base.OnBindViewHolder(holder, actualPosition);
        }

        /// <summary>
        /// Removes the event handlers that were attached to the view holder so that it can be collected.
        /// </summary>
        /// <param name="holder">The view holder being disposed.</param>
        protected override void OnViewHolderDisposing(RecyclerView.ViewHolder holder)
        {
            base.OnViewHolderDisposing(holder);

            // The menu handler is detached only from non-spacer rows, matching where
            // OnCreateItemViewHolder could have attached it.
            if (holder.ItemViewType != (int)ItemKind.Standard
                && holder.ItemView.FindViewById<ImageButton>(Resource.Id.benefitItemMenuButton) is { } menuButton)
            {
                menuButton.Click -= this.OnPopupMenuShown;
            }

            // Clickable spans hold the adapter's callback. They are cleared on Accident rows,
            // whose layout includes the pool extras title that carries these spans.
            if (holder.ItemViewType == (int)ItemKind.Accident
                && holder.ItemView.FindViewById<TextView>(Resource.Id.benefitItemPoolExtrasTitleTextView) is { } poolExtrasTitleLabel)
            {
                TextSpanExtensions.ClearClickableSpans(poolExtrasTitleLabel);
            }

            if (holder is ItemViewHolder2 itemViewHolder)
            {
                // Clearing the click delegate drops the holder's reference back to this adapter.
                itemViewHolder.ItemClick = null;
            }
        }

        /// <summary>
        /// Creates a new <see cref="ItemViewHolder2"/> for the provided <paramref name="parent"/>.
        /// </summary>
        /// <param name="parent">Parent <see cref="ViewGroup"/> to create this view holder inside.</param>
        /// <param name="viewType">The type of view to create for this view holder.</param>
        /// <returns>A new <see cref="ItemViewHolder2"/> instance.</returns>
        protected virtual ItemViewHolder2 OnCreateItemViewHolder(ViewGroup parent, int viewType)
        {
            // The context is cached only on first use or after the earlier one has been collected.
            // A live reference is kept even if a different parent is passed in later.
            if (this.contextRef == null || this.contextRef.TryGetTarget(out var _) == false)
            {
                if (parent.Context != null)
                {
                    this.contextRef = new WeakReference<Context>(parent.Context);
                }
            }

            var inflater = LayoutInflater.From(parent.Context);
            var enumType = (ItemKind)viewType;

            // Any value outside the named kinds, including Standard, falls through to the spacer
            // layout. This is what makes odd rows render as spacers.
            View? view = enumType switch
            {
                ItemKind.None => inflater?.Inflate(Resource.Layout.benefit_item_progress, parent, false),
                ItemKind.Unlimited => inflater?.Inflate(Resource.Layout.benefit_item_pool_unlimited, parent, false),
                ItemKind.Missing => inflater?.Inflate(Resource.Layout.benefit_item_normal, parent, false),
                ItemKind.Accident => inflater?.Inflate(Resource.Layout.benefit_item_pool, parent, false),
                ItemKind.Restricted => inflater?.Inflate(Resource.Layout.benefit_item_category, parent, false),
                _ => inflater?.Inflate(Resource.Layout.benefit_item_spacer, parent, false),
            };

            // Only layouts that contain the indicator view get their segments set up here. The
            // spacer layout is skipped by this lookup.
            if (view?.FindViewById<MultiSegmentCircleView>(Resource.Id.benefitItemIndicatorView) is { } indicatorView)
            {
                this.ConfigureProgressBar(indicatorView, enumType);
            }

            // This handler must be removed in OnViewHolderDisposing, or the adapter and button
            // keep references to each other. The click reads button.Tag as the list index, which
            // is set when the item is bound.
            if (view?.FindViewById<ImageButton>(Resource.Id.benefitItemMenuButton) is { } menuButton)
            {
                menuButton.Click += this.OnPopupMenuShown;
            }

            var holder = new ItemViewHolder2(view);
            // Spacers and Accident rows get no row click, so tapping them never navigates.
            // Accident rows are bound with their own clickable link text instead.
            if (enumType != ItemKind.Standard)
            {
                if (enumType != ItemKind.Accident)
                {
                    holder.ItemClick = this.OnBindItemViewHolder;
                }
            }

            return holder;
        }

        /// <summary>
        /// Adds the progress segments to the provided <paramref name="indicatorView"/>, colored for the provided <paramref name="type"/>.
        /// </summary>
        /// <param name="indicatorView">The progress circle to style.</param>
        /// <param name="type">The type of <see cref="ItemKind"/> in this cell.</param>
        protected void ConfigureProgressBar(MultiSegmentCircleView indicatorView, ItemKind type = ItemKind.None)
        {
            // A view that already has two segments was set up on an earlier call. Returning early
            // stops segments piling up when this is called more than once on the same view.
            if (indicatorView == null || indicatorView.SegmentCount == 2)
            {
                return;
            }

            indicatorView.Direction = TextAlignment.Start;

            var backgroundColor = type switch
            {
                ItemKind.Accident => Resource.Color.t8,
                ItemKind.Restricted => Resource.Color.g1,
                _ => Resource.Color.p1,
            };

            // The first segment is a full-value background in the kind's colour. The second starts
            // empty in p2 and is filled later by SetSegmentValues.
            indicatorView.AddSegmentFromResource(1f, backgroundColor);
            indicatorView.AddSegmentFromResource(0f, Resource.Color.p2);
        }

        /// <summary>
        /// Gets the <see cref="ItemKind"/> type of the item at the provided <paramref name="position"/> given.
        /// </summary>
        /// <param name="position">Item index to get the item type of.</param>
        /// <returns>The item type of the item at the given index.</returns>
        /// <remarks>
        /// The item type determines how the view holder is instantiated and bound.
        /// </remarks>
        protected ItemKind GetItemKind(int position)
        {
            // ElementAtOrDefault gives null for an out-of-range index instead of throwing, so the
            // result comes back as Missing.
            var item = this.Source?.Items.ElementAtOrDefault(position);
            if (item == null)
            {
                return ItemKind.Missing;
            }

            var serviceType = item.ServiceLimitType;

            // The order of these checks decides the kind. The service limit type is checked before
            // the unlimited flag, so an unlimited Accident item still counts as Accident.
            if (serviceType == ServiceLimitKind.None)
            {
                return ItemKind.Restricted;
            }

            if (serviceType == ServiceLimitKind.Accident)
            {
                return ItemKind.Accident;
            }

            if (item.IsUnlimited == false)
            {
                // A limited item whose limit is suppressed shares the Missing layout and is bound
                // by BindBinaryLayout.
                return item.ShouldSuppressLimit == false ? ItemKind.None : ItemKind.Missing;
            }

            return ItemKind.Unlimited;
        }

        /// <summary>
        /// Handles the <see cref="ImageButton.Click"/> event and shows the menu popup associated with the icon button instance.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void OnPopupMenuShown(object? sender, EventArgs e)
        {
            if (sender is ImageButton button)
            {
                // The popup is anchored using the current activity rather than the cached context.
                var context = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                // The tag holds an index into Source.Items, which is the data index and not a row
                // position. The cast throws if the tag is null.
                var position = (int)button.Tag;
                var popupMenu = new AndroidX.AppCompat.Widget.PopupMenu(context, button);
                popupMenu.MenuInflater.Inflate(Resource.Menu.menu_benefits_popup, popupMenu.Menu);
                var menu = popupMenu.Menu;

                // The index was captured at bind time. It is read against the current list, so a
                // list changed since binding can give a different item.
                var item = this.Source!.Items[position];
                if (item == null)
                {
                    return;
                }

                // When an item has no menu entries, the popup is built but never shown.
                if (item.ServiceMenu.Any() == false)
                {
                    return;
                }

                menu?.FindItem(Resource.Id.benefitsMenuPopup_howBalanceWorks)
                    ?.SetVisible(item.ServiceMenu.Contains(ServiceMenuItem.HowBalanceWorksSupported));

                menu?.FindItem(Resource.Id.benefitsMenuPopup_benefitsGuide)
                    ?.SetVisible(item.ServiceMenu.Contains(ServiceMenuItem.BenefitsGuideSupported));

                var extensions = new ClaimMenuItemClickListener2(this.Source, item.ExtrasTitle);
                popupMenu.SetOnMenuItemClickListener(extensions);

                popupMenu.Show();
            }
        }

        /// <summary>
        /// Creates and assigns a list of data to the adapter.
        /// </summary>
        /// <param name="items">Items to assign as a new data source.</param>
        private void Initialize(ObservableCollection<ServiceBenefit> items) => this.DataSource = items;

        /// <summary>
        /// Handles the item click events for this view.
        /// </summary>
        /// <param name="position">Position of the selected item.</param>
        /// <param name="_">Instance of the selected view.</param>
        private void OnBindItemViewHolder(int position, View _)
        {
            // The click delegate is given the row position, so it is halved here to get the
            // benefit index passed to NavigateToChildCommand.
            var selectedPosition = position / 2;
            this.Source?.NavigateToChildCommand.Execute(selectedPosition);
        }

        /// <summary>
        /// Handles actual data binding.
        /// </summary>
        /// <param name="viewHolder">View holder to bind data to.</param>
        /// <param name="item">Data item.</param>
        /// <param name="_">Event argument.</param>
        private void OnBindItemViewHolder(ItemViewHolder2 viewHolder, ServiceBenefit item, int _)
        {
            // Summary and service limit items use their own binders and skip all the shared
            // extras, menu and layout logic below.
            if (item is BenefitSummaryItem summaryItem)
            {
                this.BindSummaryVisuals(summaryItem, viewHolder);
                return;
            }

            if (item is ServiceLimitBenefit serviceLimitBenefit)
            {
                this.BindServiceLimitVisuals(serviceLimitBenefit, viewHolder);
                return;
            }

            var icon = viewHolder.FindView<ImageView>(Resource.Id.benefitItemIconView);
            var poolExpandableTitleTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemTitleTextView);
            var menuButton = viewHolder.FindView<ImageButton>(Resource.Id.benefitItemMenuButton);
            var lastView = viewHolder.FindView<ImageView>(Resource.Id.benefitItemLastView);
            var extras = viewHolder.FindView<LinearLayout>(Resource.Id.benefitItemExtrasLayout);
            var messageTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemPoolExtrasMessageTextView);
            var styleView = viewHolder.FindView<Button>(Resource.Id.benefitStyleView);
            // The style view is always hidden and made non-interactive for the general benefit
            // layout.
            styleView.Clickable = false;
            styleView.Focusable = false;
            styleView.Visibility = Gone;

            // Rows with children show the trailing indicator instead of the menu button, and the
            // two are never visible together.
            lastView.Visibility = item.HasChildren ? Visible : Gone;
            menuButton.Visibility = item.HasChildren ? Gone : Visible;
            var menuIndex = this.Source?.Items?.IndexOf(item);
            menuButton.Tag = menuIndex.HasValue ? (Java.Lang.Object)menuIndex.GetValueOrDefault() : null;

            if (string.IsNullOrEmpty(item.Icon) == false)
            {
                this.imageLoaderService.Value.LoadIconInto(item.Icon, icon);
            }

            poolExpandableTitleTextView.Text = item.ExtrasTitle;

            var entitlementMessage = item.GetEntitlementMessage(this.dateFormatterService.Value);
            var hasServiceAndServiceMessages = string.IsNullOrEmpty(entitlementMessage) == false;
            var serviceType = item.Data.ServiceType;

            if (serviceType == ServiceType.Servicegroup
                && item.Data.Services != null
                && item.Data.Services.Any())
            {
                // For a service group, the entitlement message is hidden if any child service has
                // an AccidentOnly message type. The non-short-circuit & still needs the message to
                // be non-empty.
                hasServiceAndServiceMessages = !item.Data.Services.Any(service => ServiceMessageExtensions.GetServiceMessageType(service) == ServiceMessageType.AccidentOnly) & hasServiceAndServiceMessages;
            }

            // Text and styling are only set when the extras block is shown. A recycled holder
            // keeps its earlier message text while the block is hidden.
            if (hasServiceAndServiceMessages)
            {
                messageTextView.Text = entitlementMessage;
                this.ApplyTitleStyle(item, messageTextView);
            }

            extras.Visibility = hasServiceAndServiceMessages ? Visible : Gone;

            // This order matches GetItemKind, so each binder runs against the layout inflated for
            // that kind.
            if (item.IsUnlimited)
            {
                this.BindUnlimitedLayout(item, viewHolder);
            }
            else if (item.ShouldSuppressLimit == false)
            {
                this.BindProgressLayout(item, viewHolder);
            }
            else
            {
                this.BindBinaryLayout(item, viewHolder);
            }
        }

        /// <summary>
        /// Binds the provided summary <paramref name="item"/> details into the provided <paramref name="viewHolder"/> values.
        /// </summary>
        /// <param name="item">Item to bind details from.</param>
        /// <param name="viewHolder">View resources to bind item details to.</param>
        private void BindSummaryVisuals(BenefitSummaryItem item, ItemViewHolder2 viewHolder)
        {
            if (item == null)
            {
                return;
            }

            var icon = viewHolder.FindView<ImageView>(Resource.Id.benefitItemIconView);
            var remainingTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemLimitTextView);
            var usedTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemUsedValueTextView);
            var progressView = viewHolder.FindView<MultiSegmentCircleView>(Resource.Id.benefitItemIndicatorView);
            var extrasTitleTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemPoolExtrasTitleTextView);

            this.imageLoaderService.Value.LoadIconInto(SupportedItemKind.Item25, icon);
            // Both totals are formatted as spans, so TextFormatted is set rather than Text.
            remainingTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(item.TotalBenefitRemaining);
            usedTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(item.TotalBenefitUsed);
            progressView.SetProgresses(new[] { item.RemainingPercent }, false);

            extrasTitleTextView.Text = string.Format(this.GetString(Resource.String.general_claims_benefit_fraction_title), DisplayExtensions.FormatDecimalSpanned(item.TotalBenefits));
            // Old spans are cleared before new ones are added. Without this, a recycled view could
            // carry stacked links to an earlier callback.
            TextSpanExtensions.ClearClickableSpans(extrasTitleTextView);
            TextSpanExtensions.SetClickableResourceText(extrasTitleTextView, Resource.String.benefits_summary_more_info, Resource.Color.p1, this.OnRemainingCreditToolTipClick);
        }

        /// <summary>
        /// Binds the provided service limit <paramref name="item"/> details into the provided <paramref name="viewHolder"/> values.
        /// </summary>
        /// <param name="item">Item to bind details from.</param>
        /// <param name="viewHolder">View resources to bind item details to.</param>
        private void BindServiceLimitVisuals(ServiceLimitBenefit item, ItemViewHolder2 viewHolder)
        {
            if (item == null || viewHolder == null)
            {
                return;
            }

            var icon = viewHolder.FindView<ImageView>(Resource.Id.benefitItemIconView);
            var titleTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemTitleTextView);
            var limitTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemLimitTextView);
            var waitingPeriodLimitTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemWaitingPeriodLimitTextView);
            var usedTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemUsedValueTextView);
            var progressView = viewHolder.FindView<MultiSegmentCircleView>(Resource.Id.benefitItemIndicatorView);

            if (string.IsNullOrEmpty(item.Icon) == false)
            {
                this.imageLoaderService.Value.LoadIconInto(item.Icon, icon);
            }

            titleTextView.Text = item.ExtrasTitle;
            usedTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(item.TotalBenefitUsed);

            if (item.IsInWaitingPeriod)
            {
                waitingPeriodLimitTextView.Text = this.GetString(Resource.String.general_waiting);
                limitTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(item.TotalBenefits);
                limitTextView.SetTextColor(this.GetColor(Resource.Color.p2));
            }
            else
            {
                waitingPeriodLimitTextView.Text = this.GetString(Resource.String.general_available);
                limitTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(item.TotalBenefitRemaining);
                limitTextView.SetTextColor(this.GetColor(Resource.Color.g1));
            }

            progressView.Direction = TextAlignment.Start;
            // A third segment is added on every bind. Because the indicator view is reused,
            // rebinding the same holder adds more segments each time.
            progressView.AddSegmentFromResource(0f, Resource.Color.g1);
            // Two values are given here, one for remaining and one for waiting, to match the two
            // segments set up in ConfigureProgressBar.
            progressView.SetProgresses(new[] { item.RemainingPercent, item.WaitingPercent }, false);
        }

        /// <summary>
        /// Binds the provided <paramref name="item"/> details into the provided <paramref name="viewHolder"/> values.
        /// </summary>
        /// <param name="item">Item to bind details from.</param>
        /// <param name="viewHolder">View resources to bind item details to.</param>
        private void BindUnlimitedLayout(ServiceBenefit item, ItemViewHolder2 viewHolder)
        {
            if (item is not BenefitBase benefit)
            {
                return;
            }

            var unlimitedUsedLabel = viewHolder.FindView<TextView>(Resource.Id.benefitItemUsedValueTextView);
            var unlimitedWaitingPeriodLabel = viewHolder.FindView<TextView>(Resource.Id.benefitItemUnlimitedLabelTextView);
            var progressView = viewHolder.FindView<MultiSegmentCircleView>(Resource.Id.benefitItemIndicatorView);

            unlimitedUsedLabel.TextFormatted = DisplayExtensions.FormatDecimalSpanned(benefit.TotalBenefitUsed);

            // The ring is either fully in waiting or fully free. A waiting item gives {0, 1} and
            // any other item gives {1, 0}.
            var waitingPeriodPercent = item.IsInWaitingPeriod ? 0 : 1f;
            var remainingPeriodPercent = item.IsInWaitingPeriod ? 1f : 0;
            progressView.SetProgresses(new[] { waitingPeriodPercent, remainingPeriodPercent }, false);

            if (item.IsInWaitingPeriod)
            {
                unlimitedWaitingPeriodLabel.Text = this.GetString(Resource.String.general_waiting);
                unlimitedWaitingPeriodLabel.SetTextColor(this.GetColor(Resource.Color.p2));
            }
            else
            {
                unlimitedWaitingPeriodLabel.Text = this.GetString(Resource.String.general_unlimited);
                unlimitedWaitingPeriodLabel.SetTextColor(this.GetColor(Resource.Color.p1));
            }
        }

        /// <summary>
        /// Binds the provided <paramref name="item"/> details into the provided <paramref name="viewHolder"/> values.
        /// </summary>
        /// <param name="item">Item to bind details from.</param>
        /// <param name="viewHolder">View resources to bind item details to.</param>
        private void BindProgressLayout(ServiceBenefit item, ItemViewHolder2 viewHolder)
        {
            if (item == null || item is not BenefitBase benefit)
            {
                return;
            }

            var limitTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemLimitTextView);
            var waitingPeriodLimitTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemWaitingPeriodLimitTextView);
            var usedValueTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemUsedValueTextView);
            var progressView = viewHolder.FindView<MultiSegmentCircleView>(Resource.Id.benefitItemIndicatorView);

            usedValueTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(benefit.TotalBenefitUsed);

            if (item.IsInWaitingPeriod)
            {
                waitingPeriodLimitTextView.Text = this.GetString(Resource.String.general_waiting);
                limitTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(item.TotalBenefits);
                limitTextView.SetTextColor(this.GetColor(Resource.Color.p2));
            }
            else
            {
                waitingPeriodLimitTextView.Text = this.GetString(Resource.String.general_available);
                limitTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(item.TotalBenefitRemaining);
                limitTextView.SetTextColor(this.GetColor(Resource.Color.p1));
            }

            progressView.SetProgresses(new[] { item.RemainingPercent, item.WaitingPercent }, false);
        }

        /// <summary>
        /// Binds the provided <paramref name="item"/> details into the provided <paramref name="viewHolder"/> values.
        /// </summary>
        /// <param name="item">Item to bind details from.</param>
        /// <param name="viewHolder">View resources to bind item details to.</param>
        private void BindBinaryLayout(ServiceBenefit item, ItemViewHolder2 viewHolder)
        {
            if (item == null || item is not BenefitBase benefit)
            {
                return;
            }

            var usedLimitTextView = viewHolder.FindView<TextView>(Resource.Id.benefitItemUsedValueTextView);
            var progressView = viewHolder.FindView<MultiSegmentCircleView>(Resource.Id.benefitItemIndicatorView);

            usedLimitTextView.TextFormatted = DisplayExtensions.FormatDecimalSpanned(benefit.TotalBenefitUsed);
            // A suppressed limit never shows progress, so the remaining segment is always empty.
            var remainingPercent = 0f;
            progressView.SetProgresses(new[] { remainingPercent }, false);
        }

        /// <summary>
        /// Applies title styling per the API contract data
        /// </summary>
        /// <param name="item">Item to bind details from.</param>
        /// <param name="titleTextView">The title <see cref="TextView"/> view for this item.</param>
        private void ApplyTitleStyle(ServiceBenefit item, TextView titleTextView)
        {
            var remainingCreditMessageList = new List<string>();
            var textColors = new List<Color>();
            // Each coloured phrase is added together with its colour, so the two lists stay the
            // same length and matched by index: the date in p2, then the loyalty bonus in p1.
            if (item.EntitlementMessageDate is { } entitlementMessageDate)
            {
                var messageDateString = this.dateFormatterService.Value.FormatDate(entitlementMessageDate, DateFormat2.Default);
                remainingCreditMessageList.Add(messageDateString);
                textColors.Add(this.GetColor(Resource.Color.p2));
            }

            if (string.IsNullOrEmpty(item.LoyaltyBonus) == false)
            {
                remainingCreditMessageList.Add(item.LoyaltyBonus);
                textColors.Add(this.GetColor(Resource.Color.p1));
            }

            // If neither the date nor the bonus is present, the text is left uncoloured.
            if (remainingCreditMessageList.Any() == false || textColors.Any() == false)
            {
                return;
            }

            TextSpanExtensions.ColorizeWords(titleTextView, remainingCreditMessageList, textColors);
        }

        /// <summary>
        /// Returns a new color object for the provided color by resource id <paramref name="colorResourceId"/> given.
        /// </summary>
        /// <param name="colorResourceId">The color style resource id to return a new color object for.</param>
        /// <returns>A new color object for the supplied color resource id <paramref name="colorResourceId"/>.</returns>
        protected Color GetColor(int colorResourceId)
        {
            // The cached context is used while it is still alive. Otherwise the application
            // context is used, which resolves the colour without the activity theme.
            if (this.contextRef != null && this.contextRef.TryGetTarget(out var context))
            {
                return new Color(ContextCompat.GetColor(context, colorResourceId));
            }

            return new Color(ContextCompat.GetColor(global::Android.App.Application.Context, colorResourceId));
        }

        /// <summary>
        /// Returns a string for the provided string resource id <paramref name="stringResourceId"/> given.
        /// </summary>
        /// <param name="stringResourceId">The string resource id to return a string value for.</param>
        /// <returns>A string for the supplied string resource id <paramref name="stringResourceId"/>.</returns>
        protected string GetString(int stringResourceId)
        {
            if (this.contextRef != null && this.contextRef.TryGetTarget(out var context))
            {
                return context.GetString(stringResourceId);
            }

            return global::Android.App.Application.Context.GetString(stringResourceId);
        }

        /// <summary>
        /// Handles the click on the summary's link text.
        /// </summary>
        private void OnRemainingCreditToolTipClick()
        {
            // The summary link cancels the source only when the view model supports ICancellable.
            // Otherwise the tap does nothing.
            if (this.Source is ICancellable cancellable)
            {
                cancellable.ShowTopUpBonusLearnMore();
            }
        }
    }
}

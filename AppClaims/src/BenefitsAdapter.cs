/*
 * Shows a list of benefit items in a RecyclerView, with an empty spacer row between each pair of
 * items. The constructor takes a TService, uses its Items as the data source, and registers
 * OnCreateItemViewHolder and BindItemViewHolder as the base adapter's create and bind steps.
 * GetItemViewType maps each even adapter position to a RowStyle from the item's fields, and
 * OnCreateItemViewHolder inflates the matching layout. BindItemViewHolder hands top-up and
 * lifetime items to their own binders; other items get shared fields filled and then an unlimited,
 * suppressed or limited binder. A more button on each row opens a popup menu built from the item's
 * ServiceMenu.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Droid;
using Microsoft.Maui.ApplicationModel;
using Color = Android.Graphics.Color;

namespace App.Claims
{
    /// <summary>
    /// Generic over the claim-list service so subclasses can reach their own view model type
    /// through Services.
    /// </summary>
    public abstract class BenefitsAdapter<TService> : BindingRecyclerAdapter<BenefitViewModel, ChoiceViewHolder>
        where TService : IClaimListViewModel
    {
        /// <summary>
        /// Resolved from the container at construction: the Lazy is built around an already
        /// resolved value, not a factory.
        /// </summary>
        private readonly Lazy<IIconLoader> _imageLoader;
        /// <summary>
        /// Resolved on first use of Value, which happens only while binding rows that show a
        /// message or a date.
        /// </summary>
        private readonly Lazy<IDateFormatter> _dateFormatter;
        private readonly TService _services;
        /// <summary>
        /// Holds the first parent Context seen when creating a view holder, weakly, so the adapter
        /// does not keep that Context alive. GetColor and GetString read it.
        /// </summary>
        private WeakReference<Context> _context;

        /// <summary>
        /// The data source is set before the two delegates are assigned, so the base has both items
        /// and bind logic once the adapter is attached.
        /// </summary>
        protected BenefitsAdapter(TService services)
        {
            this._imageLoader = new Lazy<IIconLoader>(ContainerBootstrap.Container.Resolve<IIconLoader>());
            this._dateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
            this._services = services;
            this.SetItems(services.Items);

            this.ViewHolderFactory = this.OnCreateItemViewHolder;
            this.BindViewHolderAction = this.BindItemViewHolder;
        }

        /// <summary>
        /// Runtime-wrapping constructor: it sets only the two loaders and leaves _services, the
        /// data source and both delegates unset.
        /// </summary>
        protected BenefitsAdapter(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this._imageLoader = new Lazy<IIconLoader>(ContainerBootstrap.Container.Resolve<IIconLoader>());
            this._dateFormatter = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());
        }

        /// <summary>
        /// The values double as RecyclerView view types. Emphasis is returned for every spacer row
        /// and has no case in OnCreateItemViewHolder, so it inflates the spacer layout.
        /// </summary>
        protected enum RowStyle
        {
            Standard = 0,
            Emphasis = 1,
            Unlimited = 2,
            Hidden = 3,
            Featured = 4,
            Categorised = 5,
        }

        protected TService Services => this._services;

        public override int ItemCount
        {
            get
            {
                // A null or empty Items gives zero rows, which also keeps the formula below from
                // returning -1.
                if (this.Services.Items == null || this.Services.Items.Count == 0)
                {
                    return 0;
                }

                // Items and spacers alternate and no spacer follows the last item. For example, 3
                // items give 5 rows: items at positions 0, 2 and 4, and spacers at 1 and 3.
                return this.Services.Items.Count * 2 - 1;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Even positions hold items, and position / 2 is the item index. For example, position
            // 4 is item 2.
            if (position % 2 == 0)
            {
                return (int)this.GetRowStyle(position / 2);
            }

            return (int)RowStyle.Emphasis;
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // Spacer rows have nothing to bind.
            if (position % 2 == 1)
            {
                return;
            }

            var itemPos = position / 2;
            // The base receives the item index, not the adapter position, so it and
            // BindItemViewHolder see the index into Items.
            base.OnBindViewHolder(holder, itemPos);
        }

        protected override void OnViewHolderDisposing(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder)
        {
            base.OnViewHolderDisposing(holder);

            // Spacer rows never had a more button subscribed. Other rows drop the handler added in
            // OnCreateItemViewHolder, so a disposed view does not keep the adapter subscribed.
            if (holder.ItemViewType != (int)RowStyle.Emphasis)
            {
                var moreButton = holder.ItemView.FindViewById<ImageButton>(Resource.Id.imagebutton_service_limit_main_image);
                if (moreButton != null)
                {
                    moreButton.Click -= this.MoreButtonOnClick;
                }
            }

            // Featured rows carry the learn-more clickable span added by BindTopUpBonusLimit.
            if (holder.ItemViewType == (int)RowStyle.Featured)
            {
                var reimbursementText = holder.ItemView.FindViewById<TextView>(Resource.Id.textview_service_limits_reimbursement);
                if (reimbursementText != null)
                {
                    SpannableTextExtensions.RemoveClickableSpans(reimbursementText);
                }
            }

            // The handler is cleared only when this is a ChoiceViewHolder that has one. Emphasis
            // and Featured holders never get one.
            if (!(holder is ChoiceViewHolder serviceLimitHolder) || serviceLimitHolder.SelectEventHandler == null)
            {
                return;
            }

            serviceLimitHolder.SelectEventHandler = null;
        }

        protected virtual ChoiceViewHolder OnCreateItemViewHolder(ViewGroup parent, int viewType)
        {
            // Only the first Context is captured. Later parents do not replace it, even if the
            // first target has been collected.
            if (this._context == null && parent.Context != null)
            {
                this._context = new WeakReference<Context>(parent.Context);
            }

            var inflater = LayoutInflater.From(parent.Context);
            var style = (RowStyle)viewType;

            View view;
            switch (style)
            {
                case RowStyle.Standard:
                    // The inflater is null-conditional, so a null inflater leaves view null. The
                    // null-conditional lookups below then skip styling and wiring.
                    view = inflater?.Inflate(Resource.Layout.item_service_limit_standard, parent, false);
                    break;
                case RowStyle.Unlimited:
                    view = inflater?.Inflate(Resource.Layout.item_service_limit_unlimited, parent, false);
                    break;
                case RowStyle.Hidden:
                    view = inflater?.Inflate(Resource.Layout.item_service_limit_hidden, parent, false);
                    break;
                case RowStyle.Featured:
                    view = inflater?.Inflate(Resource.Layout.item_service_limit_featured, parent, false);
                    break;
                case RowStyle.Categorised:
                    view = inflater?.Inflate(Resource.Layout.item_service_limit_categorised, parent, false);
                    break;
                default:
                    view = inflater?.Inflate(Resource.Layout.item_list_space, parent, false);
                    break;
            }

            // Progress segments are set up once when the view is created, not on every bind.
            var progressView = view?.FindViewById<MultiSegmentCircleView>(Resource.Id.progressbar_service_limits_reimbursement);
            if (progressView != null)
            {
                this.ApplyRowStyle(progressView, style);
            }

            var moreButton = view?.FindViewById<ImageButton>(Resource.Id.imagebutton_service_limit_main_image);
            if (moreButton != null)
            {
                // Subscribed once per created view. OnViewHolderDisposing removes it.
                moreButton.Click += this.MoreButtonOnClick;
            }

            var holder = new ChoiceViewHolder(view);
            // Standard, Unlimited, Hidden and Categorised holders get the int-based overload as
            // their select handler. It navigates to the item's children rather than opening the
            // popup.
            if (style != RowStyle.Emphasis && style != RowStyle.Featured)
            {
                holder.SelectEventHandler = this.MoreButtonOnClick;
            }

            return holder;
        }

        protected void ApplyRowStyle(MultiSegmentCircleView progressView, RowStyle style = RowStyle.Standard)
        {
            // Returns when the view already has two segments, so a view that already holds two is
            // not given two more.
            if (progressView == null || progressView.SegmentCount == 2)
            {
                return;
            }

            // The colour depends on the row style. For example, Featured uses dark_blue and
            // Unlimited falls to medium_blue. A red segment with 0 weight is always added after
            // it.
            progressView.Direction = TextAlignment.Start;

            int colorId;
            if (style == RowStyle.Featured)
            {
                colorId = Resource.Color.dark_blue;
            }
            else if (style == RowStyle.Categorised)
            {
                colorId = Resource.Color.benefits_progress_blue;
            }
            else
            {
                colorId = Resource.Color.medium_blue;
            }

            progressView.AddSegmentFromResource(1f, colorId);
            progressView.AddSegmentFromResource(0f, Resource.Color.benefits_progress_red);
        }

        protected RowStyle GetRowStyle(int index)
        {
            // ElementAtOrDefault returns null for an index past the end, and that gives Hidden.
            var item = this.Services.Items.ElementAtOrDefault(index);
            if (item == null)
            {
                return RowStyle.Hidden;
            }

            var limitType = item.ServiceLimitType;
            // The checks run in order and the first match wins. A default limit type gives
            // Categorised even if IsUnlimited or ShouldSuppressLimit is set. Second gives
            // Featured. Only after those are IsUnlimited and then ShouldSuppressLimit checked.
            if (limitType == default(GenderChoice))
            {
                return RowStyle.Categorised;
            }

            if (limitType == GenderChoice.Second)
            {
                return RowStyle.Featured;
            }

            if (item.IsUnlimited)
            {
                return RowStyle.Unlimited;
            }

            if (item.ShouldSuppressLimit)
            {
                return RowStyle.Hidden;
            }

            return RowStyle.Standard;
        }

        /// <summary>
        /// Opens the options menu for a row's more button. The button's Tag holds the item index
        /// written by BindItemViewHolder, not the adapter position.
        /// </summary>
        private void MoreButtonOnClick(object sender, EventArgs e)
        {
            var thisSender = sender as ImageButton;
            if (thisSender != null)
            {
                // The current activity is used as the popup's context rather than the captured
                // parent Context.
                var context = Platform.CurrentActivity;
                var position = (int)thisSender.Tag;
                var popupMenu = new AndroidX.AppCompat.Widget.PopupMenu(context, thisSender);

                popupMenu.MenuInflater.Inflate(Resource.Menu.service_menu_layout, popupMenu.Menu);
                var adapter = this.Services;
                // Tag is an index into Items, as set in BindItemViewHolder, so it is used without
                // halving.
                var item = adapter.Items[position];
                var menu = popupMenu.Menu;

                if (item != null)
                {
                    // An item with an empty ServiceMenu gets no popup at all. Otherwise each menu
                    // entry is shown only when its tier is in ServiceMenu: Second for providers,
                    // First for limit remaining.
                    if (item.ServiceMenu.Any())
                    {
                        if (menu != null)
                        {
                            var providersMenu = menu.FindItem(Resource.Id.servicemenu_providers);
                            if (providersMenu != null)
                            {
                                providersMenu.SetVisible(item.ServiceMenu.Contains(Tier.Second));
                            }
                        }

                        if (menu != null)
                        {
                            var benefitRemainingMenu = menu.FindItem(Resource.Id.servicemenu_limit_remaining);
                            if (benefitRemainingMenu != null)
                            {
                                benefitRemainingMenu.SetVisible(item.ServiceMenu.Contains(Tier.First));
                            }
                        }

                        // The listener gets the service and the item's title, so menu actions can
                        // act on this item.
                        var onMenuItemClickListener =
                            new ClaimMenuItemClickListener(this.Services, item.ExtrasTitle);

                        popupMenu.SetOnMenuItemClickListener(onMenuItemClickListener);
                        popupMenu.Show();
                    }
                }
            }
        }

        private void SetItems(ObservableCollection<BenefitViewModel> items) => DataSource = items;

        /// <summary>
        /// Uses position / 2 to get the item index before running NavigateToChildCommand. For
        /// example, 4 becomes 2.
        /// </summary>
        private void MoreButtonOnClick(int position, View itemView)
        {
            var adapter = this.Services;
            var itemPos = position / 2;
            adapter.NavigateToChildCommand.Execute(itemPos);
        }

        private void BindItemViewHolder(ChoiceViewHolder holder, BenefitViewModel item, int position)
        {
            // The item index is stored on the more button for the menu click, for every row kind,
            // so a recycled view never keeps another item's index. When Items is null the Tag is
            // cleared.
            var menuButton = holder.FindViewById<ImageButton>(Resource.Id.imagebutton_service_limit_main_image);
            if (menuButton != null)
            {
                // IndexOf searches Items for this view model, so the Tag follows the item's place
                // in the list.
                var itemIndex = this.Services.Items?.IndexOf(item);
                menuButton.Tag = itemIndex.HasValue ? (Java.Lang.Object)itemIndex.Value : null;
            }

            // Top-up and lifetime items skip the shared title, message and divider handling below
            // and bind only their own fields.
            if (item is TopUpBonusLimit topUpBonusLimit)
            {
                this.BindTopUpBonusLimit(topUpBonusLimit, holder);
                return;
            }

            if (item is LifetimeItem lifetimeItem)
            {
                this.BindLifetimeItem(lifetimeItem, holder);
                return;
            }

            var icon = holder.FindViewById<ImageView>(Resource.Id.imageview_service_limit_main_image);
            var serviceLimitText = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_title);
            var imageView = holder.FindViewById<ImageView>(Resource.Id.imageview_serviceitem_expand);
            var layoutReimbursement = holder.FindViewById<LinearLayout>(Resource.Id.linear_layout_service_limit_reimbursement);
            var servicesPayable = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_message);
            View listDivider = holder.FindViewById<Button>(Resource.Id.divider_item_service_limits_text);
            // The divider is hidden and made non-interactive on every bind, because recycled views
            // may come from any earlier item.
            listDivider.Clickable = false;
            listDivider.Focusable = false;
            listDivider.Visibility = ViewStates.Gone;

            // Rows with children show the expand image instead of the more button, and rows
            // without children show the reverse.
            imageView.Visibility = item.HasChildren ? ViewStates.Visible : ViewStates.Gone;
            menuButton.Visibility = item.HasChildren ? ViewStates.Gone : ViewStates.Visible;

            // With no icon, the ImageView keeps whatever a recycled view last showed.
            if (!string.IsNullOrEmpty(item.Icon))
            {
                this._imageLoader.Value.LoadIconInto(item.Icon, icon);
            }

            serviceLimitText.Text = item.ExtrasTitle;

            // An empty or null message hides the reimbursement layout below.
            var servicePayable = item.GetEntitlementMessage(this._dateFormatter.Value);
            var hasServicePayable = !string.IsNullOrEmpty(servicePayable);

            if (item.Data.ServiceType == ServiceType.Servicegroup && item.Data.Services != null && item.Data.Services.Any())
            {
                // In a service group, the message is hidden if any child service has the
                // AccidentOnly message type. The non-short-circuit & still gives false when either
                // side is false.
                hasServicePayable = !item.Data.Services.Any(s => ServiceMessageExtensions.GetServiceMessageType(s) == ServiceMessageType.AccidentOnly) & hasServicePayable;
            }

            if (hasServicePayable)
            {
                servicesPayable.Text = servicePayable;
                // Runs after Text is set, because it styles the text already in the view.
                SetEntitlementMesssageDate(item, servicesPayable);
            }

            // Visibility is set on every bind, whether the message is shown or hidden, so a
            // recycled view does not carry over the previous state.
            layoutReimbursement.Visibility = hasServicePayable ? ViewStates.Visible : ViewStates.Gone;

            // Unlimited is checked before suppressed, the same order GetRowStyle uses for these
            // two flags.
            if (item.IsUnlimited)
            {
                this.BindUnlimited(item, holder);
                return;
            }

            if (item.ShouldSuppressLimit)
            {
                this.BindSuppressedLimit(item, holder);
                return;
            }

            this.BindLimited(item, holder);
        }

        private void BindTopUpBonusLimit(TopUpBonusLimit vm, ChoiceViewHolder holder)
        {
            if (vm == null)
            {
                return;
            }

            var image = holder.FindViewById<ImageView>(Resource.Id.imageview_service_limit_main_image);
            var benefitRemaining = holder.FindViewById<TextView>(Resource.Id.textview_service_limit);
            var textButton = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_expand);
            var progressBar = holder.FindViewById<MultiSegmentCircleView>(Resource.Id.progressbar_service_limits_reimbursement);
            var reimbursementButton = holder.FindViewById<TextView>(Resource.Id.textview_service_limits_reimbursement);

            // The icon is a fixed kind, not taken from the view model.
            this._imageLoader.Value.LoadIconInto(SupportedItemKind.Item25, image);
            benefitRemaining.TextFormatted = DensityExtensions.ToCharSequence(vm.TotalBenefitRemaining);
            textButton.TextFormatted = DensityExtensions.ToCharSequence(vm.TotalBenefitUsed);
            progressBar.SetProgresses(new[] { vm.RemainingPercent }, false);

            reimbursementButton.Text = string.Format(this.GetString(Resource.String.service_limit_used_this_year), DensityExtensions.ToCharSequence(vm.TotalBenefits));
            // Existing clickable spans are removed before the new one is added, so rebinding a
            // recycled view does not stack learn-more links.
            SpannableTextExtensions.RemoveClickableSpans(reimbursementButton);
            SpannableTextExtensions.AddClickableSpan(reimbursementButton, Resource.String.service_limit_learn_more, Resource.Color.medium_blue, this.OnLearnMoreClick);
        }

        private void BindLifetimeItem(LifetimeItem vm, ChoiceViewHolder holder)
        {
            if (vm == null || holder == null)
            {
                return;
            }

            var image = holder.FindViewById<ImageView>(Resource.Id.imageview_service_limit_main_image);
            var textTitle = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_title);
            var textBenefitRemaining = holder.FindViewById<TextView>(Resource.Id.textview_service_limit);
            var textSubTitle = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_sub_title);
            var textBenefitUsed = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_expand);
            var progressBar = holder.FindViewById<MultiSegmentCircleView>(Resource.Id.progressbar_service_limits_reimbursement);

            if (!string.IsNullOrEmpty(vm.Icon))
            {
                this._imageLoader.Value.LoadIconInto(vm.Icon, image);
            }

            textTitle.Text = vm.ExtrasTitle;
            textBenefitUsed.TextFormatted = DensityExtensions.ToCharSequence(vm.TotalBenefitUsed);

            // In a waiting period the row shows the total benefit in red under a waiting-period
            // subtitle. Otherwise it shows the remaining amount in blue.
            if (vm.IsInWaitingPeriod)
            {
                textSubTitle.Text = this.GetString(Resource.String.service_limit_waiting_period);
                textBenefitRemaining.TextFormatted = DensityExtensions.ToCharSequence(vm.TotalBenefits);
                textBenefitRemaining.SetTextColor(this.GetColor(Resource.Color.benefits_progress_red));
            }
            else
            {
                textSubTitle.Text = this.GetString(Resource.String.service_limit_remaining);
                textBenefitRemaining.TextFormatted = DensityExtensions.ToCharSequence(vm.TotalBenefitRemaining);
                textBenefitRemaining.SetTextColor(this.GetColor(Resource.Color.benefits_progress_blue));
            }

            progressBar.Direction = TextAlignment.Start;
            // A third, blue segment is added only while there are fewer than three, so rebinding a
            // recycled view does not keep appending segments.
            if (progressBar.SegmentCount < 3)
            {
                progressBar.AddSegmentFromResource(0f, Resource.Color.benefits_progress_blue);
            }

            // Two values are passed: remaining and waiting.
            progressBar.SetProgresses(new[] { vm.RemainingPercent, vm.WaitingPercent }, false);
        }

        private void BindUnlimited(BenefitViewModel item, ChoiceViewHolder holder)
        {
            // Items that are not BenefitsSummary keep only the shared fields already bound. The
            // same guard is used in BindLimited and BindSuppressedLimit.
            if (!(item is BenefitsSummary benefitsSummary))
            {
                return;
            }

            var thisHolderUsedText = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_expand);
            var serviceLimitUsedText = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_status);
            var progressBar = holder.FindViewById<MultiSegmentCircleView>(Resource.Id.progressbar_service_limits_reimbursement);

            thisHolderUsedText.TextFormatted = DensityExtensions.ToCharSequence(benefitsSummary.TotalBenefitUsed);

            // The ring is either fully remaining (1, 0) or fully waiting (0, 1), since an
            // unlimited benefit has no fraction to show.
            var remaining = item.IsInWaitingPeriod ? 0f : 1f;
            var waiting = item.IsInWaitingPeriod ? 1f : 0f;

            progressBar.SetProgresses(new[] { remaining, waiting }, false);

            if (item.IsInWaitingPeriod)
            {
                serviceLimitUsedText.Text = this.GetString(Resource.String.service_limit_waiting_period);
                serviceLimitUsedText.SetTextColor(this.GetColor(Resource.Color.benefits_progress_red));
                return;
            }

            serviceLimitUsedText.Text = this.GetString(Resource.String.service_limit_unlimited);
            serviceLimitUsedText.SetTextColor(this.GetColor(Resource.Color.medium_blue));
        }

        private void BindLimited(BenefitViewModel item, ChoiceViewHolder holder)
        {
            if (!(item is BenefitsSummary benefitsSummary))
            {
                return;
            }

            var balanceRemaining = holder.FindViewById<TextView>(Resource.Id.textview_service_limit);
            var serviceLimitUsedText = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_sub_title);
            var thisHolderUsedText = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_expand);
            var progressBar = holder.FindViewById<MultiSegmentCircleView>(Resource.Id.progressbar_service_limits_reimbursement);

            thisHolderUsedText.TextFormatted = DensityExtensions.ToCharSequence(benefitsSummary.TotalBenefitUsed);

            if (item.IsInWaitingPeriod)
            {
                serviceLimitUsedText.Text = this.GetString(Resource.String.service_limit_waiting_period);
                // While waiting, the total benefit is shown in place of the remaining amount,
                // coloured red.
                balanceRemaining.TextFormatted = DensityExtensions.ToCharSequence(item.TotalBenefits);
                balanceRemaining.SetTextColor(this.GetColor(Resource.Color.benefits_progress_red));
            }
            else
            {
                serviceLimitUsedText.Text = this.GetString(Resource.String.service_limit_remaining);
                balanceRemaining.TextFormatted = DensityExtensions.ToCharSequence(item.TotalBenefitRemaining);
                balanceRemaining.SetTextColor(this.GetColor(Resource.Color.medium_blue));
            }

            // The two percentages fill the segments created in ApplyRowStyle.
            progressBar.SetProgresses(new[] { item.RemainingPercent, item.WaitingPercent }, false);
        }

        private void BindSuppressedLimit(BenefitViewModel item, ChoiceViewHolder holder)
        {
            if (!(item is BenefitsSummary benefitsSummary))
            {
                return;
            }

            var thisHolderUsedText = holder.FindViewById<TextView>(Resource.Id.textview_service_limit_expand);
            var progressBar = holder.FindViewById<MultiSegmentCircleView>(Resource.Id.progressbar_service_limits_reimbursement);

            thisHolderUsedText.TextFormatted = DensityExtensions.ToCharSequence(benefitsSummary.TotalBenefitUsed);

            // A suppressed limit shows an empty ring, with only the used amount as text.
            var value = 0f;
            progressBar.SetProgresses(new[] { value }, false);
        }

        private void SetEntitlementMesssageDate(BenefitViewModel item, TextView servicesPayable)
        {
            // The messages and colours are parallel lists: the date is paired with red and the
            // loyalty bonus with medium blue, in that order. For example, with both present the
            // lists are [date, bonus] and [red, blue].
            var colours = new List<Color>();
            var messageList = new List<string>();
            if (item.EntitlementMessageDate.HasValue)
            {
                var formattedDate = this._dateFormatter.Value.FormatDate(item.EntitlementMessageDate.Value, DateFormat2.Short);
                messageList.Add(formattedDate);

                colours.Add(this.GetColor(Resource.Color.benefits_progress_red));
            }

            if (!string.IsNullOrEmpty(item.LoyaltyBonus))
            {
                messageList.Add(item.LoyaltyBonus);
                colours.Add(this.GetColor(Resource.Color.medium_blue));
            }

            // With neither a date nor a bonus, the plain message text set by the caller stays as
            // it is.
            if (messageList.Any() && colours.Any())
            {
                SpannableTextExtensions.SpannableStringWithColour(servicesPayable, messageList, colours);
            }
        }

        protected Color GetColor(int resourceId)
        {
            // Falls back to the application context when no parent Context has been captured yet
            // or the weak target has been collected. GetString does the same.
            if (this._context != null && this._context.TryGetTarget(out var context))
            {
                return new Color(ContextCompat.GetColor(context, resourceId));
            }

            return new Color(ContextCompat.GetColor(Application.Context, resourceId));
        }

        protected string GetString(int resourceId)
        {
            if (this._context != null && this._context.TryGetTarget(out var context))
            {
                return context.GetString(resourceId);
            }

            return Application.Context.GetString(resourceId);
        }

        private void OnLearnMoreClick()
        {
            // Does nothing unless the service is an ExtrasViewModel.
            if (this.Services is ExtrasViewModel extrasViewModel)
            {
                extrasViewModel.ShowLearnMore();
            }
        }
    }
}

/*
 * Shows the details of one claim: provider and referring provider, submission date, claim number
 * and a list of treatment items, all bound from a claim view model. OnCreate recovers the claim
 * navigation payload, either from the parameter store on a fresh launch or from JSON in the saved
 * bundle after recreation. It applies the payload's suffix filter and history flag to the view
 * model and requests the pre-rating dialog once per activity across recreation. OnResume
 * initialises the view model with the claim and hooks toolbar back navigation, and OnPause undoes
 * the hook and cancels pending rating work. Window insets pass from the content view through a
 * weakly held listener into ApplyWindowInsets, which pads the bottom of the scroller.
 */
namespace App.Claims
{
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.Util;
    using AndroidX.Core.View;
    using AndroidX.Core.Widget;
    using AndroidX.RecyclerView.Widget;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Bravavel.Mobile.MyBravavel.Droid;
    using FormatWith;
    using Newtonsoft.Json;
    using System;
    using System.Globalization;
    using System.Threading;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

    /// <summary>
    /// Claim Details Activity.
    /// </summary>
    /// <typeparam name="TViewModel">Type of the claim detail view model.</typeparam>
    public abstract class ClaimDetailActivity<TViewModel>
                         : ViewModelActivity<TViewModel>, IRatingEligibility
        where TViewModel : ClaimDetailBase<TViewModel>
    {
        /// <summary>
        /// Bundle keys written in OnSaveInstanceState and read back in OnCreate, so both methods
        /// must use the same key for each value.
        /// </summary>
        private const string ReceiptsUploadedKey = "vm.ReceiptsUploaded";
        private const string ClaimWithSuffixKey = "vm.ClaimWithSuffix";
        private const string RatingCheckKey = "vm.RatingCheck";
        private const string OrthlCode = "ORTHL";

        /// <summary>
        /// Resolved from the container on first use through Lazy, so nothing is resolved until a
        /// date is first formatted.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateFormatter =
            new Lazy<IDateFormatter>(static () => ContainerBootstrap.Container.Resolve<IDateFormatter>());

        /// <summary>
        /// Supplies the navigation payload on a fresh launch and performs the toolbar's back
        /// navigation.
        /// </summary>
        private readonly Lazy<IParameterStore> navigator =
            new Lazy<IParameterStore>(static () => ContainerBootstrap.Container.Resolve<IParameterStore>());

        /// <summary>
        /// Fixed culture passed to every currency ToString call below, so amounts format the same
        /// way whatever the device locale is.
        /// </summary>
        private static readonly CultureInfo Culture = CultureInfo.GetCultureInfo(FormatWithShared.CultureName);

        /// <summary>
        /// Backing field for ToolbarView; like the view fields below, it is filled on first access
        /// through FindViewById.
        /// </summary>
        private Toolbar toolbar;

        private RecyclerView itemList;

        private TextView providerView;

        private TextView providerAddressView;

        private TextView referringProviderView;

        private TextView referringProviderAddressView;

        private RelativeLayout referringProviderLayout;

        private TextView issueDateView;

        private TextView claimNumberView;

        private ClaimNavigation claimNavigation;

        /// <summary>
        /// Ensures the pre-rating dialog is requested at most once; saved under RatingCheckKey so
        /// recreation does not request it again.
        /// </summary>
        private bool ratingChecked;

        /// <summary>
        /// Replaced on each ShowPreRatingDialog call and cancelled on pause and on release.
        /// </summary>
        private CancellationTokenSource ratingCancellation;

        /// <summary>
        /// Created by BindTreatmentList and disposed in ReleaseAndroidReferences.
        /// </summary>
        private BindingRecyclerAdapter<ClaimItem3, ChoiceViewHolder> treatmentAdapter;

        /// <summary>
        /// Created on the first AttachInsetsListener call and reused by later calls.
        /// </summary>
        private IOnApplyWindowInsetsListener insetsListener;

        /// <summary>
        /// Last insets handled by ApplyWindowInsets, kept so that identical insets do not redo the
        /// padding.
        /// </summary>
        private WindowInsetsCompat lastInsets;

        private NestedScrollView nestedScroller;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimDetailActivity{TViewModel}" /> class.
        /// </summary>
        protected ClaimDetailActivity()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimDetailActivity{TViewModel}" /> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        /// <param name="ownership">A <see cref="JniHandleOwnership" /> value indicating how to manage the `<paramref name="handle" />`.</param>
        protected ClaimDetailActivity(
            nint handle,
            JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        /// <summary>
        /// Gets a value indicating whether rating can be displayed.
        /// </summary>
        public bool CanShowRating => !(this.ViewModel is ClaimRejectedViewModel);

        /// <summary>
        /// Gets the Claim Details Tool Bar.
        /// </summary>
        protected Toolbar ToolbarView => toolbar ??= FindViewById<Toolbar>(Resource.Id.toolbar);

        /// <summary>
        /// A null field triggers a fresh FindViewById, so after ReleaseAndroidReferences clears it,
        /// the next access looks the view up again.
        /// </summary>
        private RecyclerView ItemListView => itemList ??= FindViewById<RecyclerView>(Resource.Id.rv_itemList);

        private TextView ProviderView => providerView ??= FindViewById<TextView>(Resource.Id.txt_provider);

        private TextView ProviderAddressView => providerAddressView ??= FindViewById<TextView>(Resource.Id.txt_provider_location_address);

        private TextView ReferringProviderView => referringProviderView ??= FindViewById<TextView>(Resource.Id.txt_referring_provider);

        private TextView ReferringProviderAddressView => referringProviderAddressView ??= FindViewById<TextView>(Resource.Id.txt_referring_provider_location_address);

        private RelativeLayout ReferringProviderLayout => referringProviderLayout ??= FindViewById<RelativeLayout>(Resource.Id.rl_referring_provider);

        private TextView IssueDateView => issueDateView ??= FindViewById<TextView>(Resource.Id.txt_issue_date);

        private TextView ClaimNumberView => claimNumberView ??= FindViewById<TextView>(Resource.Id.txt_claim_number);

        private NestedScrollView NestedScroller => nestedScroller ??= FindViewById<NestedScrollView>(Resource.Id.claims_nested_scroller);

        /// <summary>
        /// Gets the resource ID of the treatment item.
        /// </summary>
        protected virtual int TreatmentItemLayoutId
            => Resource.Layout.list_item_recent_claims_claim_details;

        /// <summary>
        /// Handles potentially necessary work upon having paused.
        /// </summary>
        protected override void OnPause()
        {
            // Pairs with the subscription in OnResume, so across pause and resume cycles the
            // handler stays attached only once.
            this.ToolbarView.NavigationClick -= this.OnToolbarNavigationClick;

            // Signals cancellation to the fire-and-forget rating task started by
            // ShowPreRatingDialog.
            this.ratingCancellation?.Cancel();
            base.OnPause();
        }

        /// <summary>
        /// Handles potentially necessary work upon having resumed.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            // Subscribed on every resume and removed in OnPause.
            this.ToolbarView.NavigationClick += this.OnToolbarNavigationClick;

            // Null when neither the parameter store nor the saved JSON produced a payload; the
            // view model is then not initialised here.
            if (this.claimNavigation != null)
            {
                // Runs on each resume, so the claim is loaded again every time the activity
                // returns to the foreground.
                await this.ViewModel.InitViewModel(
                    this.claimNavigation.Claim,
                    null);
            }
        }

        /// <summary>
        /// Handles back pressed.
        /// </summary>
        public override void OnBackPressed()
        {
            // Finishes the activity directly, unlike the toolbar, which goes back through the
            // navigator.
            this.Finish();
        }

        /// <summary>
        /// Releases android references.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();

            // Clear out the listen for window insets so that it does not leak
            ViewCompat.SetOnApplyWindowInsetsListener(FindViewById(Android.Resource.Id.Content), null);

            // Each cached reference is disposed and nulled, so a later property access looks it up
            // again instead of reusing a disposed wrapper.
            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }

            if (this.itemList != null)
            {
                // Removes the layout manager and adapter from the list before disposing it, so the
                // list no longer refers to them.
                this.itemList.SetLayoutManager(null);
                this.itemList.SetAdapter(null);
                this.itemList.Dispose();
                this.itemList = null;
            }

            // The adapter is disposed separately after being detached from the list above.
            if (this.treatmentAdapter != null)
            {
                this.treatmentAdapter.Dispose();
                this.treatmentAdapter = null;
            }

            if (this.providerView != null)
            {
                this.providerView.Dispose();
                this.providerView = null;
            }

            if (this.providerAddressView != null)
            {
                this.providerAddressView.Dispose();
                this.providerAddressView = null;
            }

            if (this.issueDateView != null)
            {
                this.issueDateView.Dispose();
                this.issueDateView = null;
            }

            if (this.claimNumberView != null)
            {
                this.claimNumberView.Dispose();
                this.claimNumberView = null;
            }

            if (this.lastInsets != null)
            {
                this.lastInsets.Dispose();
                this.lastInsets = null;
            }

            // The content view's listener was cleared above, so disposing the listener here leaves
            // no view pointing at it.
            if (this.insetsListener != null)
            {
                this.insetsListener.Dispose();
                this.insetsListener = null;
            }

            if (this.nestedScroller != null)
            {
                this.nestedScroller.Dispose();
                this.nestedScroller = null;
            }

            // Cancel is called before Dispose so pending rating work sees cancellation; nulling
            // the field lets a repeated release skip both calls.
            this.ratingCancellation?.Cancel();

            this.ratingCancellation?.Dispose();

            this.ratingCancellation = null;
        }

        /// <summary>
        /// Handles potentially necessary work upon being created.
        /// </summary>
        /// <param name="savedInstanceState">Bundle.</param>
        protected override async void OnCreate(
            Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A null bundle means a fresh launch rather than recreation.
            if (savedInstanceState == null)
            {
                // Fresh launch: the payload is fetched from the parameter store for this
                // activity's intent.
                this.claimNavigation = this.navigator.Value.GetAndRemoveParameter<ClaimNavigation>(this.Intent);
            }
            else
            {
                // Recreation: the payload is read from the JSON saved by OnSaveInstanceState; an
                // empty string means none was saved.
                string rawStateData = savedInstanceState.GetString(ClaimWithSuffixKey, string.Empty);
                if (!string.IsNullOrEmpty(rawStateData))
                {
                    try
                    {
                        // Malformed JSON is swallowed, which leaves claimNavigation null, so the
                        // screen runs without a claim and OnResume skips initialisation.
                        this.claimNavigation = JsonConvert.DeserializeObject<ClaimNavigation>(rawStateData);
                    }
                    catch (JsonException)
                    { // Unable to deserialize
                    }
                }

                // Restores the receipts flag onto the view model from the saved bundle.
                this.ViewModel.ReceiptsUploaded = savedInstanceState.GetBoolean(ReceiptsUploadedKey, false);
                this.ratingChecked = savedInstanceState.GetBoolean(RatingCheckKey, false);
            }

            if (this.claimNavigation != null)
            {
                // Applied in OnCreate, which the lifecycle runs before OnResume calls
                // InitViewModel with the claim.
                this.ViewModel.SetSuffixFilter(
                    this.claimNavigation.Suffix);

                this.ViewModel.NavigatedFromHistory = this.claimNavigation.NavigatedFromHistory;
            }

            // On a fresh launch the flag is false and the dialog is requested; after recreation
            // the restored true value stops a second request.
            if (!this.ratingChecked)
            {
                this.ShowPreRatingDialog();

                // Set even when the view model is not a ClaimStatusService, so no later lifecycle
                // pass tries again.
                this.ratingChecked = true;
            }
        }

        /// <summary>
        /// Handles potentially necessary work upon having posted create.
        /// </summary>
        /// <param name="savedInstanceState">Bundle.</param>
        protected override void OnPostCreate(
            Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // Runs after OnCreate has set up the content; a null content view is ignored by
            // AttachInsetsListener.
            this.AttachInsetsListener(
                FindViewById(
                    Android.Resource.Id.Content));
        }

        /// <summary>
        /// Save the current instance state.
        /// </summary>
        /// <param name="outState">Bundle to save the state to.</param>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutBoolean(ReceiptsUploadedKey, this.ViewModel.ReceiptsUploaded);
            // A null payload is stored as an empty string, which OnCreate treats as nothing saved.
            outState.PutString(
                ClaimWithSuffixKey,
                this.claimNavigation == null
                    ? string.Empty
                    : JsonConvert.SerializeObject(this.claimNavigation));
            // Persisting the flag is what prevents the pre-rating dialog from appearing again
            // after rotation or recreation.
            outState.PutBoolean(RatingCheckKey, this.ratingChecked);

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Attaches the bindings.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Copies the view model's provider name into the provider text view, with null as the
            // default values.
            this.AddBinding(
                BindingFactory.Create<string, string>(
                    this,
                    () => this.ViewModel.ProviderName,
                    () => this.ProviderView.Text,
                    ListStyle.Third,
                    null,
                    null));

            this.AddBinding(
                BindingFactory.Create<string, string>(
                    this,
                    () => this.ViewModel.ProviderAddress,
                    () => this.ProviderAddressView.Text,
                    ListStyle.Third,
                    null,
                    null));

            this.AddBinding(
                BindingFactory.Create<string, string>(
                    this,
                    () => this.ViewModel.ReferringProviderName,
                    () => this.ReferringProviderView.Text,
                    ListStyle.Third,
                    null,
                    null));

            this.AddBinding(
                BindingFactory.Create<string, string>(
                    this,
                    () => this.ViewModel.ReferringProviderAddress,
                    () => this.ReferringProviderAddressView.Text,
                    ListStyle.Third,
                    null,
                    null));

            // The converter maps true to Visible and false to Gone, so the whole
            // referring-provider block collapses when there is no referring provider.
            this.AddBinding(
                BindingFactory.Create<bool, ViewStates>(
                        this,
                        () => this.ViewModel.IsReferringProvider,
                        () => this.ReferringProviderLayout.Visibility,
                        ListStyle.Third,
                        false,
                        false)
                    .WithConverter(
                        static isReferringProvider => isReferringProvider
                            ? ViewStates.Visible
                            : ViewStates.Gone));

            // The submitted date is shown in short form through FormatSubmittedDate, with
            // default(DateTime) as both defaults.
            this.AddBinding(
                BindingFactory.Create<DateTime, string>(
                        this,
                        () => this.ViewModel.SubmittedDate,
                        () => this.IssueDateView.Text,
                        ListStyle.Third,
                        default(DateTime),
                        default(DateTime))
                    .WithConverter(
                        this.FormatSubmittedDate));

            // Copies the claim number into its text view.
            this.AddBinding(
                BindingFactory.Create<string, string>(
                    this,
                    () => this.ViewModel.ClaimNumber,
                    () => this.ClaimNumberView.Text,
                    ListStyle.Third,
                    null,
                    null));
        }

        /// <summary>
        /// Binds the claimed treatment items to the item list.
        /// </summary>
        protected void BindTreatmentList()
        {
            // Builds the adapter over the view model's ClaimedTreatmentItems, using
            // BindTreatmentItem to fill rows and CreateTreatmentViewHolder to create them.
            this.treatmentAdapter = BindingExtensions.BindRecyclerView<ClaimItem3, ChoiceViewHolder>(
                    this.ViewModel.ClaimedTreatmentItems,
                    this.BindTreatmentItem,
                    this.CreateTreatmentViewHolder,
                    null);

            this.ItemListView.SetLayoutManager(new LinearLayoutManager(this));

            // The divider decoration is drawn in the divider_rule colour.
            var decoration = new ItemSpacingDecoration(new Color(ContextCompat.GetColor(this, Resource.Color.divider_rule)), 1f, 0f, 0f, AnimationTarget.Enter);

            this.ItemListView.AddItemDecoration(decoration);

            // With nested scrolling disabled, the surrounding NestedScrollView scrolls the list
            // together with the rest of the page.
            this.ItemListView.NestedScrollingEnabled = false;

            this.ItemListView.SetAdapter(this.treatmentAdapter);
        }

        /// <summary>
        /// Inflates the layout chosen by TreatmentItemLayoutId with attachToRoot false, because the
        /// RecyclerView attaches row views itself.
        /// </summary>
        private ChoiceViewHolder CreateTreatmentViewHolder(
            ViewGroup parent,
            int viewType)
        {
            // Inflate and Return the child views holder
            return new ChoiceViewHolder(
                this.LayoutInflater.Inflate(
                    this.TreatmentItemLayoutId,
                    parent,
                    false));
        }

        /// <summary>
        /// Updates view to the correct inset and handles navigation bar placement.
        /// </summary>
        /// <param name="bottomInset">Amount by which to inset.</param>
        protected virtual void UpdateViewInsets(
            int bottomInset)
            => this.NestedScroller.SetPaddingRelative(
                0,
                0,
                0,
                bottomInset);

        /// <summary>
        /// Toolbar back navigation goes through the parameter store's GoBack rather than Finish.
        /// </summary>
        private void OnToolbarNavigationClick(
            object sender,
            Toolbar.NavigationClickEventArgs e)
        {
            this.navigator.Value.GoBack();
        }

        /// <summary>
        /// Called for each row as it is bound; every child view is looked up on each bind.
        /// </summary>
        private void BindTreatmentItem(
            ChoiceViewHolder holder,
            ClaimItem3 item,
            int position)
        {
            var descriptionView = holder
                .FindView<TextView>(
                    Resource.Id.tv_procedureDescription);

            var claimDateView = holder
                .FindView<TextView>(
                    Resource.Id.tv_claimDate);

            var chargeAmountView = holder
                .FindView<TextView>(
                    Resource.Id.tv_chargeAmount);

            var resultMessageView = holder
                .FindView<TextView>(
                    Resource.Id.tv_resultMessage);

            var resultIcon = holder
                .FindView<ImageView>(
                    Resource.Id.img_resultMessage);

            var consultationView = holder
                .FindView<TextView>(
                    Resource.Id.tv_consultation);

            var medicareView = holder
                .FindView<TextView>(
                    Resource.Id.tv_medicare);

            // A null item only clears the description before returning.
            if (item == null)
            {
                descriptionView.Text = string.Empty;
                return;
            }

            var serviceDate = this.dateFormatter.Value.FormatDate(item.DateOfService, DateFormat2.Short);

            // The member line title, the label separator and the short service date are joined
            // into one string.
            claimDateView.Text = $"{this.ViewModel.GetMemberLineTitle(item.Suffix)}{FormatWithShared.LabelSeparator}{serviceDate}";

            // Non-consultation items on non-hospital claims show "code, separator, description";
            // otherwise the text is the description alone, or empty when it is null.
            descriptionView.Text = item.ProcedureCode != FormatWithShared.ConsultationCode
                && this.ViewModel.ClaimType != ClaimType.Hospital
                ? $"{item.ProcedureCode}{FormatWithShared.CodeSeparator}{item.ProcedureDescription}"
                : item.ProcedureDescription ?? "";

            // Consultation items never show a charge, and when no billed amount is given the
            // charge text is cleared.
            if (item.ProcedureCode != FormatWithShared.ConsultationCode && item.BilledAmount.HasValue)
            {
                chargeAmountView.Text =
                    $"{item.BilledAmount.Value.ToString(FormatWithShared.CurrencyFormat, Culture)}";
            }
            else
            {
                chargeAmountView.Text = string.Empty;
            }

            // The benefit-paid view exists only in the hospital layout, so it is detected by
            // comparing the layout id that a subclass supplies through TreatmentItemLayoutId.
            if (this.TreatmentItemLayoutId == Resource.Layout.list_item_claim_details_hospital)
            {
                var benefitPaidView =
                    holder.FindView<TextView>(
                        Resource.Id.tv_benefitPaid);

                // A null BenefitPaid sets the text to null.
                benefitPaidView.Text = item.BenefitPaid?.ToString(FormatWithShared.CurrencyFormat, Culture);

                // The benefit is coloured with notification_text when the result message is not
                // blank, and with branding_grey otherwise.
                if (item.Result != null && !string.IsNullOrEmpty(item.Result.ResultMessage?.Trim()))
                {
                    benefitPaidView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.notification_text)));
                }
                else
                {
                    benefitPaidView.SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.branding_grey)));
                }
            }

            // A result message appears only on paid or rejected claims, and a message made only of
            // whitespace counts as absent.
            if ((this.ViewModel.Status == Status.Paid || this.ViewModel.Status == Status.Rejected)
                && item.Result?.ResultMessage != null
                && !string.IsNullOrEmpty(item.Result.ResultMessage.Trim()))
            {
                resultMessageView.Text = item.Result.ResultMessage;
                resultMessageView.Visibility = string.IsNullOrEmpty(item.Result.ResultMessage)
                    ? ViewStates.Gone
                    : ViewStates.Visible;
                resultIcon.Visibility = string.IsNullOrEmpty(item.Result.ResultMessage)
                    ? ViewStates.Gone
                    : ViewStates.Visible;
            }
            else
            {
                resultMessageView.Visibility = ViewStates.Gone;
                resultIcon.Visibility = ViewStates.Gone;
            }

            // The consultation marker shows only for items whose procedure code equals the
            // consultation code.
            consultationView.Visibility = item.ProcedureCode == FormatWithShared.ConsultationCode
                ? ViewStates.Visible
                : ViewStates.Gone;

            // The Medicare view may be missing from the layout in use, so it is updated only when
            // it was found.
            if (medicareView != null)
            {
                medicareView.Visibility = this.ViewModel.IsDomesticMedical
                    ? ViewStates.Visible
                    : ViewStates.Gone;

                // The label, the separator and the Medicare amount are joined; a null amount
                // leaves the text ending at the separator.
                medicareView.Text =
                    $"{this.GetString(Resource.String.medicare_benefit_label)}{FormatWithShared.LabelSeparator}{item.MedicareBenefit?.ToString(FormatWithShared.CurrencyFormat, Culture)}";
            }
        }

        /// <summary>
        /// Only a view model that is also a ClaimStatusService gets a dialog; the earlier token is
        /// cancelled so that only the latest request holds a live one.
        /// </summary>
        private void ShowPreRatingDialog()
        {
            if (this.ViewModel is ClaimStatusService statusService)
            {
                this.ratingCancellation?.Cancel();
                this.ratingCancellation = new CancellationTokenSource();
                // The task is not awaited, so OnCreate continues at once while the dialog logic
                // runs.
                TaskExtensions.FireAndForget(statusService.ShowPreRatingDialogAsync(true, this.ratingCancellation.Token));
            }
        }

        private void AttachInsetsListener(
            View contentView)
        {
            // FindViewById can return null, and nothing can be attached to it.
            if (contentView == null)
            {
                return;
            }

            if (this.insetsListener == null)
            {
                // The listener holds only a weak reference to this activity.
                this.insetsListener = new InsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(contentView, this.insetsListener);
            // LayoutStable with LayoutFullscreen draws the content behind the system bars, so the
            // bottom inset reported afterwards is the space the padding must make up.
            contentView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        private WindowInsetsCompat ApplyWindowInsets(
            WindowInsetsCompat insets)
        {
            // Equal insets skip the scroller padding update, while the navigation bar padding
            // below is still refreshed on every call.
            if (!ObjectsCompat.Equals(this.lastInsets, insets))
            {
                this.lastInsets = insets;
                // For example, a bottom system inset of 48 pixels gives the scroller 48 pixels of
                // bottom padding.
                this.UpdateViewInsets(this.lastInsets.SystemWindowInsetBottom);
            }

            NavigationBarExtensions.UpdateNavigationBarPadding(this);

            // The insets are returned unchanged, so they are not consumed.
            return insets;
        }

        private string FormatSubmittedDate(DateTime submittedDate)
        {
            return this.dateFormatter.Value.FormatDate(submittedDate, DateFormat2.Short);
        }

        /// <summary>
        /// Class to listen for Applied WindowInsets.
        /// </summary>
        private class InsetsListener
            : Java.Lang.Object,
                IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// A weak reference lets the activity be collected even while the Java-side listener is
            /// still registered.
            /// </summary>
            private readonly WeakReference<ClaimDetailActivity<TViewModel>> activityReference;

            /// <summary>
            /// Initializes a new instance of the <see cref="InsetsListener" />.
            /// </summary>
            /// <param name="activity">Instance of the activity the listener will attach to.</param>
            public InsetsListener(
                ClaimDetailActivity<TViewModel> activity)
            {
                this.activityReference = new WeakReference<ClaimDetailActivity<TViewModel>>(
                    activity);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="InsetsListener" />.
            /// </summary>
            /// <param name="handle">Handle.</param>
            /// <param name="ownership">A <see cref="JniHandleOwnership" /> value indicating how to manage the `<paramref name="handle" />`.</param>
            public InsetsListener(
                nint handle,
                JniHandleOwnership ownership)
                : base(handle, ownership)
            {
            }

            /// <summary>
            /// Called when an application has set OnApplyWindowInsetsListener.
            /// </summary>
            /// <param name="view">View that inset will be applied to.</param>
            /// <param name="insets">The insets to be applied.</param>
            /// <returns>The <c>WindowInsetsCompat</c> to be applied.</returns>
            public WindowInsetsCompat OnApplyWindowInsets(
                View view,
                WindowInsetsCompat insets)
            {
                // When the reference is null, as after the handle constructor, or the activity has
                // been collected, the insets pass through unchanged.
                return this.activityReference is { } reference
                    && reference.TryGetTarget(out var activity)
                        ? activity.ApplyWindowInsets(insets)
                        : insets;
            }
        }
    }
}

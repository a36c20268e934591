/*
 * Shows the detail screen for one claim: provider, referring-provider, submitted-date and
 * claim-number text bound one way from the view model, plus a recycler list of claimed treatment
 * items filled by BindList. The claim's navigation parameters come from the intent on a fresh
 * launch, or from JSON in the saved-state bundle after recreation. They set the view model's claim
 * suffix and history flag, and they drive a treatment reload on every resume. A pre-rating dialog
 * is requested once unless saved state says it already was, and its token is cancelled on pause
 * and release. Window insets from the content view reach HandleWindowInsets through a weakly held
 * listener, which pads the scroll view's bottom.
 */
using System;
using System.Globalization;
using System.Threading;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.PostClaim;
using Bravavel.Mobile.MyBravavel.Core.Platform.Common.Formatters;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Remoting.Navigation;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Base class for the claim detail views that list the claimed treatments.
    /// </summary>
    /// <typeparam name="TVM">The type of the claim view model.</typeparam>
    public abstract class ClaimDetailActivityBase<TVM> : ScopedBindableFragment<TVM>, IRatingAware
        where TVM : ClaimViewModelBase<TVM>
    {
        private const string ReceiptsUploadedKey = "vm.ReceiptsUploaded";
        private const string ClaimWithSuffixKey = "vm.ClaimWithSuffix";
        private const string RatingCheckKey = "vm.RatingCheck";
        private const string OrthodonticCode = "ORTHL";
        /// <summary>
        /// Fixed culture used for every currency amount in BindList (billed, paid and Medicare
        /// benefit), so amounts format the same way whatever the device locale is.
        /// </summary>
        private static readonly CultureInfo OriginalCurrencyFormatterCulture = CultureInfo.GetCultureInfo(FormattingConstants.AustralianCurrencyCultureCode);
        /// <summary>
        /// Resolved from the Autofac container the first time Value is read, not when the object is
        /// built; both constructors set it up this way.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateTimeFormatterHelper;
        private readonly Lazy<IParameterExtractor> navigationManager;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        private RecyclerView treatmentsRecyclerView;
        private TextView encounterDateKeyTextView;
        private TextView encounterDateValueTextView;
        private TextView providerNumberValueTextView;
        private TextView providerNameValueTextView;
        private RelativeLayout prReferenceLayout;
        private TextView providerReferenceNumberKeyTextView;
        private TextView providerReferenceNumberValueTextView;
        private BindingAdapter<BenefitItem, ItemViewHolder2> treatmentItemsAdapter;
        /// <summary>
        /// Set to true once the rating dialog has been requested, and carried through saved state
        /// so a recreated screen returns early in OnCreate instead of asking again.
        /// </summary>
        private bool receiptsUploaded;
        /// <summary>
        /// Claim parameters for this screen. It is null when none were passed, or when the restored
        /// JSON was empty or failed to parse; while null, OnCreate skips the suffix setup and
        /// OnResume skips the reload.
        /// </summary>
        private ClaimNavigationParameters uploadReceiptParameter;
        /// <summary>
        /// Source for the pre-rating dialog's token; a new one is made per request, it is cancelled
        /// in OnPause, and it is cancelled and disposed in ReleaseAndroidReferences.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private IOnApplyWindowInsetsListener onApplyWindowInsetsListener;
        /// <summary>
        /// Insets last applied; HandleWindowInsets compares against them to skip padding updates
        /// when nothing changed.
        /// </summary>
        private WindowInsetsCompat lastWindowInsets;
        private NestedScrollView treatmentNestedScrollView;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimDetailActivityBase{TVM}"/> class.
        /// </summary>
        protected ClaimDetailActivityBase()
        {
            // Both services are wrapped in Lazy, so the container is not touched until a binding,
            // BindList or navigation first needs them.
            this.dateTimeFormatterHelper = new Lazy<IDateFormatter>(() => ContainerSetup.Container.Resolve<IDateFormatter>());
            this.navigationManager = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimDetailActivityBase{TVM}"/> class.
        /// </summary>
        /// <param name="javaReference">The JNI handle.</param>
        /// <param name="transfer">The handle ownership.</param>
        protected ClaimDetailActivityBase(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            // Same lazy setup as the default constructor, for the constructor that wraps an
            // existing Java peer from its JNI handle.
            this.dateTimeFormatterHelper = new Lazy<IDateFormatter>(() => ContainerSetup.Container.Resolve<IDateFormatter>());
            this.navigationManager = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
        }

        /// <summary>
        /// Gets a value indicating whether the rating should be displayed.
        /// </summary>
        public bool CanShowRating
        {
            get
            {
                // Rating is allowed for every view model type except ClaimRejectedViewModel2.
                return !(this.ViewModel is ClaimRejectedViewModel2);
            }
        }

        /// <summary>
        /// Gets the Treatments ToolBar.
        /// </summary>
        protected AndroidX.AppCompat.Widget.Toolbar ToolbarView
        {
            // Each view property runs FindViewById once and caches the result; fields cleared in
            // ReleaseAndroidReferences are looked up again on their next access.
            get { return this.toolbar ?? (this.toolbar = this.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.treatmentsToolbar)); }
        }

        /// <summary>
        /// Gets Recycler view for the list of treatments.
        /// </summary>
        private RecyclerView TreatmentsRecyclerView
        {
            get { return this.treatmentsRecyclerView ?? (this.treatmentsRecyclerView = this.FindViewById<RecyclerView>(Resource.Id.treatmentsRecyclerView)); }
        }

        private TextView ProviderNameValueTextView
        {
            get { return this.providerNameValueTextView ?? (this.providerNameValueTextView = this.FindViewById<TextView>(Resource.Id.providerNameValueTextView)); }
        }

        private TextView ProviderNumberValueTextView
        {
            get { return this.providerNumberValueTextView ?? (this.providerNumberValueTextView = this.FindViewById<TextView>(Resource.Id.providerNumberValueTextView)); }
        }

        private TextView ProviderReferenceNumberKeyTextView
        {
            get { return this.providerReferenceNumberKeyTextView ?? (this.providerReferenceNumberKeyTextView = this.FindViewById<TextView>(Resource.Id.providerReferenceNumberKeyTextView)); }
        }

        private TextView ProviderReferenceNumberValueTextView
        {
            get { return this.providerReferenceNumberValueTextView ?? (this.providerReferenceNumberValueTextView = this.FindViewById<TextView>(Resource.Id.providerReferenceNumberValueTextView)); }
        }

        private RelativeLayout PRReferenceLayout
        {
            get { return this.prReferenceLayout ?? (this.prReferenceLayout = this.FindViewById<RelativeLayout>(Resource.Id.layoutPRReference)); }
        }

        private TextView EncounterDateValueTextView
        {
            get { return this.encounterDateValueTextView ?? (this.encounterDateValueTextView = this.FindViewById<TextView>(Resource.Id.encounterDateValueTextView)); }
        }

        private TextView EncounterDateKeyTextView
        {
            get { return this.encounterDateKeyTextView ?? (this.encounterDateKeyTextView = this.FindViewById<TextView>(Resource.Id.encounterDateKeyTextView)); }
        }

        private NestedScrollView TreatmentNestedScrollView
        {
            get { return this.treatmentNestedScrollView ?? (this.treatmentNestedScrollView = this.FindViewById<NestedScrollView>(Resource.Id.treatmentsNestedScrollView)); }
        }

        /// <summary>
        /// Gets the layout id used to inflate a treatment item.
        /// </summary>
        protected virtual int TreatmentItemLayoutId
        {
            // Subclasses override this to pick another row layout; BindList fills the paid column
            // only when the id equals layoutPaidTreatmentsListItem.
            get { return Resource.Layout.layoutTreatmentsListItem; }
        }

        /// <inheritdoc/>
        protected override void OnPause()
        {
            // Undoes the subscription made in OnResume, so repeated pause/resume cycles never
            // attach the handler twice.
            this.ToolbarView.NavigationClick -= this.OnToolBarOnNavigationClick;
            // Cancels a pre-rating dialog task that is still pending when the screen leaves the
            // foreground.
            this.cancellationTokenSource?.Cancel();
            base.OnPause();
        }

        /// <inheritdoc/>
        protected override async void OnResume()
        {
            base.OnResume();
            this.ToolbarView.NavigationClick += this.OnToolBarOnNavigationClick;
            // Runs on every resume, not only the first, so the list is reloaded for the stored
            // claim each time the screen returns.
            if (this.uploadReceiptParameter != null)
            {
                await this.ViewModel.LoadTreatmentsListAsync(this.uploadReceiptParameter.Claim);
            }
        }

        /// <inheritdoc/>
        public override void OnBackPressed()
        {
            // Finishes this screen directly, without calling base; toolbar navigation instead goes
            // through GoBack on the parameter extractor.
            this.Finish();
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            base.ReleaseAndroidReferences();
            // Detaches the insets listener from the content view before that listener is disposed
            // further down, so the view no longer holds it.
            ViewCompat.SetOnApplyWindowInsetsListener(this.FindViewById(Android.Resource.Id.Content), null);
            if (this.toolbar != null)
            {
                this.toolbar.Dispose();
                this.toolbar = null;
            }

            if (this.treatmentsRecyclerView != null)
            {
                // Layout manager and adapter are cleared before the recycler is disposed, so it
                // lets go of both; the adapter itself is disposed next.
                this.treatmentsRecyclerView.SetLayoutManager(null);
                this.treatmentsRecyclerView.SetAdapter(null);
                this.treatmentsRecyclerView.Dispose();
                this.treatmentsRecyclerView = null;
            }

            if (this.treatmentItemsAdapter != null)
            {
                this.treatmentItemsAdapter.Dispose();
                this.treatmentItemsAdapter = null;
            }

            if (this.encounterDateKeyTextView != null)
            {
                this.encounterDateKeyTextView.Dispose();
                this.encounterDateKeyTextView = null;
            }

            if (this.encounterDateValueTextView != null)
            {
                this.encounterDateValueTextView.Dispose();
                this.encounterDateValueTextView = null;
            }

            if (this.providerNumberValueTextView != null)
            {
                this.providerNumberValueTextView.Dispose();
                this.providerNumberValueTextView = null;
            }

            if (this.providerNameValueTextView != null)
            {
                this.providerNameValueTextView.Dispose();
                this.providerNameValueTextView = null;
            }

            if (this.lastWindowInsets != null)
            {
                this.lastWindowInsets.Dispose();
                this.lastWindowInsets = null;
            }

            if (this.onApplyWindowInsetsListener != null)
            {
                this.onApplyWindowInsetsListener.Dispose();
                this.onApplyWindowInsetsListener = null;
            }

            if (this.treatmentNestedScrollView != null)
            {
                this.treatmentNestedScrollView.Dispose();
                this.treatmentNestedScrollView = null;
            }

            // Cancel comes before Dispose so the dialog task sees cancellation; the field is
            // nulled so the cancel calls in OnPause and ShowRatingAlertDialog become no-ops.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource?.Dispose();
            this.cancellationTokenSource = null;
        }

        /// <inheritdoc/>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // With no saved state, parameters come from the intent through GetAndRemoveParameter;
            // otherwise they come from the JSON that OnSaveInstanceState wrote.
            if (savedInstanceState == null)
            {
                this.uploadReceiptParameter = this.navigationManager.Value.GetAndRemoveParameter<ClaimNavigationParameters>(this.Intent);
            }
            else
            {
                // An empty string, the default, means no parameters were saved, because
                // OnSaveInstanceState writes empty when uploadReceiptParameter is null.
                string receiptsJson = savedInstanceState.GetString(ParameterKeys.ReceiptsParameter, string.Empty);
                if (!string.IsNullOrEmpty(receiptsJson))
                {
                    // Unparseable JSON is swallowed, which leaves uploadReceiptParameter null,
                    // with the same effect as having no parameters.
                    try
                    {
                        this.uploadReceiptParameter = JsonConvert.DeserializeObject<ClaimNavigationParameters>(receiptsJson);
                    }
                    catch (JsonException)
                    {
                    }
                }

                // The IsFirstResume key holds the view model's ReceiptsUploaded, while the
                // ReceiptsUploaded key holds this class's field; these pairings must match
                // OnSaveInstanceState.
                this.ViewModel.ReceiptsUploaded = savedInstanceState.GetBoolean(ParameterKeys.IsFirstResume, false);
                this.receiptsUploaded = savedInstanceState.GetBoolean(ParameterKeys.ReceiptsUploaded, false);
            }

            if (this.uploadReceiptParameter != null)
            {
                this.ViewModel.SetClaimSuffix(this.uploadReceiptParameter.Suffix);
                this.ViewModel.NavigatedFromHistory = this.uploadReceiptParameter.NavigatedFromHistory;
            }

            // When the flag was restored as true, the dialog was requested before recreation, so
            // it is not shown again.
            if (this.receiptsUploaded)
            {
                return;
            }

            // On a fresh launch the field is still false, so the dialog is requested and the flag
            // is set; OnSaveInstanceState then saves true, and a later rotation skips this step.
            this.ShowRatingAlertDialog();
            this.receiptsUploaded = true;
        }

        /// <inheritdoc/>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Insets are wired after creation has finished, once the content view exists;
            // QueryViewInsets ignores a null view.
            var contentView = this.FindViewById(Android.Resource.Id.Content);
            this.QueryViewInsets(contentView);
        }

        /// <inheritdoc/>
        protected override void OnSaveInstanceState(Bundle savedInstanceState)
        {
            // Each key written here is read back in OnCreate under the same name; null parameters
            // are stored as an empty string, which OnCreate treats as no parameters.
            savedInstanceState.PutBoolean(ParameterKeys.IsFirstResume, this.ViewModel.ReceiptsUploaded);
            savedInstanceState.PutString(ParameterKeys.ReceiptsParameter, this.uploadReceiptParameter == null ? string.Empty : JsonConvert.SerializeObject(this.uploadReceiptParameter));
            savedInstanceState.PutBoolean(ParameterKeys.ReceiptsUploaded, this.receiptsUploaded);
            base.OnSaveInstanceState(savedInstanceState);
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ProviderName, () => this.ProviderNameValueTextView.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ProviderAddress, () => this.ProviderNumberValueTextView.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ReferringProviderName, () => this.ProviderReferenceNumberKeyTextView.Text, BindingMode.OneWay, null, null));
            this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ReferringProviderAddress, () => this.ProviderReferenceNumberValueTextView.Text, BindingMode.OneWay, null, null));
            // A false IsReferringProvider sets the referring-provider block to Gone, so it takes
            // no space; true shows it.
            this.AddBinding(BindingFactory2.CreateBinding<bool, ViewStates>(this, () => this.ViewModel.IsReferringProvider, () => this.PRReferenceLayout.Visibility, BindingMode.OneWay, false, false).ConvertSourceTo(isReferringProvider => isReferringProvider ? ViewStates.Visible : ViewStates.Gone));
            // SubmittedDate is turned into text by the lazily resolved date formatter with
            // DateFormat2.Default.
            this.AddBinding(BindingFactory2.CreateBinding<DateTime, string>(this, () => this.ViewModel.SubmittedDate, () => this.EncounterDateValueTextView.Text, BindingMode.OneWay, default(DateTime), default(DateTime)).ConvertSourceTo(date => this.dateTimeFormatterHelper.Value.FormatDate(date, DateFormat2.Default)));
            // The claim number is shown in the view held by EncounterDateKeyTextView.
            this.AddBinding(BindingFactory2.CreateBinding<string, string>(this, () => this.ViewModel.ClaimNumber, () => this.EncounterDateKeyTextView.Text, BindingMode.OneWay, null, null));
        }

        /// <summary>
        /// Binds Claimed Treatment Items to recycler view.
        /// </summary>
        protected void BindTreatmentItems()
        {
            // The adapter draws rows from ClaimedTreatmentItems, builds holders with
            // CreateViewHolder and fills them with BindList; the view model must be available
            // before this is called.
            this.treatmentItemsAdapter = BindingFactory.CreateAdapter<BenefitItem, ItemViewHolder2>(this.ViewModel.ClaimedTreatmentItems, this.BindList, this.CreateViewHolder, null);

            // Divider drawn with the lineDividerColor resource color and a thickness argument of
            // 1.
            var divider = new LineItemDecoration(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.lineDividerColor)), 1f, 0f, 0f, PopDirection.Up);
            this.TreatmentsRecyclerView.SetLayoutManager(new LinearLayoutManager(this));
            this.TreatmentsRecyclerView.AddItemDecoration(divider);
            this.TreatmentsRecyclerView.SetAdapter(this.treatmentItemsAdapter);
            // Turned off so the list scrolls together with the enclosing NestedScrollView, which
            // receives the bottom inset padding.
            this.TreatmentsRecyclerView.NestedScrollingEnabled = false;
        }

        /// <summary>
        /// View holder generator for claim items recyclerview.
        /// </summary>
        /// <param name="group">the view group.</param>
        /// <param name="viewType">the view type.</param>
        /// <returns>The item view holder.</returns>
        private ItemViewHolder2 CreateViewHolder(ViewGroup group, int viewType)
        {
            // Inflated with attachToRoot false because the RecyclerView adds each item view
            // itself; the layout comes from TreatmentItemLayoutId, so subclasses can change it.
            return new ItemViewHolder2(this.LayoutInflater.Inflate(this.TreatmentItemLayoutId, group, false));
        }

        /// <summary>
        /// This method should be overridden to update view insets e.g. recyler view padding.
        /// </summary>
        /// <param name="bottomInset">System window bottom inset.</param>
        protected virtual void UpdateViewInsets(int bottomInset)
        {
            // Bottom padding equal to the system window inset keeps the last rows clear of the
            // navigation bar when content is drawn behind it.
            this.TreatmentNestedScrollView.SetPaddingRelative(0, 0, 0, bottomInset);
        }

        private void OnToolBarOnNavigationClick(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // Toolbar navigation delegates to GoBack on the parameter extractor, unlike the back
            // button, which finishes this screen.
            this.navigationManager.Value.GoBack();
        }

        /// <summary>
        /// Binds a treatment item to its view holder.
        /// </summary>
        /// <param name="view">view holder.</param>
        /// <param name="claimTreatment">claim treatment.</param>
        /// <param name="position">position of treatment.</param>
        private void BindList(ItemViewHolder2 view, BenefitItem claimTreatment, int position)
        {
            // Child views are looked up on each bind; medicareTextView is checked for null below,
            // so layouts without that label still bind.
            var treatmentNumberTextView = view.FindViewById<TextView>(Resource.Id.labelTreatmentLineNumber);
            var treatmentLongDescription = view.FindViewById<TextView>(Resource.Id.labelTreatmentLongDescription);
            var benefitTextView = view.FindViewById<TextView>(Resource.Id.labelBenefit);
            var resultTextView = view.FindViewById<TextView>(Resource.Id.labelResult);
            var serviceAmount = view.FindViewById<TextView>(Resource.Id.labelServiceAmount);
            var imageViewArrow = view.FindViewById<ImageView>(Resource.Id.imageViewResultArrow);
            var medicareTextView = view.FindViewById<TextView>(Resource.Id.labelMedicare);
            if (claimTreatment != null)
            {
                string formattedDate = this.dateTimeFormatterHelper.Value.FormatDate(claimTreatment.DateOfService, DateFormat2.Default);
                // The header reads as the suffix display statement, two spaces, then the formatted
                // service date.
                treatmentNumberTextView.Text = $"{this.ViewModel.GetSuffixDisplayStatement(claimTreatment.Suffix)}.  {formattedDate}";
                // Hospital claims show code, separator and description when the code is not
                // ContetFree; every other case shows only the description, or empty when it is
                // null.
                serviceAmount.Text = claimTreatment.ProcedureCode != ClaimItemLabel.ContetFree
                    && this.ViewModel.ClaimType.Equals(Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.ClaimType.Hospital)
                    ? $"{claimTreatment.ProcedureCode}{ClaimItemLabel.Separator}{claimTreatment.ProcedureDescription}" :
                    claimTreatment.ProcedureDescription ?? string.Empty;

                // Content-free rows and rows without a billed amount show an empty benefit text.
                benefitTextView.Text = string.Empty;
                if (claimTreatment.ProcedureCode != ClaimItemLabel.ContetFree)
                {
                    if (claimTreatment.BilledAmount != null)
                    {
                        // Billed amount is formatted with CurrencyAmountFormat under the fixed
                        // culture; a null amount keeps the empty text set above.
                        benefitTextView.Text = ((decimal)claimTreatment.BilledAmount).ToString(FormattingConstants.CurrencyAmountFormat, OriginalCurrencyFormatterCulture);
                    }
                }

                // Only the paid layout has labelPaidField, so the lookup is guarded by this layout
                // check.
                if (this.TreatmentItemLayoutId == Resource.Layout.layoutPaidTreatmentsListItem)
                {
                    var paidField = view.FindViewById<TextView>(Resource.Id.labelPaidField);
                    // A null BenefitPaid leaves the paid field with null text.
                    paidField.Text = claimTreatment.BenefitPaid?.ToString(FormattingConstants.CurrencyAmountFormat, OriginalCurrencyFormatterCulture);
                    // A non-blank result message turns the paid amount the secondary text colour;
                    // otherwise it is shown in bravavelRed01.
                    if (claimTreatment.Result != null && !string.IsNullOrEmpty(claimTreatment.Result.ResultMessage?.Trim()))
                    {
                        paidField.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.textSecondaryColor)));
                    }
                    else
                    {
                        paidField.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bravavelRed01)));
                    }
                }

                // Result messages and the arrow appear only for Paid or Rejected claims; any other
                // status hides both.
                if (this.ViewModel.Status == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.Status.Paid || this.ViewModel.Status == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.Status.Rejected)
                {
                    if (!string.IsNullOrEmpty(claimTreatment.Result?.ResultMessage?.Trim()))
                    {
                        resultTextView.Text = claimTreatment.Result.ResultMessage;

                        // Inside this branch the trimmed message is non-empty, so the untrimmed
                        // one is too, and both views end up Visible.
                        resultTextView.Visibility = string.IsNullOrEmpty(claimTreatment.Result.ResultMessage) ? ViewStates.Gone : ViewStates.Visible;
                        imageViewArrow.Visibility = string.IsNullOrEmpty(claimTreatment.Result.ResultMessage) ? ViewStates.Gone : ViewStates.Visible;
                    }
                    else
                    {
                        // Views are set to Gone explicitly because holders are recycled and may
                        // still carry Visible from an earlier row.
                        resultTextView.Visibility = ViewStates.Gone;
                        imageViewArrow.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    resultTextView.Visibility = ViewStates.Gone;
                    imageViewArrow.Visibility = ViewStates.Gone;
                }

                // The long description label shows only on ContetFree rows.
                treatmentLongDescription.Visibility = claimTreatment.ProcedureCode == ClaimItemLabel.ContetFree ? ViewStates.Visible : ViewStates.Gone;

                if (medicareTextView != null)
                {
                    // The text is the Medicare label, a full stop, two spaces, then the amount; a
                    // null MedicareBenefit leaves just the label and separator. The label is
                    // visible only for domestic medical claims.
                    medicareTextView.Visibility = this.ViewModel.IsDomesticMedical ? ViewStates.Visible : ViewStates.Gone;
                    medicareTextView.Text = this.GetString(Resource.String.mb_claims_medicare_benefit_key_label) + ".  " + claimTreatment.MedicareBenefit?.ToString(FormattingConstants.CurrencyAmountFormat, OriginalCurrencyFormatterCulture);
                }
            }
            else
            {
                // For a null item only the service text is cleared.
                serviceAmount.Text = string.Empty;
            }
        }

        /// <summary>
        /// Opens the prerating dialog to allow satisfaction feedback.
        /// </summary>
        private void ShowRatingAlertDialog()
        {
            // The dialog is requested only when the view model implements IConnectivityService;
            // otherwise nothing happens here, though OnCreate still sets receiptsUploaded.
            var tviewModel = this.ViewModel as IConnectivityService;
            if (tviewModel != null)
            {
                // Any earlier request is cancelled before a fresh source replaces it, so only the
                // latest dialog task keeps a live token.
                this.cancellationTokenSource?.Cancel();
                this.cancellationTokenSource = new CancellationTokenSource();
                // The dialog task is not awaited; it is handed to ObserveFaults, and its token is
                // cancelled by OnPause or ReleaseAndroidReferences.
                TaskExtensions.ObserveFaults(tviewModel.ShowPreRatingDialogAsync(true, this.cancellationTokenSource.Token));
            }
        }

        private void QueryViewInsets(View view)
        {
            if (view == null)
            {
                return;
            }

            if (this.onApplyWindowInsetsListener == null)
            {
                // The listener is created once and reused if this method runs again.
                this.onApplyWindowInsetsListener = new InsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(view, this.onApplyWindowInsetsListener);
            // Stable fullscreen layout flags let content draw under the system bars, so the bottom
            // inset has to be applied as padding.
            view.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        private WindowInsetsCompat HandleWindowInsets(WindowInsetsCompat v)
        {
            // Padding is updated only when the insets differ from the last ones; ApplyBottomInset
            // below runs on every dispatch.
            if (!ObjectsCompat.Equals(this.lastWindowInsets, v))
            {
                this.lastWindowInsets = v;
                this.UpdateViewInsets(this.lastWindowInsets.SystemWindowInsetBottom);
            }

            NavigationBarExtensions.ApplyBottomInset(this);
            // Insets are returned unchanged, so they are not consumed here.
            return v;
        }

        /// <summary>
        /// Deal with insets and their types and values.
        /// </summary>
        private class InsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// Held weakly so the listener, which the Java view keeps, does not keep the screen
            /// alive after it is gone.
            /// </summary>
            private readonly WeakReference<ClaimDetailActivityBase<TVM>> treatmentFragment;

            /// <summary>
            /// Initializes a new instance of the <see cref="InsetsListener"/> class.
            /// </summary>
            /// <param name="treatmentFragment">The claim detail view.</param>
            public InsetsListener(ClaimDetailActivityBase<TVM> treatmentFragment)
            {
                this.treatmentFragment = new WeakReference<ClaimDetailActivityBase<TVM>>(treatmentFragment);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="InsetsListener"/> class.
            /// </summary>
            /// <param name="javaReference">The JNI handle.</param>
            /// <param name="transfer">The handle ownership.</param>
            public InsetsListener(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            /// <inheritdoc/>
            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                ClaimDetailActivityBase<TVM> treatFCompat;
                // The field is null when this was built through the JNI constructor, and the
                // target may have been collected; either way the insets pass through untouched.
                if (this.treatmentFragment == null || !this.treatmentFragment.TryGetTarget(out treatFCompat))
                {
                    return insets;
                }

                return treatFCompat.HandleWindowInsets(insets);
            }
        }
    }
}

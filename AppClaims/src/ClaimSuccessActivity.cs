/*
 * Shows the confirmation screen after a claim is submitted, with its reference number, payment
 * details, a list of attached file names and a details card built in code from the view model's
 * ClaimDetails. On a fresh launch OnCreate takes the ClaimSubmission from the parameter store. On
 * recreation it reads the submission back from the saved-state JSON and hands it to the view model
 * through ApplyClaimResult. AttachBindings maps view-model properties onto view text and
 * visibility, and a ClaimDetails change rebuilds the details card through InflateDetailsCardItems
 * and InflateDetailsCardRow. Window insets reach OnApplyWindowInsetsListener through a weakly
 * referencing RootInsetListener, which pads the root layout and sets the bottom bar's margin. The
 * rating prompt runs at most once per screen, tracked by a flag that is saved with the instance
 * state.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Android.App;
    using Android.Content.PM;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using AndroidX.CoordinatorLayout.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Core.View;
    using AndroidX.Core.Widget;
    using AndroidX.RecyclerView.Widget;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;
    using Google.Android.Material.AppBar;
    using Newtonsoft.Json;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

    /// <summary>
    /// This screen displays the details of the submitted claim.
    /// </summary>
    [global::Android.App.ActivityAttribute(
        Label = "@string/OshcClaimSuccessTitle",
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden,
        ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class ClaimSuccessActivity
        : ViewModelActivity<ClaimSuccessViewModel>, IRatingEligibility
    {
        /// <summary>
        /// Bundle key for the rating flag: OnCreate restores it and OnSaveInstanceState writes it,
        /// so a recreated screen does not prompt again.
        /// </summary>
        private const string RatingCheckedKey = "vm.RatingChecked";
        /// <summary>
        /// Bundle key for the JSON form of claimSubmission, written in OnSaveInstanceState and read
        /// back in OnCreate when the activity is recreated.
        /// </summary>
        private const string ClaimDataKey = "vm.ClaimData";
        /// <summary>
        /// Resolved from the container in the field initializer, so it is available to OnCreate
        /// before anything else in that method runs.
        /// </summary>
        private readonly IParameterStore parametersService = ContainerBootstrap.Container.Resolve<IParameterStore>();
        private CoordinatorLayout rootLayout;
        private CollapsingToolbarLayout collapsingToolbar;
        private RecyclerView recyclerView;
        private Button doneButton;
        private TextView referenceNumberLabel;
        private TextView subTitleLabel;
        private TextView referenceValueTextView;
        private Toolbar toolbar;
        private View dividerView;
        private View detailsCardDividerView;
        private LinearLayout topLayout;
        /// <summary>
        /// Set to true right after ShowRatingAlert is first called. It is persisted so that only
        /// one prompt is shown across recreations.
        /// </summary>
        private bool ratingChecked;
        /// <summary>
        /// Token source for the rating dialog task. ShowRatingAlert cancels and replaces it, and
        /// OnPause cancels it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private LinearLayout detailsCard;
        private LinearLayout paymentDetailsCard;
        private TextView paymentDetailsLabel;
        private View paymentMethodDividerView;
        private View medicareCardDividerView;
        private TextView paymentMethodTextView;
        /// <summary>
        /// Created lazily by RecalculateLayoutAsync and reused on later calls; disposed in
        /// ReleaseAndroidReferences.
        /// </summary>
        private IOnApplyWindowInsetsListener rootInsetListener;
        /// <summary>
        /// Last insets applied, compared against incoming insets so that layout is only adjusted
        /// when they change.
        /// </summary>
        private WindowInsetsCompat rootInsets;
        /// <summary>
        /// The submitted claim, from the parameter store or the saved bundle; stays null when
        /// neither yields one.
        /// </summary>
        private ClaimSubmission claimSubmission;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimSuccessActivity"/> class.
        /// </summary>
        public ClaimSuccessActivity()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimSuccessActivity"/> class.
        /// </summary>
        /// <param name="handle">Handle</param>
        /// <param name="transfer">Transfer</param>
        public ClaimSuccessActivity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Gets a value indicating whether rating alert can be shown.
        /// </summary>
        public bool CanShowRating => true;

        /// <inheritdoc/>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.OshcClaimSuccess);
            this.toolbar = this.FindViewById<Toolbar>(Resource.Id.app_toolbar);
            this.recyclerView = this.FindViewById<RecyclerView>(Resource.Id.doc_list);
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            // The adapter binds each string in AttachmentFileNames to one
            // OshcClaimSuccessAttachmentItem row through BindAttachmentCell.
            var attachedFilesAdapter =
                RecyclerAdapterFactory.Create<string>(
                    this.ViewModel.AttachmentFileNames,
                    new Action<ChoiceViewHolder, string, int>(this.BindAttachmentCell),
                    Resource.Layout.OshcClaimSuccessAttachmentItem,
                    null);
            this.recyclerView.SetAdapter(attachedFilesAdapter);

            // Each of these ids must exist in the OshcClaimSuccess layout, because the bindings
            // and AdjustViewPosition use the fields without null checks.
            this.referenceNumberLabel = this.FindViewById<TextView>(Resource.Id.payment_method_text);
            this.subTitleLabel = this.FindViewById<TextView>(Resource.Id.paid_text);
            this.referenceValueTextView = this.FindViewById<TextView>(Resource.Id.reference_no_value);
            this.dividerView = this.FindViewById<View>(Resource.Id.payment_info_layout);
            this.detailsCardDividerView = this.FindViewById<View>(Resource.Id.payment_method_seperator);
            this.topLayout = this.FindViewById<LinearLayout>(Resource.Id.bottom_toolbar);
            this.rootLayout = this.FindViewById<CoordinatorLayout>(Resource.Id.coordinator_layout);
            this.collapsingToolbar = this.FindViewById<CollapsingToolbarLayout>(Resource.Id.collapsing_toolbar);
            this.paymentDetailsCard = this.FindViewById<LinearLayout>(Resource.Id.provider_paid_layout);
            this.paymentMethodTextView = this.FindViewById<TextView>(Resource.Id.header2);
            this.paymentMethodDividerView = this.FindViewById<View>(Resource.Id.payment_section_separator);
            this.paymentDetailsLabel = this.FindViewById<TextView>(Resource.Id.header3);
            this.medicareCardDividerView = this.FindViewById<View>(Resource.Id.attachments_section_separator);

            this.detailsCard = this.FindViewById<LinearLayout>(Resource.Id.claim_details_container);

            this.doneButton = this.FindViewById<Button>(Resource.Id.done_button);

            // Tapping the done button runs the view model's DoneCommand.
            BindingFactory.SetCommand(this.doneButton, this.ViewModel.DoneCommand);
            this.SetSupportActionBar(this.toolbar);
            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
            // The content description is given as a string resource id literal.
            this.toolbar.SetNavigationContentDescription(2131951708);

            // A null bundle means a fresh start. GetAndRemoveParameter takes the submission out of
            // the store, so a recreated activity cannot fetch it again and must rely on the bundle
            // instead.
            if (savedInstanceState is null)
            {
                this.claimSubmission = this.parametersService.GetAndRemoveParameter<ClaimSubmission>(this.Intent);
            }
            else
            {
                // Defaults to false when the key is absent, which lets the prompt run.
                this.ratingChecked = savedInstanceState.GetBoolean(RatingCheckedKey, false);
                var claimDataParams = savedInstanceState.GetString(ClaimDataKey);
                try
                {
                    // A missing or empty string, or JSON that fails to parse (the exception is
                    // swallowed), leaves claimSubmission null.
                    if (!string.IsNullOrEmpty(claimDataParams))
                    {
                        this.claimSubmission = JsonConvert.DeserializeObject<ClaimSubmission>(claimDataParams);
                    }
                }
                catch (JsonException)
                {
                }
            }

            // Only applied when a submission was recovered; otherwise the view model is left as it
            // is.
            if (this.claimSubmission != null)
            {
                this.ViewModel.ApplyClaimResult(this.claimSubmission);
            }

            // Fresh start: the flag is false, so the prompt is shown. Recreation: the flag is
            // restored as true, so it is skipped. The flag is set even if the dialog is later
            // cancelled.
            if (!this.ratingChecked)
            {
                this.ShowRatingAlert();
                this.ratingChecked = true;
            }

            // Analytics screen name and the view model's context data for this screen.
            this.ScreenName = StringTable2.Text039;
            this.ScreenParameters = this.ViewModel.AnalyticsContextData;
        }

        /// <inheritdoc/>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            // The framework content container, which receives the inset listener and the layout
            // flags.
            var rootView = this.FindViewById<View>(Android.Resource.Id.Content);
            this.RecalculateLayoutAsync(rootView);
        }

        /// <inheritdoc/>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // When claimSubmission is null, SerializeObject writes "null", and deserializing that
            // string in OnCreate gives null back.
            base.OnSaveInstanceState(outState);
            try
            {
                var model = JsonConvert.SerializeObject(this.claimSubmission);
                outState.PutString(ClaimDataKey, model);
            }
            catch (JsonException)
            {
            }

            outState.PutBoolean(RatingCheckedKey, this.ratingChecked);
        }

        /// <inheritdoc/>
        protected override void OnResume()
        {
            // Subscribed here and removed in OnPause, so the handler is attached exactly once
            // while the screen is in the foreground.
            this.toolbar.NavigationClick += this.OnTitleBarBackButtonTapped;
            base.OnResume();
        }

        /// <inheritdoc/>
        protected override void OnPause()
        {
            this.toolbar.NavigationClick -= this.OnTitleBarBackButtonTapped;
            base.OnPause();
            // Cancels any pending rating dialog task when the screen leaves the foreground.
            this.cancellationTokenSource?.Cancel();
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            base.AttachBindings();
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.ReferenceNumber, () => this.referenceValueTextView.Text, ListStyle.Third, null, null));

            // GetTitleText picks the subtitle: true gives one string, while false and null both
            // give the other.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsProviderPaid, () => this.subTitleLabel.Text, ListStyle.Third, null, null)
            .ConvertSourceToTarget(this.GetTitleText));

            // Any value, including false, makes this divider visible; only null hides it.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsProviderPaid, () => this.dividerView.Visibility, ListStyle.Third, null, null)
            .ConvertSourceToTarget(x => x.HasValue ? ViewStates.Visible : ViewStates.Gone));

            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsProviderPaid, () => this.detailsCardDividerView.Visibility, ListStyle.Third, null, null)
            .ConvertSourceToTarget(x => x.HasValue ? ViewStates.Visible : ViewStates.Gone));

            // The payment details card is shown only when a payment method is set.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentMethod, () => this.paymentDetailsCard.Visibility, ListStyle.Third, null, null)
            .ConvertSourceToTarget(x => x.HasValue ? ViewStates.Visible : ViewStates.Gone));

            // GetPaymentDetailsLabel: Cheque gives one label, and any other method or null gives
            // the other.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentMethod, () => this.referenceNumberLabel.Text, ListStyle.Third, null, null)
            .ConvertSourceToTarget(this.GetPaymentDetailsLabel));

            // Both paymentMethodDividerView and paymentDetailsLabel have two bindings, one
            // triggered by IsProviderPaid and one by PaymentMethod. Each converter also reads the
            // other property, so either update yields visible when either has a value. Example:
            // IsProviderPaid null and PaymentMethod Cheque gives Visible.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsProviderPaid, () => this.paymentMethodDividerView.Visibility, ListStyle.Third, null, null)
            .ConvertSourceToTarget(this.RejectionFileSourceApple));

            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.IsProviderPaid, () => this.paymentDetailsLabel.Visibility, ListStyle.Third, null, null)
            .ConvertSourceToTarget(this.RejectionFileSourcePhoto));

            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentMethod, () => this.paymentMethodDividerView.Visibility, ListStyle.Third, null, null)
            .ConvertSourceToTarget(this.RejectionFileSourceTablet));

            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.PaymentMethod, () => this.paymentDetailsLabel.Visibility, ListStyle.Third, null, null)
            .ConvertSourceToTarget(this.RejectionFileSourceDoc));

            // Each change to ClaimDetails rebuilds the whole details card.
            this.AddBinding(BindingFactory.SetBinding(this, () => this.ViewModel.ClaimDetails, ListStyle.First, null, null)
                .WhenSourceChanges(this.RefreshDetailsCardAction));
        }

        /// <inheritdoc/>
        protected override void ReleaseAndroidReferences()
        {
            // Disposes each Java peer and nulls its field, then calls the base release last.
            this.collapsingToolbar?.Dispose();
            this.collapsingToolbar = null;
            this.recyclerView?.Dispose();
            this.recyclerView = null;
            this.doneButton?.Dispose();
            this.doneButton = null;
            this.referenceNumberLabel?.Dispose();
            this.referenceNumberLabel = null;
            this.subTitleLabel?.Dispose();
            this.subTitleLabel = null;
            this.referenceValueTextView?.Dispose();
            this.referenceValueTextView = null;
            this.toolbar?.Dispose();
            this.toolbar = null;
            this.dividerView?.Dispose();
            this.dividerView = null;
            this.detailsCardDividerView?.Dispose();
            this.detailsCardDividerView = null;
            this.medicareCardDividerView?.Dispose();
            this.medicareCardDividerView = null;
            this.paymentMethodTextView?.Dispose();
            this.paymentMethodTextView = null;
            this.detailsCard?.Dispose();
            this.detailsCard = null;
            this.topLayout?.Dispose();
            this.topLayout = null;
            // The cached insets and the listener are released too; RecalculateLayoutAsync would
            // create a new listener if it runs again.
            this.rootInsets?.Dispose();
            this.rootInsets = null;
            this.rootInsetListener?.Dispose();
            this.rootInsetListener = null;
            this.paymentMethodDividerView?.Dispose();
            this.paymentMethodDividerView = null;
            this.paymentDetailsCard?.Dispose();
            this.paymentDetailsCard = null;
            this.paymentDetailsLabel?.Dispose();
            this.paymentDetailsLabel = null;
            this.rootLayout?.Dispose();
            this.rootLayout = null;
            base.ReleaseAndroidReferences();
        }

        private void OnTitleBarBackButtonTapped(object sender, Toolbar.NavigationClickEventArgs navigationClickEventArgs)
        {
            // The toolbar's back icon acts exactly like the system back button.
            this.OnBackPressed();
        }

        private void RecalculateLayoutAsync(global::Android.Views.View rootView = null)
        {
            // Without a root view no listener is installed and no flags are set.
            if (rootView is null)
            {
                return;
            }

            if (this.rootInsetListener == null)
            {
                this.rootInsetListener = new RootInsetListener(this);
            }

            // LayoutStable and LayoutFullscreen let content draw under the system bars, which is
            // why the insets are applied by hand in AdjustViewPosition.
            ViewCompat.SetOnApplyWindowInsetsListener(rootView, this.rootInsetListener);
            rootView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        /// <summary>
        /// Clears the card, then adds one section per dictionary entry. The first section gets no
        /// leading divider; later ones get a divider above their heading.
        /// </summary>
        private void InflateDetailsCardItems(Dictionary<string, List<KeyValuePair<string, string>>> Details)
        {
            (this.detailsCard as global::Android.Views.ViewGroup)?.RemoveAllViewsInLayout();
            // Null or empty details leave the card empty after the clear.
            if (Details is null || !Details.Any())
            {
                return;
            }

            foreach (var item in Details)
            {
                // Finds the entry's position in a list copy. Example: entries A, B, C give A no
                // divider, while B and C each get one.
                var isFirst = Details.ToList().IndexOf(item) == 0;
                this.InflateDetailsCardRow(item.Value, item.Key, !isFirst);
            }

            (this.detailsCard as global::Android.Views.View)?.Invalidate();
        }

        /// <summary>
        /// Builds one section: a heading with the entry's key, then one horizontal row per pair
        /// with its key on the left and value on the right, with spacing and dividers only between
        /// pairs.
        /// </summary>
        private void InflateDetailsCardRow(List<KeyValuePair<string, string>> Body, string columnTitle, bool hasPadding)
        {
            // An empty section adds nothing, not even its heading or divider.
            if (!Body.Any()) return;
            if (hasPadding)
            {
                // Section divider spanning the full card width, with equal top and bottom margins.
                // Each dimension lookup falls back to 0 when Resources is null.
                var dividerView = new View(this) { Background = new Android.Graphics.Drawables.ColorDrawable(new Android.Graphics.Color(ContextCompat.GetColor(this, 2131099741))) };
                int dividerHeight = (int)(this.Resources?.GetDimension(2131165423) ?? 0);
                var dividerViewLayoutParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, dividerHeight)
                {
                    TopMargin = (int)(this.Resources?.GetDimension(2131165492) ?? 0),
                    BottomMargin = (int)(this.Resources?.GetDimension(2131165492) ?? 0),
                };
                this.detailsCard!.AddView(dividerView, dividerViewLayoutParam);
            }

            var detailsHeading = new TextView(this) { Text = columnTitle };
            TextViewCompat.SetTextAppearance(detailsHeading, 2132017589);
            int left = (int)(this.Resources?.GetDimension(2131165445) ?? 0);
            int right = (int)(this.Resources?.GetDimension(2131165446) ?? 0);
            int top = (int)(this.Resources?.GetDimension(2131165447) ?? 0);
            int bottom = (int)(this.Resources?.GetDimension(2131165444) ?? 0);
            // Only the first section gets top padding; later sections are already spaced by the
            // divider margins.
            detailsHeading.SetPadding(left, hasPadding ? 0 : top, right, bottom);
            this.detailsCard!.AddView(detailsHeading);
            for (var index = 0; index < Body.Count; index++)
            {
                var item = Body[index];
                bool IsLast = index == Body.Count - 1;
                // Row padding matches the heading's left and right padding so the text lines up.
                LinearLayout body = new LinearLayout(this) { Orientation = Orientation.Horizontal };
                body.SetPadding(left, 0, right, 0);
                var valueColumn = new TextView(this) { Text = item.Key };
                TextViewCompat.SetTextAppearance(valueColumn, 2132017568);
                // Key and value columns share the row width by layout weight; the value column
                // also gets a left margin.
                LinearLayout.LayoutParams paramsValue = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 0.6f);
                body.AddView(valueColumn, paramsValue);

                var providerFeeColumnHeader = new TextView(this) { Text = item.Value };
                TextViewCompat.SetTextAppearance(providerFeeColumnHeader, 2132017584);
                LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 0.4f)
                {
                    LeftMargin = (int)(this.Resources?.GetDimension(2131165881) ?? 0)
                };
                paramsValue.Weight = 0.4f;
                body.AddView(providerFeeColumnHeader, layoutParams);

                LinearLayout.LayoutParams paramsBody = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                // Pairs other than the last get a bottom margin and an inset divider. Example: 3
                // pairs give rows 0 and 1 a margin and divider, and row 2 gets neither.
                if (!IsLast)
                {
                    paramsBody.BottomMargin = (int)(this.Resources?.GetDimension(2131165491) ?? 0);
                }

                this.detailsCard.AddView(body, paramsBody);
                if (!IsLast)
                {
                    // Unlike the section divider, this one is inset by the row's left and right
                    // padding.
                    var dividerView = new View(this) { Background = new Android.Graphics.Drawables.ColorDrawable(new Android.Graphics.Color(ContextCompat.GetColor(this, 2131099742))) };
                    int dividerHeight = (int)(this.Resources?.GetDimension(2131165423) ?? 0);
                    var dividerViewLayoutParam = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, dividerHeight)
                    {
                        TopMargin = (int)(this.Resources?.GetDimension(2131165491) ?? 0),
                        BottomMargin = (int)(this.Resources?.GetDimension(2131165491) ?? 0),
                        RightMargin = right,
                        LeftMargin = left,
                    };
                    this.detailsCard.AddView(dividerView, dividerViewLayoutParam);
                }
            }
        }

        private void BindAttachmentCell(ChoiceViewHolder holder, string fileName, int position)
        {
            // If the cell has no title_text view, the row is left unbound.
            var fileTextView = holder.FindCachedViewById<TextView>(Resource.Id.title_text);
            if (fileTextView != null)
            {
                fileTextView.Text = fileName;
            }
        }

        private void ShowRatingAlert()
        {
            var vm = this.ViewModel;
            if (vm != null)
            {
                // Cancels any earlier dialog task before creating a new token, so only one is
                // live.
                this.cancellationTokenSource?.Cancel();
                this.cancellationTokenSource = new CancellationTokenSource();
                // The direct cast throws InvalidCastException if the view model is not a
                // ClaimStatusService. The task is passed to ObserveExceptions rather than awaited.
                TaskExtensions.ObserveExceptions(((ClaimStatusService)vm).ShowPreRatingDialogAsync(true, this.cancellationTokenSource.Token), null);
            }
        }

        private void AdjustViewPosition(int bottomMarginOffset, int topPaddingOffset)
        {
            // The bottom margin is applied only when topLayout has margin-capable layout params.
            if (this.topLayout.LayoutParameters is ViewGroup.MarginLayoutParams marginParams)
            {
                marginParams.BottomMargin = bottomMarginOffset;
                this.topLayout.LayoutParameters = marginParams;
            }

            // Example: a 63 px top inset and a 126 px bottom inset give rootLayout 63 px top
            // padding and topLayout a 126 px bottom margin.
            this.rootLayout.SetPadding(0, topPaddingOffset, 0, 0);
        }

        private WindowInsetsCompat OnApplyWindowInsetsListener(WindowInsetsCompat windowInsets)
        {
            // ObjectsCompat.Equals accepts nulls. On the first call rootInsets is null, so the
            // layout is adjusted, and identical later insets are skipped.
            if (!AndroidX.Core.Util.ObjectsCompat.Equals(this.rootInsets, windowInsets))
            {
                this.rootInsets = windowInsets;
                this.AdjustViewPosition(this.rootInsets.SystemWindowInsetBottom, this.rootInsets.SystemWindowInsetTop);
            }

            // Insets are returned unconsumed, so child views still receive them.
            return windowInsets;
        }

        private string GetTitleText(bool? v)
        {
            return this.GetString(v == true ? 2131953610 : 2131952858);
        }

        private string GetPaymentDetailsLabel(PaymentMethod? v)
        {
            return this.GetString(v == PaymentMethod.Cheque ? 2131953020 : 2131953021);
        }

        private ViewStates RejectionFileSourceApple(bool? isProviderPaid)
        {
            return (isProviderPaid.HasValue || this.ViewModel.PaymentMethod.HasValue) ? ViewStates.Visible : ViewStates.Gone;
        }

        private ViewStates RejectionFileSourcePhoto(bool? isProviderPaid)
        {
            return (isProviderPaid.HasValue || this.ViewModel.PaymentMethod.HasValue) ? ViewStates.Visible : ViewStates.Gone;
        }

        private ViewStates RejectionFileSourceTablet(PaymentMethod? paymentMethod)
        {
            return (paymentMethod.HasValue || this.ViewModel.IsProviderPaid.HasValue) ? ViewStates.Visible : ViewStates.Gone;
        }

        private ViewStates RejectionFileSourceDoc(PaymentMethod? paymentMethod)
        {
            return (paymentMethod.HasValue || this.ViewModel.IsProviderPaid.HasValue) ? ViewStates.Visible : ViewStates.Gone;
        }

        private void RefreshDetailsCardAction()
        {
            this.InflateDetailsCardItems(this.ViewModel.ClaimDetails);
        }

        /// <summary>
        /// Holds the activity only through a weak reference, so the Java listener does not keep it
        /// alive. Once the activity is collected, insets pass through unchanged.
        /// </summary>
        private class RootInsetListener
            : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<ClaimSuccessActivity> weakClaimSuccessActivity;

            public RootInsetListener(ClaimSuccessActivity claimSuccessActivity)
            {
                this.weakClaimSuccessActivity = new WeakReference<ClaimSuccessActivity>(claimSuccessActivity);
            }

            /// <summary>
            /// The JNI constructor leaves the weak reference null; OnApplyWindowInsets checks for
            /// that.
            /// </summary>
            public RootInsetListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            /// <inheritdoc/>
            public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
            {
                if (this.weakClaimSuccessActivity != null &&
                    this.weakClaimSuccessActivity.TryGetTarget(out ClaimSuccessActivity claimSuccessActivity))
                {
                    return claimSuccessActivity.OnApplyWindowInsetsListener(insets);
                }

                return insets;
            }
        }
    }
}

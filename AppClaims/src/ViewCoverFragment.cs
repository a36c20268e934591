/*
 * Shows a member's cover details screen. OnCreateView inflates the layout and caches its views in
 * fields, and AttachBindings links view model properties to those views through the converter
 * methods further down. The lifecycle overrides attach click and scroll handlers in OnResume and
 * detach the same handlers in OnPause. UpdateCoverSections switches between a hospital-and-extras
 * pair of sections and a single-cover section whenever the related view model values change. The
 * covered members on the digital card are rebuilt as generated TextViews laid out in two columns
 * with a ConstraintSet, and ReleaseAndroidReferences disposes the cached views and sets a flag so
 * late binding callbacks stop touching the layout.
 */
using System;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.Core.Widget;
using AndroidX.Transitions;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace App.Claims
{
    /// <summary>
    /// View which displays the member's cover details
    /// </summary>
    /// <seealso cref="BaseFragment{TViewModel}" />
    public class ViewCoverFragment : BaseFragment<HomeScreenViewModel>, ViewTreeObserver.IOnGlobalLayoutListener, CardActionHandler.ICardHost
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the scroll offsets as a two-element
        /// int array, x first and then y. OnViewStateRestored reads the same key, so both must keep
        /// the same value and element order.
        /// </summary>
        private const string ScrollPositionKey = "viewcover.scrollPos";

        private TextView coverPackageText;
        private ImageView membershipNumberImageView;
        private TextView membershipNumberText;
        private TextView membershipTypeText;
        private TextView memberSinceText;
        private TextView coverUntilText;
        private TextView lastPaymentReceivedText;
        private TextView lifetimeHealthCoverText;
        private TextView premiumFrequencyText;
        private TextView premiumText;
        private TextView governmentRebateText;
        private TextView ageBasedDiscountText;
        private FrameLayout coverStatusLayout;
        private LinearLayout membershipDetailsLayout;
        private LinearLayout familyTypeLayout;
        private LinearLayout memberSinceLayout;
        private LinearLayout expiredSectionLayout;
        private LinearLayout lastPaymentReceivedLayout;
        private LinearLayout lifetimeHealthCoverLayout;
        private LinearLayout premiumLayout;
        private LinearLayout governmentRebateLayout;
        private LinearLayout ageBasedDiscountLayout;
        private View hospitalSectionView;
        private View extrasSectionView;
        private View coverSummaryView;
        /// <summary>
        /// Holds the exact delegate that OnResume attached to coverSummaryView, so that OnPause can
        /// pass the same instance to the -= operator and detach it.
        /// </summary>
        private EventHandler coverSummaryClickHandler;
        private View singleCoverSectionView;
        private WifiBarView2 hospitalBenefitView;
        private WifiBarView2 extrasBenefitView;
        private WifiBarView2 paTestBenefitView;
        private RelativeLayout cardButton;
        private NestedScrollView scrollview;
        private TextView singleCoverTitleText;
        private TextView coverDetailsText;
        private TextView hospitalDescriptionText;
        private TextView extrasDescriptionText;
        private ConstraintLayout digitalCardNumbersLayout;
        private TextView digitalCardHolderNumber;
        private TextView digitalCardNumberView;
        private ImageButton digitalCardInfoButton;
        private TextView digitalCardNumberText;
        private CardActionHandler cardActionHandler;
        private BackgroundSpec digitalCardInfoBubble;
        private ImageButton membershipIdButton;
        private Toolbar toolbar;

        /// <summary>
        /// True from the moment the info bubble is shown in DigitalCardInfoButton_Click until
        /// OnTipDismissed or ScrollChanged clears it. ScrollChanged and CardButtonClicked only call
        /// HideTip while this is set.
        /// </summary>
        private bool tipShowing;
        /// <summary>
        /// Set first thing in ReleaseAndroidReferences. OnDigitalCardMembersCoveredChanged checks
        /// it, so a binding callback that arrives after release does not rebuild views inside a
        /// disposed layout.
        /// </summary>
        private bool fragmentDisposed;

        /// <summary>
        /// The formatter is resolved from the container on the first read of Value, which happens
        /// in the date converters. It is not resolved when the fragment is constructed.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateUtilitiesAdapter = new Lazy<IDateFormatter>(ContainerBootstrap.Container.Resolve<IDateFormatter>);
        /// <summary>
        /// A string resource read once, when the fragment is constructed, through the application
        /// context. TransformDependantText puts it at the front of the premium frequency text.
        /// </summary>
        private readonly string cachedOnly = Application.Context.GetString(2131952635);

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewCoverFragment"/> class.
        /// </summary>
        public ViewCoverFragment()
        {
        }

        /// <summary>
        /// Constructor used by the Android runtime when it wraps an existing Java fragment instance
        /// in a managed peer. It only forwards the handle and ownership to the base class.
        /// </summary>
        public ViewCoverFragment(nint intPtr, JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership)
        {
        }

        /// <summary>
        /// Gets the fragment view state.
        /// </summary>
        /// <value>
        /// The fragment view state.
        /// </value>
        public override ViewState FragmentViewState => ViewState.ViewCover;

        /// <summary>
        /// Gets the fragment tag.
        /// </summary>
        /// <value>
        /// The fragment tag.
        /// </value>
        public override string FragmentTag => "CoverView";

        /// <summary>
        /// To be used by descendant views to inflate their views in their own way.
        /// Warning: This method is an override point.
        /// Be very careful changing this. Not calling base will prevent view model creation.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself. Every FindViewById below searches this inflated tree. Any id
            // missing from the layout leaves its field null, and some later methods use those
            // fields without a null check.
            var view = inflater.Inflate(Resource.Layout.ViewCoverUplifted, container, false);

            this.scrollview = view.FindViewById<NestedScrollView>(Resource.Id.cover_scroll);
            this.cardButton = view.FindViewById<RelativeLayout>(Resource.Id.view_cover_layout);
            this.coverPackageText = view.FindViewById<TextView>(Resource.Id.cover_label);
            this.membershipNumberText = view.FindViewById<TextView>(Resource.Id.member_number_value);
            this.memberSinceText = view.FindViewById<TextView>(Resource.Id.member_since_label);
            this.coverUntilText = view.FindViewById<TextView>(Resource.Id.cover_until_label);
            this.lastPaymentReceivedText = view.FindViewById<TextView>(Resource.Id.last_payment_label);
            this.lifetimeHealthCoverText = view.FindViewById<TextView>(Resource.Id.lifetime_health_cover_label);
            this.premiumFrequencyText = view.FindViewById<TextView>(Resource.Id.premium_title);
            this.premiumText = view.FindViewById<TextView>(Resource.Id.premium_label);
            this.governmentRebateText = view.FindViewById<TextView>(Resource.Id.govt_rebate_label);
            this.ageBasedDiscountText = view.FindViewById<TextView>(Resource.Id.adb_label);
            this.membershipDetailsLayout = view.FindViewById<LinearLayout>(Resource.Id.membership_no_layout);
            this.familyTypeLayout = view.FindViewById<LinearLayout>(Resource.Id.membership_type_layout);
            this.memberSinceLayout = view.FindViewById<LinearLayout>(Resource.Id.member_since_layout);
            this.expiredSectionLayout = view.FindViewById<LinearLayout>(Resource.Id.cover_expiry_layout);
            this.lastPaymentReceivedLayout = view.FindViewById<LinearLayout>(Resource.Id.last_payment_layout);
            this.lifetimeHealthCoverLayout = view.FindViewById<LinearLayout>(Resource.Id.lifetime_health_cover_layout);
            this.premiumLayout = view.FindViewById<LinearLayout>(Resource.Id.premium_layout);
            this.governmentRebateLayout = view.FindViewById<LinearLayout>(Resource.Id.govt_rebate_layout);
            this.ageBasedDiscountLayout = view.FindViewById<LinearLayout>(Resource.Id.age_based_discount);
            this.hospitalSectionView = view.FindViewById<View>(Resource.Id.hospital_cover_layout);
            this.extrasSectionView = view.FindViewById<View>(Resource.Id.extras_cover_layout);
            this.coverSummaryView = view.FindViewById<View>(Resource.Id.bundled_cover_layout);
            this.singleCoverSectionView = view.FindViewById<View>(Resource.Id.single_column_cover_level_bar_layout);
            this.hospitalBenefitView = view.FindViewById<WifiBarView2>(Resource.Id.hospital_cover_level_bar);
            this.extrasBenefitView = view.FindViewById<WifiBarView2>(Resource.Id.extras_cover_level_bar);
            this.paTestBenefitView = view.FindViewById<WifiBarView2>(Resource.Id.single_column_cover_level_progress_bar);
            this.singleCoverTitleText = view.FindViewById<TextView>(Resource.Id.single_column_cover_type_label);
            this.coverDetailsText = view.FindViewById<TextView>(Resource.Id.bundled_product_pdf_label);
            this.hospitalDescriptionText = view.FindViewById<TextView>(Resource.Id.hospital_product_pdf_label);
            this.extrasDescriptionText = view.FindViewById<TextView>(Resource.Id.extras_product_pdf_label);
            this.digitalCardHolderNumber = view.FindViewById<TextView>(Resource.Id.member_type_label);
            this.digitalCardNumberView = view.FindViewById<TextView>(Resource.Id.member_type_value);
            this.digitalCardNumberText = view.FindViewById<TextView>(Resource.Id.card_number_value);
            this.digitalCardNumbersLayout = view.FindViewById<ConstraintLayout>(Resource.Id.members_layout);
            // The info button is looked up last among the views it depends on, because the block
            // below tints it before membershipIdButton and toolbar are fetched.
            this.digitalCardInfoButton = view.FindViewById<ImageButton>(Resource.Id.infoButton);

            // The tint is applied only when the layout provides the info button. The drawable is
            // tinted with a color resource and then set as the button image, so the button shows
            // the tinted icon and not the raw drawable.
            if (digitalCardInfoButton != null)
            {
                var background = ContextCompat.GetDrawable(Application.Context, Resource.Drawable.infouplift);
                DrawableCompat.SetTint(background, ContextCompat.GetColor(Application.Context, 2131099934));
                digitalCardInfoButton.SetImageDrawable(background);
            }

            // membershipIdButton and toolbar are used without null checks in OnResume, OnPause and
            // OnActivityCreated, so the inflated layout has to contain both ids.
            this.membershipIdButton = view.FindViewById<ImageButton>(Resource.Id.membership_id_share_button);
            this.toolbar = view.FindViewById<Toolbar>(Resource.Id.app_toolbar);
            return view;
        }

        /// <summary>
        /// To be used by Descendent views to create view bindings
        /// Warning: This method is an override point.
        /// </summary>
        protected override void AttachBindings()
        {
            // The base call runs first so that any bindings the base class sets up are registered
            // before the ones for this screen.
            base.AttachBindings();

            // CoverPackage goes to two views: this header label, and coverDetailsText further
            // down, which is bound without a converter.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.CoverPackage, () => this.coverPackageText.Text, ListStyle.Third, null, null));
            // A null MembershipNumber turns into an empty string through Nullable.ToString before
            // it reaches the trimmed number formatter, so the label shows the formatter's result
            // for empty input and not the word null.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<long?, string>(this, () => this.ViewModel.MembershipNumber, () => this.membershipNumberText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(number => StringExtensions.FormatLongNumberTrimmed(number.ToString())));
            // The membership type is shown in the digital card area (digitalCardNumberView), not
            // in membershipTypeText. It is converted to Pascal case before display.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.MembershipType, () => this.digitalCardNumberView.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(type => StringExtensions.ToPascalCase(type, false)));
            // The member-since, cover-expiry and last-payment dates each go through their own
            // converter. Each converter returns an empty string for a null date and otherwise a
            // medium-format date from the lazily resolved formatter.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<DateTime?, string>(this, () => this.ViewModel.MemberSince, () => this.memberSinceText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(this.CreateString));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<DateTime?, string>(this, () => this.ViewModel.CoverExpires, () => this.coverUntilText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(this.TransformExpiredText));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<DateTime?, string>(this, () => this.ViewModel.LastPayment, () => this.lastPaymentReceivedText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(this.TransformLastPaymentText));
            // Lifetime health cover, government rebate and age based discount share one pattern: a
            // null value becomes an empty string, and any other value goes through FormatDouble.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<double?, string>(this, () => this.ViewModel.LifetimeHealthCover, () => this.lifetimeHealthCoverText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(value => value.HasValue ? NumberFormatExtensions.FormatDouble(value.Value) : string.Empty));
            // The premium frequency title is wrapped by TransformDependantText, so even a null or
            // empty frequency produces the resource prefix string instead of a blank title.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.PremiumFrequencyText, () => this.premiumFrequencyText.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.TransformDependantText));
            // A null premium sets the label text to null, unlike the double converters above,
            // which use string.Empty. A present value is formatted as a dollar amount.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<decimal?, string>(this, () => this.ViewModel.Premium, () => this.premiumText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(value => value.HasValue ? DecimalExtensions.ToClaimUnitText(value.GetValueOrDefault(), UnitType.Dollar) : null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<double?, string>(this, () => this.ViewModel.GovernmentRebate, () => this.governmentRebateText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(value => value.HasValue ? NumberFormatExtensions.FormatDouble(value.Value) : string.Empty));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<double?, string>(this, () => this.ViewModel.AgeBasedDiscount, () => this.ageBasedDiscountText.Text, ListStyle.Third, default, default)
                .ConvertSourceToTarget(value => value.HasValue ? NumberFormatExtensions.FormatDouble(value.Value) : string.Empty));
            // The two date labels are hidden whenever their date is null. This is separate from
            // the visibility of their enclosing layouts, which is bound further down.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<DateTime?, ViewStates>(this, () => this.ViewModel.CoverExpires, () => this.coverUntilText.Visibility, ListStyle.Third, default, default)
                .ConvertSourceToTarget(date => date.HasValue ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<DateTime?, ViewStates>(this, () => this.ViewModel.LastPayment, () => this.lastPaymentReceivedText.Visibility, ListStyle.Third, default, default)
                .ConvertSourceToTarget(date => date.HasValue ? ViewStates.Visible : ViewStates.Gone));
            // ShowFamilyType drives three views: this layout here, and the holder label and number
            // view in the digital card area further down.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowFamilyType, () => this.familyTypeLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowMemberSince, () => this.memberSinceLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            // The expiry section's visibility is bound twice, once from ShowCoverUntil and once
            // from CoverExpires. Each converter reads the other value from the view model and
            // returns Visible only when the flag is true and the date is present. Whichever
            // binding fires last therefore writes the same result. For example, ShowCoverUntil
            // true with no date gives Gone from both.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowCoverUntil, () => this.expiredSectionLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(this.TransformExpiredSectionVisibility));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<DateTime?, ViewStates>(this, () => this.ViewModel.CoverExpires, () => this.expiredSectionLayout.Visibility, ListStyle.Third, default, default)
                .ConvertSourceToTarget(this.TransformExpiredSectionVisibilityByDate));
            // Same paired scheme as the expiry section: ShowLastPaymentReceived and LastPayment
            // each recompute the combined condition, so the layout shows only when both hold.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowLastPaymentReceived, () => this.lastPaymentReceivedLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(this.TransformShowLastPaymentReceivedVisibility));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<DateTime?, ViewStates>(this, () => this.ViewModel.LastPayment, () => this.lastPaymentReceivedLayout.Visibility, ListStyle.Third, default, default)
                .ConvertSourceToTarget(this.TransformLastPaymentReceivedVisibilityByDate));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowPremium, () => this.premiumLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowLifetimeHealthCover, () => this.lifetimeHealthCoverLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowGovernmentRebate, () => this.governmentRebateLayout.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            // Visibility here depends on the discount value and on ShowAgeBasedDiscount. Only this
            // binding is registered for this layout, so a change to ShowAgeBasedDiscount alone
            // does not trigger this converter.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<double?, ViewStates>(this, () => this.ViewModel.AgeBasedDiscount, () => this.ageBasedDiscountLayout.Visibility, ListStyle.Third, default, default)
                .ConvertSourceToTarget(this.TransformAgeBasedDiscountVisibility));
            // The number of lit bars in the two benefit views comes from the cover rank. A null
            // cover gives zero active bars. The hospital rank also takes into account whether the
            // member is an overseas-type user.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<MembershipDetails, int>(this, () => this.ViewModel.HospitalCover, () => this.hospitalBenefitView.ActiveCount, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.TransformToMinimalCover));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<ExtraPaidBackRecord, int>(this, () => this.ViewModel.ExtrasCover, () => this.extrasBenefitView.ActiveCount, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.TransformToExtrasCover));
            // These three bindings call the same method, which rereads HospitalCover, ExtrasCover
            // and IsPackagedProduct from the view model. The section layout is therefore
            // recomputed from the whole current state whenever any one of the three changes.
            this.RegisterBinding(BindingExtensions.BindProperty<MembershipDetails>(this, () => this.ViewModel.HospitalCover, ListStyle.First, null, null)
                .WhenSourceChanges(this.UpdateCoverSections));
            this.RegisterBinding(BindingExtensions.BindProperty<ExtraPaidBackRecord>(this, () => this.ViewModel.ExtrasCover, ListStyle.First, null, null)
                .WhenSourceChanges(this.UpdateCoverSections));
            this.RegisterBinding(BindingExtensions.BindProperty<bool>(this, () => this.ViewModel.IsPackagedProduct, ListStyle.First, false, false)
                .WhenSourceChanges(this.UpdateCoverSections));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.CoverPackage, () => this.coverDetailsText.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.HospitalCoverDescription, () => this.hospitalDescriptionText.Text, ListStyle.Third, null, null));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.AncillaryCoverDescription, () => this.extrasDescriptionText.Text, ListStyle.Third, null, null));
            // The digital card number is formatted with FormatLongNumber, not with the trimmed
            // variant used for the membership number.
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.DigitalCardNumber, () => this.digitalCardNumberText.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(number => StringExtensions.FormatLongNumber(number)));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowFamilyType, () => this.digitalCardHolderNumber.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.ViewModel.ShowFamilyType, () => this.digitalCardNumberView.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.ViewModel.DigitalCardNumber, () => this.digitalCardNumberText.Text, ListStyle.Third, null, null)
                .ConvertSourceToTarget(number => StringExtensions.FormatLongNumber(number)));
            // A change to the covered members list rebuilds the member rows in
            // digitalCardNumbersLayout. See OnDigitalCardMembersCoveredChanged.
            this.RegisterBinding(BindingExtensions.BindProperty<System.Collections.Generic.List<NameWithSuffix>>(this, () => this.ViewModel.DigitalCardMembersCovered, ListStyle.First, null, null)
                .WhenSourceChanges(this.OnDigitalCardMembersCoveredChanged));
        }

        /// <summary>
        /// Handles the tip dismissed.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="visibility"></param>
        /// <param name="isByUser">if set to <c>true</c> [is by user].</param>
        public void OnTipDismissed(View view, int visibility, bool isByUser)
        {
            // Called when the bubble is dismissed. Clearing the flag keeps later scrolls and card
            // taps from calling HideTip on a bubble that is already gone.
            this.tipShowing = false;
        }

        /// <summary>
        /// Removes itself from the view's tree observer the first time it fires, so any
        /// registration of this listener leads to a single global layout callback. When the
        /// fragment has no view, nothing is removed.
        /// </summary>
        public void OnGlobalLayout()
        {
            if (View != null)
            {
                var viewTreeObserver = View.ViewTreeObserver;

                viewTreeObserver?.RemoveOnGlobalLayoutListener(this);
            }
        }

        public override void OnResume()
        {
            // Handlers are attached here and detached in OnPause, so they exist only while the
            // fragment is resumed. Each += here must have a matching -= in OnPause, or handlers
            // pile up across resume cycles.
            base.OnResume();

            // The toolbar, card button, info button, membership id button and scroll view are
            // dereferenced without null checks. The three cover section views below are checked,
            // because a layout may lack them.
            this.toolbar.NavigationClick += this.ToolbarOnNavigationClick;
            this.cardButton.Click += this.CardButtonClicked;
            this.digitalCardInfoButton.Click += this.DigitalCardInfoButton_Click;
            this.membershipIdButton.Click += this.MembershipIdButtonClicked;
            this.scrollview.ScrollChange += this.ScrollChanged;

            if (this.coverSummaryView != null)
            {
                // The handler is picked from the view model state at resume and kept, so OnPause
                // removes exactly the one attached here.
                this.coverSummaryClickHandler = this.ViewModel.IsPackagedProduct || this.ViewModel.IsHospitalOnlyCover
                                                   ? new EventHandler(this.MedicalCoverTapped)
                                                   : new EventHandler(this.AncillaryCoverTapped);
                this.coverSummaryView.Click += this.coverSummaryClickHandler;
            }

            // The hospital and extras sections always open their own product sheets. Only the
            // combined summary view picks its target from the view model.
            if (this.hospitalSectionView != null)
            {
                this.hospitalSectionView.Click += this.MedicalCoverTapped;
            }

            if (this.extrasSectionView != null)
            {
                this.extrasSectionView.Click += this.AncillaryCoverTapped;
            }
        }

        public override void OnPause()
        {
            // Removes the same delegates that OnResume added, before base.OnPause runs.
            // coverSummaryClickHandler is reused so the handler removed is the one picked at
            // resume, even if the view model flags have changed since then.
            this.toolbar.NavigationClick -= this.ToolbarOnNavigationClick;
            this.cardButton.Click -= this.CardButtonClicked;
            this.digitalCardInfoButton.Click -= this.DigitalCardInfoButton_Click;
            this.membershipIdButton.Click -= this.MembershipIdButtonClicked;
            this.scrollview.ScrollChange -= this.ScrollChanged;

            if (this.coverSummaryView != null)
            {
                this.coverSummaryView.Click -= this.coverSummaryClickHandler;
            }

            if (this.hospitalSectionView != null)
            {
                this.hospitalSectionView.Click -= this.MedicalCoverTapped;
            }

            if (this.extrasSectionView != null)
            {
                this.extrasSectionView.Click -= this.AncillaryCoverTapped;
            }

            base.OnPause();
        }

        /// <summary>
        /// Attaches the events that take place after view is created and ready to be interacted with.
        /// Warning: This method is an override point.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // When the hosting activity is not MainActivity the method returns early. In that case
            // the toolbar setup, bar counts, card action handler and info bubble below are never
            // created, and the info and scroll handlers rely on cardActionHandler being set here.
            base.OnActivityCreated(savedInstanceState);

            if (!(this.Activity is MainActivity mainActivity))
            {
                return;
            }

            // The toolbar becomes the activity's action bar and is then given a back icon, an
            // accessibility description and a title, all taken from resources.
            mainActivity.SetSupportActionBar(this.toolbar);

            this.toolbar.SetNavigationIcon(Resource.Drawable.ic_back);
            this.toolbar.SetNavigationContentDescription(2131951708);
            this.toolbar.SetTitle(2131952375);

            // Starting bar counts: three for extras and four for hospital and for the single-cover
            // view. UpdateCoverSections and ShowSingleCoverSection later change the hospital and
            // single-cover counts to three for overseas users or extras-only cover.
            this.extrasBenefitView.BarCount = 3;
            this.hospitalBenefitView.BarCount = 4;
            this.paTestBenefitView.BarCount = 4;

            // The handler receives this fragment as its ICardHost. DigitalCardInfoButton_Click,
            // ScrollChanged and CardButtonClicked show and hide the bubble through it.
            this.cardActionHandler = new CardActionHandler(this);

            if (this.Context != null)
            {
                // The bubble is anchored on the info button, placed relative to the card button,
                // and shows DigitalCardInfoText as read at this moment. It is created only when a
                // Context exists. Otherwise digitalCardInfoBubble stays null.
                this.digitalCardInfoBubble = new BackgroundSpec(this.Context, this.digitalCardInfoButton, this.cardButton, this.ViewModel.DigitalCardInfoText, BackgroundSpec.BackgroundEdge.Top)
                {
                    BackgroundColor = ContextCompat.GetColor(this.Context, 2131099705),
                    Side = BackgroundSpec.BackgroundSide.End,
                    CornerRadius = 10f
                };
            }
        }

        /// <summary>
        /// Called when [create].
        /// Note: State of the fragment is saved only if OnSaveInstanceState was called after the most recent change to the state of the fragment.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Activity can be null at this point, so the application context is used as a fallback
            // for inflating the transition.
            var context = this.Activity ?? Application.Context;
            // The platform's Move transition is used for both entering and returning shared
            // elements, so shared views animate their position and size between screens.
            var transition = TransitionInflater.From(context).InflateTransition(Android.Resource.Transition.Move);
            this.SharedElementEnterTransition = transition;
            this.SharedElementReturnTransition = transition;
        }

        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            // Restoration happens only when a bundle exists and contains the scroll key written by
            // OnSaveInstanceState. Otherwise the scroll view keeps its default position.
            if (savedInstanceState == null || !savedInstanceState.ContainsKey(ScrollPositionKey))
            {
                return;
            }

            var pos = savedInstanceState.GetIntArray(ScrollPositionKey);

            if (pos != null)
            {
                if (this.scrollview == null)
                {
                    return;
                }

                // The scroll is posted instead of run at once so that it happens after the scroll
                // view has laid out its content. Scrolling before layout could be clamped to a
                // smaller content height. For example, a saved array of {0, 840} scrolls to y 840
                // once the content is measured.
                this.scrollview.Post(() => this.scrollview.ScrollTo(pos[0], pos[1]));
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // A missing scroll view saves {0, 0}, so the restore step has a well-formed
            // two-element array to read either way.
            int scrollX = this.scrollview?.ScrollX ?? 0;
            int scrollY = this.scrollview?.ScrollY ?? 0;

            outState?.PutIntArray(ScrollPositionKey, new[] { scrollX, scrollY });

            // The base state is saved only for a non-null bundle. The put above uses ?. for the
            // same reason.
            if (outState != null)
            {
                base.OnSaveInstanceState(outState);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the cached Android views before the base disposal runs, so those peers are
            // gone by the time the base class disposes the fragment itself.
            this.ReleaseAndroidReferences();
            base.Dispose(disposing);
        }

        protected override void ReleaseAndroidReferences()
        {
            // Set before any view is disposed, so a binding callback that fires during or after
            // release returns early instead of working on disposed views.
            this.fragmentDisposed = true;

            // Each cached view's managed peer is disposed and its field set to null. Fields that
            // were never found, or were already released, are skipped through the ?. operator, so
            // calling this twice does no harm to these fields.
            this.scrollview?.Dispose();
            this.scrollview = null;
            this.coverPackageText?.Dispose();
            this.coverPackageText = null;
            this.membershipNumberImageView?.Dispose();
            this.membershipNumberImageView = null;
            this.membershipNumberText?.Dispose();
            this.membershipNumberText = null;
            this.membershipTypeText?.Dispose();
            this.membershipTypeText = null;
            this.memberSinceText?.Dispose();
            this.memberSinceText = null;
            this.coverUntilText?.Dispose();
            this.coverUntilText = null;
            this.lastPaymentReceivedText?.Dispose();
            this.lastPaymentReceivedText = null;
            this.lifetimeHealthCoverText?.Dispose();
            this.lifetimeHealthCoverText = null;
            this.premiumFrequencyText?.Dispose();
            this.premiumFrequencyText = null;
            this.premiumText?.Dispose();
            this.premiumText = null;
            this.governmentRebateText?.Dispose();
            this.governmentRebateText = null;
            this.coverStatusLayout?.Dispose();
            this.coverStatusLayout = null;
            this.membershipDetailsLayout?.Dispose();
            this.membershipDetailsLayout = null;
            this.familyTypeLayout?.Dispose();
            this.familyTypeLayout = null;
            this.memberSinceLayout?.Dispose();
            this.memberSinceLayout = null;
            this.expiredSectionLayout?.Dispose();
            this.expiredSectionLayout = null;
            this.lastPaymentReceivedLayout?.Dispose();
            this.lastPaymentReceivedLayout = null;
            this.lifetimeHealthCoverLayout?.Dispose();
            this.lifetimeHealthCoverLayout = null;
            this.premiumLayout?.Dispose();
            this.premiumLayout = null;
            this.governmentRebateLayout?.Dispose();
            this.governmentRebateLayout = null;
            this.hospitalSectionView?.Dispose();
            this.hospitalSectionView = null;
            this.extrasSectionView?.Dispose();
            this.extrasSectionView = null;
            this.coverSummaryView?.Dispose();
            this.coverSummaryView = null;
            this.hospitalBenefitView?.Dispose();
            this.hospitalBenefitView = null;
            this.extrasBenefitView?.Dispose();
            this.extrasBenefitView = null;
            this.cardButton?.Dispose();
            this.cardButton = null;
            this.singleCoverSectionView?.Dispose();
            this.singleCoverSectionView = null;
            this.singleCoverTitleText?.Dispose();
            this.singleCoverTitleText = null;
            this.paTestBenefitView?.Dispose();
            this.paTestBenefitView = null;
            this.ageBasedDiscountLayout?.Dispose();
            this.ageBasedDiscountLayout = null;
            this.ageBasedDiscountText?.Dispose();
            this.ageBasedDiscountText = null;
            this.coverDetailsText?.Dispose();
            this.coverDetailsText = null;
            this.hospitalDescriptionText?.Dispose();
            this.hospitalDescriptionText = null;
            this.extrasDescriptionText?.Dispose();
            this.extrasDescriptionText = null;
            this.digitalCardNumberText?.Dispose();
            this.digitalCardNumberText = null;
            this.digitalCardNumbersLayout?.Dispose();
            this.digitalCardNumbersLayout = null;
            this.digitalCardInfoButton?.Dispose();
            this.digitalCardInfoButton = null;
            // The card action handler is only dropped and not disposed. The info bubble, in
            // contrast, is disposed on the next line.
            this.cardActionHandler = null;
            this.digitalCardInfoBubble?.Dispose();
            this.digitalCardInfoBubble = null;
            this.digitalCardHolderNumber?.Dispose();
            this.digitalCardHolderNumber = null;
            this.digitalCardNumberView?.Dispose();
            this.digitalCardNumberView = null;
            this.membershipIdButton?.Dispose();
            this.membershipIdButton = null;

            // The base class releases its own Android references last, after every view owned by
            // this fragment has been let go.
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Scrolls the changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void ScrollChanged(object sender, EventArgs e)
        {
            // Scrolling hides an open info bubble and clears the flag, so the bubble does not stay
            // pinned while the content under it moves.
            if (this.tipShowing)
            {
                this.cardActionHandler.HideTip(this.digitalCardInfoButton);
                this.tipShowing = false;
            }
        }

        /// <summary>
        /// Views the medical cover product.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void MedicalCoverTapped(object sender, EventArgs e)
        {
            // Opens the hospital product sheet. This handler is attached to the hospital section,
            // and to the summary view when the product is packaged or hospital-only.
            this.ViewModel.ShowHospitalProductSheetCommand.Execute(null);
        }

        /// <summary>
        /// Cards the button clicked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void CardButtonClicked(object sender, EventArgs e)
        {
            // A tap on the card hides an open bubble. Unlike ScrollChanged, it does not reset
            // tipShowing here.
            if (this.tipShowing)
            {
                this.cardActionHandler.HideTip(this.digitalCardInfoButton);
            }
        }

        /// <summary>
        /// Views the ancillary product.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void AncillaryCoverTapped(object sender, EventArgs e)
        {
            // Opens the extras product sheet. This handler is attached to the extras section, and
            // to the summary view when the product is neither packaged nor hospital-only.
            this.ViewModel.ShowAncillaryProductSheetCommand.Execute(null);
        }

        private void ToolbarOnNavigationClick(object sender, Toolbar.NavigationClickEventArgs navigationClickEventArgs)
        {
            if (this.Activity != null)
            {
                // The toolbar's back arrow acts like the system back button by sending the press
                // to the hosting activity. Nothing happens when the fragment is detached.
                this.Activity.OnBackPressed();
            }
        }

        /// <summary>
        /// Handles the membership id button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void MembershipIdButtonClicked(object sender, EventArgs e)
        {
            // The tap is handed to a view model command. The fragment does no work of its own for
            // this button.
            this.ViewModel.ViewCoverMembershipIdButtonTappedCommand.Execute(null);
        }

        /// <summary>
        /// DigitalCardInfoButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DigitalCardInfoButton_Click(object sender, EventArgs e)
        {
            // The bubble is shown and the flag is set before the view model is told. The bubble
            // message is then announced on its anchor view so that screen readers speak the text
            // shown in the popup.
            this.cardActionHandler.ShowTip(this.digitalCardInfoBubble);
            this.tipShowing = true;
            this.ViewModel.ViewCoverCardInfoButtonTappedCommand.Execute(null);
            this.digitalCardInfoBubble.AnchorView.AnnounceForAccessibility(this.digitalCardInfoBubble.Message);
        }

        /// <summary>
        /// Convert nullable datetime to string
        /// </summary>
        /// <param name="nullableDateTime"></param>
        /// <returns></returns>
        private string CreateString(DateTime? nullableDateTime)
        {
            // A null date becomes an empty string. Any other date is formatted in the medium style
            // by the lazily resolved formatter.
            if (!nullableDateTime.HasValue)
            {
                return string.Empty;
            }

            return this.dateUtilitiesAdapter.Value.FormatDate(nullableDateTime.Value, DateFormat2.Medium);
        }

        /// <summary>
        /// Transforms the expired text.
        /// </summary>
        /// <param name="nullableDateTime">The nullable date time.</param>
        /// <returns>The transformed string</returns>
        private string TransformExpiredText(DateTime? nullableDateTime)
        {
            // Converter for the cover expiry label. It uses the same null-to-empty rule and medium
            // date format as CreateString.
            if (!nullableDateTime.HasValue)
            {
                return string.Empty;
            }

            return this.dateUtilitiesAdapter.Value.FormatDate(nullableDateTime.Value, DateFormat2.Medium);
        }

        /// <summary>
        /// Transforms the last payment text.
        /// </summary>
        /// <param name="nullableDateTime">The nullable date time.</param>
        /// <returns>The transformed string</returns>
        private string TransformLastPaymentText(DateTime? nullableDateTime)
        {
            // Converter for the last payment label, with the same null-to-empty rule and medium
            // format as the other date converters.
            if (!nullableDateTime.HasValue)
            {
                return string.Empty;
            }

            return this.dateUtilitiesAdapter.Value.FormatDate(nullableDateTime.Value, DateFormat2.Medium);
        }

        /// <summary>
        /// Transforms the dependant text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The string with a cached only suffix added</returns>
        private string TransformDependantText(string text)
        {
            // A non-empty text is appended to the cachedOnly prefix inside span, small and white
            // font markup. A null or empty text returns the prefix alone. For example, with text
            // "Monthly" the result is the prefix followed by the markup around "Monthly".
            if (!string.IsNullOrEmpty(text))
            {
                return this.cachedOnly + "<span><small><font color=#FFFFFF>" + text + "</font></small></span>";
            }

            return this.cachedOnly;
        }

        /// <summary>
        /// Expired section display
        /// </summary>
        /// <param name="showCoverUntil"></param>
        /// <returns></returns>
        private ViewStates TransformExpiredSectionVisibility(bool showCoverUntil)
        {
            // Visible only when the flag is true and the view model currently has an expiry date.
            // It pairs with TransformExpiredSectionVisibilityByDate, which tests the same two
            // conditions from the other side.
            if (!showCoverUntil || !this.ViewModel.CoverExpires.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        private ViewStates TransformExpiredSectionVisibilityByDate(DateTime? coverExpiresDate)
        {
            // The date-driven half of the expiry section pair. It returns Gone unless the date
            // exists and ShowCoverUntil is also true.
            if (!coverExpiresDate.HasValue || !this.ViewModel.ShowCoverUntil)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        private ViewStates TransformLastPaymentReceivedVisibilityByDate(DateTime? lastPaymentReceivedDate)
        {
            // The date-driven half of the last payment pair. Both the date and
            // ShowLastPaymentReceived must hold for the layout to be visible.
            if (!lastPaymentReceivedDate.HasValue || !this.ViewModel.ShowLastPaymentReceived)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        private ViewStates TransformShowLastPaymentReceivedVisibility(bool showLastPaymentReceived)
        {
            // The flag-driven half of the last payment pair. It rechecks LastPayment on the view
            // model so its result matches the date-driven converter.
            if (!showLastPaymentReceived || !this.ViewModel.LastPayment.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// Age based discount section display
        /// </summary>
        /// <param name="ageBasedDiscount"></param>
        /// <returns></returns>
        private ViewStates TransformAgeBasedDiscountVisibility(double? ageBasedDiscount)
        {
            // The pattern "is not > 0" treats null, zero and negative values alike. For example,
            // null gives Gone, 0.0 gives Gone, and 2.5 gives Visible, but only while
            // ShowAgeBasedDiscount is true.
            if (!this.ViewModel.ShowAgeBasedDiscount || ageBasedDiscount is not > 0)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        private int TransformToExtrasCover(ExtraPaidBackRecord extrasCover)
        {
            // No extras cover means zero lit bars. Otherwise the bar count is the rank that
            // GetCoverRank returns for the record.
            if (extrasCover == null)
            {
                return 0;
            }

            return CoverLevelExtensions.GetCoverRank(extrasCover);
        }

        private int TransformToMinimalCover(MembershipDetails hospitalCover)
        {
            // No hospital cover means zero lit bars. The rank lookup also receives whether the
            // member is an OSHC or OVC user, the same condition that gives the hospital view three
            // bars instead of four.
            if (hospitalCover == null)
            {
                return 0;
            }

            return CoverLevelExtensions.GetCoverRank(hospitalCover, this.ViewModel.IsOshcUser || this.ViewModel.IsOvcUser);
        }

        /// <summary>
        /// Gets how many kinds of cover the member holds.
        /// </summary>
        /// <returns>2 for hospital and extras, 1 for one of them, otherwise 0.</returns>
        private int GetCoverCount()
        {
            // Hospital cover counts only when it has a CoverLevel, while extras cover counts
            // whenever the record exists. For example, a hospital object with a null CoverLevel
            // plus an extras record gives 1, not 2.
            bool hasHospitalCover = this.ViewModel.HospitalCover?.CoverLevel != null;

            if (hasHospitalCover && this.ViewModel.ExtrasCover != null)
            {
                return 2;
            }

            return hasHospitalCover || this.ViewModel.ExtrasCover != null ? 1 : 0;
        }

        private void UpdateCoverSections()
        {
            // The branches are checked in order. A packaged product always shows both sections,
            // whatever the count. Otherwise exactly one kind of cover switches to the single-cover
            // section. Both a count of 0 and a count of 2 fall through to the two-section layout.
            int coverCount = this.GetCoverCount();

            if (this.ViewModel.IsPackagedProduct)
            {
                this.ModifyProducText(coverCount);
                this.ShowBothCoverSections();
                return;
            }

            if (coverCount == 1)
            {
                this.ModifyProducText(coverCount);
                this.ShowSingleCoverSection();
                return;
            }

            // In the two-section case the hospital bar scale is three bars for OSHC or OVC users
            // and four otherwise. This overrides the four set in OnActivityCreated.
            bool isOverseasMember = this.ViewModel.IsOshcUser || this.ViewModel.IsOvcUser;
            this.hospitalBenefitView.BarCount = isOverseasMember ? 3 : 4;
            this.ShowBothCoverSections();
        }

        /// <summary>
        /// Adds the list of covered parties to the card.
        /// </summary>
        private void OnDigitalCardMembersCoveredChanged()
        {
            // Returns when the layout was never found or the fragment has been released, because a
            // binding callback can arrive after ReleaseAndroidReferences.
            if (this.digitalCardNumbersLayout == null || this.fragmentDisposed)
            {
                return;
            }

            // All existing rows are removed first, so each change rebuilds the list from scratch.
            // A null list leaves the container empty and skips the column layout.
            this.digitalCardNumbersLayout.RemoveAllViews();

            if (this.ViewModel.DigitalCardMembersCovered != null)
            {
                var digitalCardMembersCoveredList = this.ViewModel.DigitalCardMembersCovered.ToList();
                // The list is copied once before the loop. A single dimension resource supplies
                // the top and end margin for every row.
                int margin = Convert.ToInt32(this.Resources.GetDimension(2131166225));

                foreach (var dependent in digitalCardMembersCoveredList)
                {
                    // Each row gets a generated id because ConstraintSet addresses views by id,
                    // and the column layout below cannot constrain a view whose id is unset.
                    var textView = new TextView(new ContextThemeWrapper(this.Context, 2132017616), null, 0)
                    {
                        Id = View.GenerateViewId()
                    };

                    // The suffix is zero-padded to two digits before the name. For example, suffix
                    // 3 and name Sam give "03 - Sam", while suffix 12 stays "12 - Sam".
                    textView.Text = dependent.Suffix.ToString().PadLeft(2, '0') + " - " + dependent.Name;
                    textView.SetTextColor(Android.Graphics.Color.Black);

                    // A width of 0 in a ConstraintLayout means the width comes from the
                    // constraints. The ConstraintSet applied next stretches each row between the
                    // parent edge and the middle guideline.
                    var layoutParams = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                    {
                        TopMargin = margin,
                        MarginEnd = margin
                    };

                    textView.LayoutParameters = layoutParams;
                    textView.Gravity = GravityFlags.Start;

                    this.digitalCardNumbersLayout.AddView(textView);
                }

                // The column layout runs only after every row has been added, because it walks the
                // container's children by index.
                this.DisplayDigitalCardMembersCovered();
            }
        }

        private void DisplayDigitalCardMembersCovered()
        {
            // The number of rows is computed from the view model list, which must still match the
            // children just added. The loop below walks the container's children and assumes their
            // order follows the list.
            var membersCovered = this.ViewModel.DigitalCardMembersCovered.ToArray();
            int localToGlobalMargin = Convert.ToInt32(this.Resources.GetDimension(2131165881));
            // Rows per column is half the member count, rounded up, so the left column gets the
            // extra item. For example, 5 members give rows 3: children 0 to 2 go left and 3 and 4
            // go right. An empty list gives rows 0 and only the guideline is created.
            var rows = (int)Math.Ceiling(membersCovered.Length / 2f);

            var constraintSet = new ConstraintSet();
            // Cloning copies the constraints the children already have, so the connections below
            // are added on top of their current state instead of replacing it wholesale.
            constraintSet.Clone(this.digitalCardNumbersLayout);

            int guideLineId = View.GenerateViewId();
            constraintSet.Create(guideLineId, ConstraintSet.Vertical);
            // A vertical guideline at 50 percent of the container width divides the left and right
            // columns.
            constraintSet.SetGuidelinePercent(guideLineId, 0.5f); // setting middle of view

            for (int i = 0; i < this.digitalCardNumbersLayout.ChildCount; i++)
            {
                var view = this.digitalCardNumbersLayout.GetChildAt(i);

                if (view != null)
                {
                    // Children with an index below rows fill the left column top to bottom, and
                    // the rest fill the right column, so the list reads down the left side first.
                    if (i < rows)
                    {
                        this.ConnectLeftItemSet(constraintSet, view, i, guideLineId, localToGlobalMargin);
                    }
                    else
                    {
                        this.ConnectRightItemSet(constraintSet, view, i, guideLineId, localToGlobalMargin, rows);
                    }
                }
            }

            // Applying the set writes all the accumulated constraints back to the children in one
            // step.
            constraintSet.ApplyTo(this.digitalCardNumbersLayout);
        }

        /// <summary>
        /// Connects the left item set.
        /// </summary>
        /// <param name="constraintSet">The constraint set.</param>
        /// <param name="view">The view.</param>
        /// <param name="index">The index.</param>
        /// <param name="guildLineId">The guild line identifier.</param>
        /// <param name="localToGlobalMargin">The local to global margin.</param>
        private void ConnectLeftItemSet(ConstraintSet constraintSet, View view, int index, int guildLineId, int localToGlobalMargin)
        {
            // Parent id 0 ties the row's start edge to the container's start, and its end edge
            // goes to the guideline, so a left row spans the left half.
            constraintSet.Connect(view.Id, ConstraintSet.Start, 0, ConstraintSet.Start);
            constraintSet.Connect(view.Id, ConstraintSet.End, guildLineId, ConstraintSet.Start);

            // Rows after the first chain under the previous child, spaced by the margin. The first
            // row instead links the container's top with its own top.
            if (index != 0)
            {
                var previousView = this.digitalCardNumbersLayout.GetChildAt(index - 1);

                if (previousView != null)
                {
                    constraintSet.Connect(view.Id, ConstraintSet.Top, previousView.Id, ConstraintSet.Bottom, localToGlobalMargin);
                }
            }
            else
            {
                constraintSet.Connect(this.digitalCardNumbersLayout.Id, ConstraintSet.Top, view.Id, ConstraintSet.Top);
            }
        }

        /// <summary>
        /// Connects the right item set.
        /// </summary>
        /// <param name="constraintSet">The constraint set.</param>
        /// <param name="view">The view.</param>
        /// <param name="index">The index.</param>
        /// <param name="guildLineId">The guild line identifier.</param>
        /// <param name="localToGlobalMargin">The local to global margin.</param>
        /// <param name="rows">The rows.</param>
        private void ConnectRightItemSet(ConstraintSet constraintSet, View view, int index, int guildLineId, int localToGlobalMargin, int rows)
        {
            // Right-column rows run from the guideline to the container's end, with the margin
            // kept on the end side.
            constraintSet.Connect(view.Id, ConstraintSet.End, 0, ConstraintSet.End, localToGlobalMargin);
            constraintSet.Connect(view.Id, ConstraintSet.Start, guildLineId, ConstraintSet.End);

            // The child at index rows is the first in the right column, so it is tied to the top
            // and does not chain under the last left row. With 5 members, index 3 starts the right
            // column and index 4 chains under index 3.
            if (index == rows)
            {
                constraintSet.Connect(this.digitalCardNumbersLayout.Id, ConstraintSet.Top, view.Id, ConstraintSet.Top);
            }
            else
            {
                var previousView = this.digitalCardNumbersLayout.GetChildAt(index - 1);

                if (previousView != null)
                {
                    constraintSet.Connect(view.Id, ConstraintSet.Top, previousView.Id, ConstraintSet.Bottom, localToGlobalMargin);
                }
            }
        }

        /// <summary>
        /// Shows the hospital and extras sections.
        /// </summary>
        private void ShowBothCoverSections()
        {
            // Hides the single-cover section and shows both the hospital and extras sections.
            // These views are used without null checks here.
            this.singleCoverSectionView.Visibility = ViewStates.Gone;
            this.hospitalSectionView.Visibility = ViewStates.Visible;
            this.extrasSectionView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Shows the section for a member holding only one kind of cover.
        /// </summary>
        private void ShowSingleCoverSection()
        {
            // The reverse of ShowBothCoverSections: the single-cover section becomes visible and
            // both separate sections are hidden.
            this.singleCoverSectionView.Visibility = ViewStates.Visible;
            this.hospitalSectionView.Visibility = ViewStates.Gone;
            this.extrasSectionView.Visibility = ViewStates.Gone;

            bool hasHospitalCover = this.ViewModel.HospitalCover?.CoverLevel != null;
            // Three bars are used for OSHC or OVC users, or when there is no hospital cover with a
            // CoverLevel, meaning extras-only cover. Four bars are used for other hospital cover.
            bool useShortScale = this.ViewModel.IsOshcUser || !hasHospitalCover || this.ViewModel.IsOvcUser;
            this.paTestBenefitView.BarCount = useShortScale ? 3 : 4;

            // The single bar shows the hospital rank when hospital cover has a CoverLevel, and the
            // extras rank otherwise. This follows the same test GetCoverCount uses to decide which
            // kind of cover is present.
            this.paTestBenefitView.ActiveCount = this.ViewModel.HospitalCover?.CoverLevel != null
                                                     ? this.TransformToMinimalCover(this.ViewModel.HospitalCover)
                                                     : this.TransformToExtrasCover(this.ViewModel.ExtrasCover);
        }

        /// <summary>
        /// Modifies the produc text accordingly.
        /// </summary>
        /// <param name="coverLevel">The cover level.</param>
        private void ModifyProducText(int coverLevel)
        {
            // A packaged product gets its own title resource. For a single kind of cover the title
            // depends on whether the hospital cover has a CoverLevel. Any other case leaves the
            // title unchanged.
            if (this.ViewModel.IsPackagedProduct)
            {
                this.singleCoverTitleText.Text = this.GetString(2131952467);
            }
            else if (coverLevel == 1)
            {
                this.singleCoverTitleText.Text = this.ViewModel.HospitalCover?.CoverLevel != null
                                                     ? this.GetString(2131952629)
                                                     : this.GetString(2131952624);
            }
        }
    }
}

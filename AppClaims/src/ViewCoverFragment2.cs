/*
 * Shows a member's cover details in a fragment backed by HomeCoverViewModel. OnCreateView finds
 * the views, OnActivityCreated sets up the toolbar, the default bar counts and the card-info tip,
 * and AttachBindings pushes view model values into text and visibility one way, using converters
 * here and in the Rendering part. Click and scroll handlers are attached in OnResume and removed
 * in OnPause in matching pairs, and popupWindowDisplayed is shared by the handlers that show and
 * dismiss the tip. The scroll position goes through the instance-state bundle.
 * ReleaseAndroidReferences disposes and nulls the view fields and sets isDisposed, which the
 * member-list builder checks before touching views.
 */
namespace App.Claims
{
    using System;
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

    public partial class ViewCoverFragment2 : ViewModelFragment2<HomeCoverViewModel>, ViewTreeObserver.IOnGlobalLayoutListener, CoverTipController.ICoverTipHost
    {
        /// <summary>
        /// Bundle key under which OnSaveInstanceState stores the scroll offsets as an [x, y] int
        /// array, read back by OnViewStateRestored.
        /// </summary>
        private const string ScrollPosAttributeName = "viewcover.scrollPos";
        private TextView coverPackage;
        private ImageView statusIcon;
        private TextView membershipNumber;
        private TextView coverStatus;
        private TextView memberSince;
        private TextView coverUntil;
        private TextView lastPaymentMade;
        private TextView lifetimeHealthCover;
        private TextView premiumFrequency;
        private TextView premiumPrice;
        private TextView governmentRebatePrice;
        private TextView ageDiscountPrice;
        private FrameLayout statusIconFrame;
        private LinearLayout coverStatusLayout;
        private LinearLayout familyTypeLayout;
        private LinearLayout memberSinceLayout;
        private LinearLayout coverUntilLayout;
        private LinearLayout lastPaymentReceivedLayout;
        private LinearLayout lifetimeHealthCoverLayout;
        private LinearLayout premiumLayout;
        private LinearLayout governmentRebateLayout;
        private LinearLayout ageBasedDiscountLayout;
        private View hospitalCover;
        private View ancillaryCover;
        private View coverPackageLayout;
        private View singleCover;
        private WifiBarView2 hospitalCoverLevel;
        private WifiBarView2 extrasCoverLevel;
        private WifiBarView2 singleCoverLevel;
        private RelativeLayout rootActivating;
        private NestedScrollView viewCoverScrollView;
        private TextView singleCoverTitle;
        private TextView coverPackageTitle;
        private TextView hospitalCoverDescription;
        private TextView ancillaryCoverDescription;
        private ConstraintLayout digitalCardMemberLayout;
        private TextView digitalCardFamilyType;
        private TextView membershipType;
        private ImageButton digitalCardInfoButton;
        private TextView digitalCardNumber;
        private CoverTipController tipController;
        private CoverInfoPopup cardInfoPopup;
        private ImageButton membershipIdButton;
        private AndroidX.AppCompat.Widget.Toolbar toolbar;
        /// <summary>
        /// Set to true by ShowCardInfo. It is cleared by the scroll handler and by OnTipDismissed.
        /// RootLayoutClicked and the scroll handler dismiss the tip only while it is true.
        /// </summary>
        private bool popupWindowDisplayed;
        /// <summary>
        /// Set as the first step of ReleaseAndroidReferences. ViewDigitalCardMemberList checks it
        /// so that a binding callback arriving after release does not touch disposed views.
        /// </summary>
        private bool isDisposed;
        /// <summary>
        /// Holds the exact delegate attached to coverPackageLayout in OnResume, or null when none
        /// is attached.
        /// </summary>
        private EventHandler coverPackageClickHandler;
        /// <summary>
        /// Resolve is called from the container during field initialization, when the fragment
        /// instance is constructed. All date converters in both parts format through this instance.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateTimeService = new Lazy<IDateFormatter>(ContainerBootstrap.Container.Resolve<IDateFormatter>());
        /// <summary>
        /// Read once at construction from the application context. ConvertFrequencyToAmountString
        /// uses it as the prefix of the premium frequency text.
        /// </summary>
        private readonly string entitlementsheadertext = Android.App.Application.Context.GetString(2131952668);

        public ViewCoverFragment2()
        {
        }

        /// <summary>
        /// Constructor used by the Android runtime to wrap an existing Java-side instance. It must
        /// stay for the fragment to be recreated from a native handle.
        /// </summary>
        public ViewCoverFragment2(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
        {
        }

        public override ViewState FragmentViewState => ViewState.ViewCover;

        public override string FragmentTag => nameof(ViewCoverFragment2);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false, so the returned view is handed back to the
            // fragment machinery instead of being added to container here.
            View view = inflater.Inflate(2131558856, container, false);

            this.viewCoverScrollView = view.FindViewById<NestedScrollView>(2131362369);
            this.rootActivating = view.FindViewById<RelativeLayout>(2131364019);
            this.coverPackage = view.FindViewById<TextView>(2131362365);
            this.membershipNumber = view.FindViewById<TextView>(2131363077);
            this.memberSince = view.FindViewById<TextView>(2131363078);
            this.coverUntil = view.FindViewById<TextView>(2131362371);
            this.lastPaymentMade = view.FindViewById<TextView>(2131362807);
            this.lifetimeHealthCover = view.FindViewById<TextView>(2131362819);
            this.premiumFrequency = view.FindViewById<TextView>(2131363472);
            this.premiumPrice = view.FindViewById<TextView>(2131363470);
            this.governmentRebatePrice = view.FindViewById<TextView>(2131362648);
            this.ageDiscountPrice = view.FindViewById<TextView>(2131361933);
            this.coverStatusLayout = view.FindViewById<LinearLayout>(2131363090);
            this.familyTypeLayout = view.FindViewById<LinearLayout>(2131363091);
            this.memberSinceLayout = view.FindViewById<LinearLayout>(2131363079);
            this.coverUntilLayout = view.FindViewById<LinearLayout>(2131362363);
            this.lastPaymentReceivedLayout = view.FindViewById<LinearLayout>(2131362808);
            this.lifetimeHealthCoverLayout = view.FindViewById<LinearLayout>(2131362820);
            this.premiumLayout = view.FindViewById<LinearLayout>(2131363471);
            this.governmentRebateLayout = view.FindViewById<LinearLayout>(2131362649);
            this.ageBasedDiscountLayout = view.FindViewById<LinearLayout>(2131361986);
            this.hospitalCover = view.FindViewById<View>(2131362713);
            this.ancillaryCover = view.FindViewById<View>(2131362544);
            this.coverPackageLayout = view.FindViewById<View>(2131362130);
            this.singleCover = view.FindViewById<View>(2131363780);
            this.hospitalCoverLevel = view.FindViewById<WifiBarView2>(2131362714);
            this.extrasCoverLevel = view.FindViewById<WifiBarView2>(2131362546);
            this.singleCoverLevel = view.FindViewById<WifiBarView2>(2131363782);
            this.singleCoverTitle = view.FindViewById<TextView>(2131363784);
            this.coverPackageTitle = view.FindViewById<TextView>(2131362132);
            this.hospitalCoverDescription = view.FindViewById<TextView>(2131362720);
            this.ancillaryCoverDescription = view.FindViewById<TextView>(2131362554);
            this.digitalCardFamilyType = view.FindViewById<TextView>(2131363081);
            this.membershipType = view.FindViewById<TextView>(2131363083);
            this.digitalCardNumber = view.FindViewById<TextView>(2131362175);
            this.digitalCardMemberLayout = view.FindViewById<ConstraintLayout>(2131363086);
            this.digitalCardInfoButton = view.FindViewById<ImageButton>(2131362767);

            // FindViewById returns null when the id is absent from the inflated layout, so the
            // tint is applied only when the button exists.
            if (this.digitalCardInfoButton != null)
            {
                // The drawable is tinted before it is set on the button, so the icon appears in
                // the tint colour and not in its original colour.
                var coverIcon = ContextCompat.GetDrawable(Android.App.Application.Context, 2131231214);
                DrawableCompat.SetTint(coverIcon, ContextCompat.GetColor(Android.App.Application.Context, 2131099937));
                this.digitalCardInfoButton.SetImageDrawable(coverIcon);
            }

            this.membershipIdButton = view.FindViewById<ImageButton>(2131363088);
            this.toolbar = view.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(2131362017);

            return view;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The activity can be null when OnCreate runs, so the application context is used as a
            // fallback for inflating the transition.
            var context = this.Activity ?? Android.App.Application.Context;
            var sharedTransition = TransitionInflater.From(context).InflateTransition(17760257);

            // The same transition object is used for both shared-element entry and return, so the
            // animation back mirrors the animation in.
            this.SharedElementEnterTransition = sharedTransition;
            this.SharedElementReturnTransition = sharedTransition;
        }

        public override void OnResume()
        {
            base.OnResume();

            // These five views are dereferenced without null checks, so the inflated layout must
            // contain all of them or OnResume throws.
            this.toolbar.NavigationClick += this.BackButtonClicked;
            this.rootActivating.Click += this.RootLayoutClicked;
            this.digitalCardInfoButton.Click += this.ShowCardInfo;
            this.membershipIdButton.Click += this.ShowMembershipsAndServicesActivity;
            this.viewCoverScrollView.ScrollChange += this.DismissCardInfoButtonTipPopup;

            // The target is chosen from the view model flags at subscribe time. The delegate is
            // kept so OnPause removes exactly the one attached here.
            if (this.coverPackageLayout != null)
            {
                // For example, a packaged product or a hospital-only cover opens the hospital
                // product sheet on tap, and any other combination opens the ancillary sheet. The
                // choice is fixed until the next OnResume.
                this.coverPackageClickHandler = this.ViewModel.IsPackagedProduct || this.ViewModel.IsHospitalOnlyCover
                    ? new EventHandler(this.ShowHospitalProductSheet)
                    : new EventHandler(this.ShowAncillaryProductSheet);
                this.coverPackageLayout.Click += this.coverPackageClickHandler;
            }

            // Each handler added here has a matching removal in OnPause. Without that pairing,
            // every resume would add another copy and one tap would run the command several times.
            if (this.hospitalCover != null)
                this.hospitalCover.Click += this.ShowHospitalProductSheet;

            if (this.ancillaryCover != null)
                this.ancillaryCover.Click += this.ShowAncillaryProductSheet;
        }

        public override void OnPause()
        {
            // Uses the same method groups as OnResume. The removal works because C# delegate
            // equality compares target and method, not instance identity.
            this.toolbar.NavigationClick -= this.BackButtonClicked;
            this.rootActivating.Click -= this.RootLayoutClicked;
            this.digitalCardInfoButton.Click -= this.ShowCardInfo;
            this.membershipIdButton.Click -= this.ShowMembershipsAndServicesActivity;
            this.viewCoverScrollView.ScrollChange -= this.DismissCardInfoButtonTipPopup;

            // Removes the delegate stored in OnResume, whatever the flags are now.
            if (this.coverPackageLayout != null && this.coverPackageClickHandler != null)
            {
                this.coverPackageLayout.Click -= this.coverPackageClickHandler;
                this.coverPackageClickHandler = null;
            }

            if (this.hospitalCover != null)
                this.hospitalCover.Click -= this.ShowHospitalProductSheet;

            if (this.ancillaryCover != null)
                this.ancillaryCover.Click -= this.ShowAncillaryProductSheet;

            // Runs last, after every handler is detached, so no tap or scroll reaches this
            // fragment during the rest of the pause.
            base.OnPause();
        }

        /// <summary>
        /// Toolbar, bar counts, tip controller and popup are set up only when hosted by
        /// MainActivity. Under any other activity tipController and cardInfoPopup stay null, and
        /// ShowCardInfo would then fail.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (!(this.Activity is MainActivity activity))
            {
                return;
            }

            // Makes this fragment's toolbar the activity's action bar before its icon, content
            // description and title are set.
            activity.SetSupportActionBar(this.toolbar);
            this.toolbar.SetNavigationIcon(2131231066);
            this.toolbar.SetNavigationContentDescription(2131951714);
            this.toolbar.SetTitle(2131952400);
            // These are the starting bar counts. CoverFlagsChanged may later set
            // hospitalCoverLevel to 3 for OSHC or OVC users, and ShowSingleCover resets
            // singleCoverLevel whenever it runs.
            this.extrasCoverLevel.BarCount = 3;
            this.hospitalCoverLevel.BarCount = 4;
            this.singleCoverLevel.BarCount = 4;
            this.tipController = new CoverTipController(this);

            // The tip text is read from DigitalCardInfoText once, here. Later changes to that view
            // model property do not reach this popup.
            if (Context != null)
            {
                this.cardInfoPopup = new CoverInfoPopup(Context, this.digitalCardInfoButton, this.rootActivating, this.ViewModel.DigitalCardInfoText, CoverInfoPopup.CoverInfoPosition.Below)
                {
                    BackgroundColor = ContextCompat.GetColor(Context, 2131099705),
                    ArrowAlignment = CoverInfoPopup.CoverInfoAlignment.Start,
                    CornerRadius = 10f,
                };
            }
        }

        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            // Restores only when the key exists and holds an array. A fresh start, with a null
            // bundle, keeps the default scroll position.
            if (savedInstanceState != null && savedInstanceState.ContainsKey(ScrollPosAttributeName))
            {
                int[] position = savedInstanceState.GetIntArray(ScrollPosAttributeName);
                if (position != null)
                {
                    // Post defers the scroll until the view has been laid out. Scrolling
                    // immediately could be clamped while the content has no height yet.
                    viewCoverScrollView?.Post(() => viewCoverScrollView.ScrollTo(position[0], position[1]));
                }
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // A missing scroll view saves [0, 0], so the restore path always finds two entries at
            // indexes 0 and 1.
            var x = this.viewCoverScrollView?.ScrollX ?? 0;
            var y = this.viewCoverScrollView?.ScrollY ?? 0;
            outState?.PutIntArray(ScrollPosAttributeName, new[] { x, y });

            if (outState != null)
                base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Callback from CoverTipController through ICoverTipHost. Clearing the flag stops
        /// RootLayoutClicked and the scroll handler from dismissing a tip that is already gone.
        /// </summary>
        public void OnTipDismissed(View view, int tipIndex, bool tipClick)
        {
            popupWindowDisplayed = false;
        }

        /// <summary>
        /// Removes this listener on its first global-layout callback, so each registration fires at
        /// most once and does nothing more.
        /// </summary>
        public void OnGlobalLayout()
        {
            var observer = this.View?.ViewTreeObserver;
            observer?.RemoveOnGlobalLayoutListener(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The view wrappers are released before base.Dispose runs.
            ReleaseAndroidReferences();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Every field is disposed with ?. and then set to null, so a second call finds nulls and
        /// skips these fields. tipController is only dropped and not disposed.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            // Set before anything is disposed so that a concurrent member-list rebuild sees the
            // flag and returns early.
            this.isDisposed = true;
            this.viewCoverScrollView?.Dispose();
            this.viewCoverScrollView = null;
            this.coverPackage?.Dispose();
            this.coverPackage = null;
            this.statusIcon?.Dispose();
            this.statusIcon = null;
            this.membershipNumber?.Dispose();
            this.membershipNumber = null;
            this.coverStatus?.Dispose();
            this.coverStatus = null;
            this.memberSince?.Dispose();
            this.memberSince = null;
            this.coverUntil?.Dispose();
            this.coverUntil = null;
            this.lastPaymentMade?.Dispose();
            this.lastPaymentMade = null;
            this.lifetimeHealthCover?.Dispose();
            this.lifetimeHealthCover = null;
            this.premiumFrequency?.Dispose();
            this.premiumFrequency = null;
            this.premiumPrice?.Dispose();
            this.premiumPrice = null;
            this.governmentRebatePrice?.Dispose();
            this.governmentRebatePrice = null;
            this.statusIconFrame?.Dispose();
            this.statusIconFrame = null;
            this.coverStatusLayout?.Dispose();
            this.coverStatusLayout = null;
            this.familyTypeLayout?.Dispose();
            this.familyTypeLayout = null;
            this.memberSinceLayout?.Dispose();
            this.memberSinceLayout = null;
            this.coverUntilLayout?.Dispose();
            this.coverUntilLayout = null;
            this.lastPaymentReceivedLayout?.Dispose();
            this.lastPaymentReceivedLayout = null;
            this.lifetimeHealthCoverLayout?.Dispose();
            this.lifetimeHealthCoverLayout = null;
            this.premiumLayout?.Dispose();
            this.premiumLayout = null;
            this.governmentRebateLayout?.Dispose();
            this.governmentRebateLayout = null;
            this.hospitalCover?.Dispose();
            this.hospitalCover = null;
            this.ancillaryCover?.Dispose();
            this.ancillaryCover = null;
            this.coverPackageLayout?.Dispose();
            this.coverPackageLayout = null;
            this.hospitalCoverLevel?.Dispose();
            this.hospitalCoverLevel = null;
            this.extrasCoverLevel?.Dispose();
            this.extrasCoverLevel = null;
            this.rootActivating?.Dispose();
            this.rootActivating = null;
            this.singleCover?.Dispose();
            this.singleCover = null;
            this.singleCoverTitle?.Dispose();
            this.singleCoverTitle = null;
            this.singleCoverLevel?.Dispose();
            this.singleCoverLevel = null;
            this.ageBasedDiscountLayout?.Dispose();
            this.ageBasedDiscountLayout = null;
            this.ageDiscountPrice?.Dispose();
            this.ageDiscountPrice = null;
            this.coverPackageTitle?.Dispose();
            this.coverPackageTitle = null;
            this.hospitalCoverDescription?.Dispose();
            this.hospitalCoverDescription = null;
            this.ancillaryCoverDescription?.Dispose();
            this.ancillaryCoverDescription = null;
            this.digitalCardNumber?.Dispose();
            this.digitalCardNumber = null;
            this.digitalCardMemberLayout?.Dispose();
            this.digitalCardMemberLayout = null;
            this.digitalCardInfoButton?.Dispose();
            this.digitalCardInfoButton = null;
            this.tipController = null;
            this.cardInfoPopup?.Dispose();
            this.cardInfoPopup = null;
            this.digitalCardFamilyType?.Dispose();
            this.digitalCardFamilyType = null;
            this.membershipType?.Dispose();
            this.membershipType = null;
            this.membershipIdButton?.Dispose();
            this.membershipIdButton = null;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// All bindings are one-way, from the view model to the views. Some targets are bound from
        /// two sources: coverUntilLayout from ShowCoverUntil and CoverExpires, and
        /// lastPaymentReceivedLayout from ShowLastPaymentReceived and LastPayment. Each converter
        /// checks both values, so whichever binding fires last gives the same answer: visible only
        /// when the flag is true and the date is present.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.CoverPackage, () => this.coverPackage.Text, BindingMode.OneWay, null, null));
            // Nullable<long>.ToString() returns an empty string when there is no value, so a null
            // membership number reaches the formatter as "" and not as a null string.
            this.RegisterBinding(BindingFactory.SetBinding<long?, string>(this, () => this.ViewModel.MembershipNumber, () => this.membershipNumber.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(number => StringExtensions2.FormatAsSpacedNumberTrimmed(number.ToString())));
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.MembershipType, () => this.membershipType.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(type => StringExtensions2.ToPascalCase(type, false)));
            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, string>(this, () => this.ViewModel.MemberSince, () => this.memberSince.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.ConvertNullableDateToString));
            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, string>(this, () => this.ViewModel.CoverExpires, () => this.coverUntil.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.ConvertCoverUntilDateToString));
            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, string>(this, () => this.ViewModel.LastPayment, () => this.lastPaymentMade.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.ConvertLastPaymentDateToString));
            this.RegisterBinding(BindingFactory.SetBinding<double?, string>(this, () => this.ViewModel.LifetimeHealthCover, () => this.lifetimeHealthCover.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => value.HasValue ? FileSizeFormatter.Format(value.Value) : string.Empty));
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.PremiumFrequencyText, () => this.premiumFrequency.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.ConvertFrequencyToAmountString));
            // A null premium produces null text instead of an empty string. A value is formatted
            // as dollars through ToCurrencyForUnit.
            this.RegisterBinding(BindingFactory.SetBinding<decimal?, string>(this, () => this.ViewModel.Premium, () => this.premiumPrice.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(price => price.HasValue ? CurrencyExtensions.ToCurrencyForUnit(price.GetValueOrDefault(), UnitType.Dollar) : null));
            this.RegisterBinding(BindingFactory.SetBinding<double?, string>(this, () => this.ViewModel.GovernmentRebate, () => this.governmentRebatePrice.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => value.HasValue ? FileSizeFormatter.Format(value.Value) : string.Empty));
            this.RegisterBinding(BindingFactory.SetBinding<double?, string>(this, () => this.ViewModel.AgeBasedDiscount, () => this.ageDiscountPrice.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(value => value.HasValue ? FileSizeFormatter.Format(value.Value) : string.Empty));

            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, ViewStates>(this, () => this.ViewModel.CoverExpires, () => this.coverUntil.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(date => date.HasValue ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, ViewStates>(this, () => this.ViewModel.LastPayment, () => this.lastPaymentMade.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(date => date.HasValue ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowFamilyType, () => this.familyTypeLayout.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowMemberSince, () => this.memberSinceLayout.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowCoverUntil, () => this.coverUntilLayout.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(this.ConvertBooleanToReverseViewStates));
            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, ViewStates>(this, () => this.ViewModel.CoverExpires, () => this.coverUntilLayout.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.ConvertNullableDateToReverseViewStates));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowLastPaymentReceived, () => this.lastPaymentReceivedLayout.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(this.ConvertBooleanToLastPaymentReceivedReverseViewStates));
            this.RegisterBinding(BindingFactory.SetBinding<DateTime?, ViewStates>(this, () => this.ViewModel.LastPayment, () => this.lastPaymentReceivedLayout.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.ConvertLastPaymentDateToLastPaymentReceivedReverseViewStates));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowPremium, () => this.premiumLayout.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowLifetimeHealthCover, () => this.lifetimeHealthCoverLayout.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowGovernmentRebate, () => this.governmentRebateLayout.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<double?, ViewStates>(this, () => this.ViewModel.AgeBasedDiscount, () => this.ageBasedDiscountLayout.Visibility, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.ConvertAgeBasedDiscountToReverseViewStates));

            // The bar indexes track the cover objects directly. The three WhenSourceChanges
            // bindings below re-run CoverFlagsChanged whenever HospitalCover, ExtrasCover or
            // IsPackagedProduct changes, so the choice of panel, the title and the bar counts
            // follow any of the three.
            this.RegisterBinding(BindingFactory.SetBinding<ProductTierDetails, int>(this, () => this.ViewModel.HospitalCover, () => this.hospitalCoverLevel.ActiveBarIndex, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.GetHospitalId));
            this.RegisterBinding(BindingFactory.SetBinding<ExtraPaidBackRecord, int>(this, () => this.ViewModel.ExtrasCover, () => this.extrasCoverLevel.ActiveBarIndex, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(this.GetExtrasId));
            this.RegisterBinding(BindingFactory.SetBinding<ProductTierDetails>(this, () => this.ViewModel.HospitalCover, BindingMode.Default, null, null)
                .WhenSourceChanges(this.CoverFlagsChanged));
            this.RegisterBinding(BindingFactory.SetBinding<ExtraPaidBackRecord>(this, () => this.ViewModel.ExtrasCover, BindingMode.Default, null, null)
                .WhenSourceChanges(this.CoverFlagsChanged));
            this.RegisterBinding(BindingFactory.SetBinding<bool>(this, () => this.ViewModel.IsPackagedProduct, BindingMode.Default, false, false)
                .WhenSourceChanges(this.CoverFlagsChanged));

            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.CoverPackage, () => this.coverPackageTitle.Text, BindingMode.OneWay, null, null));
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.HospitalCoverDescription, () => this.hospitalCoverDescription.Text, BindingMode.OneWay, null, null));
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.AncillaryCoverDescription, () => this.ancillaryCoverDescription.Text, BindingMode.OneWay, null, null));
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.DigitalCardNumber, () => this.digitalCardNumber.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(number => StringExtensions2.FormatAsSpacedNumber(number)));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowFamilyType, () => this.digitalCardFamilyType.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<bool, ViewStates>(this, () => this.ViewModel.ShowFamilyType, () => this.membershipType.Visibility, BindingMode.OneWay, false, false)
                .ConvertSourceToTarget(show => show ? ViewStates.Visible : ViewStates.Gone));
            this.RegisterBinding(BindingFactory.SetBinding<string, string>(this, () => this.ViewModel.DigitalCardNumber, () => this.digitalCardNumber.Text, BindingMode.OneWay, null, null)
                .ConvertSourceToTarget(number => StringExtensions2.FormatAsSpacedNumber(number)));
            // Any change to the covered-member list rebuilds every label and re-applies the
            // two-column constraints.
            this.RegisterBinding(BindingFactory.SetBinding<System.Collections.Generic.List<NameWithSuffix>>(this, () => this.ViewModel.DigitalCardMembersCovered, BindingMode.Default, null, null)
                .WhenSourceChanges(this.ViewDigitalCardMemberList));
        }

        /// <summary>
        /// A tap anywhere on the root layout dismisses the card-info tip, but only while it is
        /// shown.
        /// </summary>
        private void RootLayoutClicked(object sender, EventArgs eventArgs)
        {
            if (this.popupWindowDisplayed)
            {
                this.tipController.DismissTip(this.digitalCardInfoButton);
            }
        }

        /// <summary>
        /// The tip is shown and the flag is set before the command runs. The tip text is then
        /// announced from the anchor view, so screen-reader users hear the content of the popup.
        /// </summary>
        private void ShowCardInfo(object sender, EventArgs e)
        {
            this.tipController.ShowTip(this.cardInfoPopup);
            this.popupWindowDisplayed = true;
            this.ViewModel.ViewCoverCardInfoButtonTappedCommand.Execute(null);
            this.cardInfoPopup.AnchorView.AnnounceForAccessibility(this.cardInfoPopup.TipText);
        }

        /// <summary>
        /// Runs on every scroll change. It dismisses the tip and clears the flag only while the tip
        /// is shown, so scrolls without an open tip do nothing.
        /// </summary>
        private void DismissCardInfoButtonTipPopup(object sender, EventArgs e)
        {
            if (this.popupWindowDisplayed)
            {
                this.tipController.DismissTip(this.digitalCardInfoButton);
                this.popupWindowDisplayed = false;
            }
        }

        private void ShowMembershipsAndServicesActivity(object sender, EventArgs e)
        {
            this.ViewModel.ViewCoverMembershipIdButtonTappedCommand.Execute(null);
        }

        /// <summary>
        /// The activity is null once the fragment is detached, so a late toolbar tap is ignored
        /// instead of throwing.
        /// </summary>
        private void BackButtonClicked(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            if (Activity != null)
            {
                this.Activity.OnBackPressed();
            }
        }

        private void ShowHospitalProductSheet(object sender, System.EventArgs e) => this.ViewModel.ShowHospitalProductSheetCommand.Execute(null);

        private void ShowAncillaryProductSheet(object sender, System.EventArgs e) => this.ViewModel.ShowAncillaryProductSheetCommand.Execute(null);

        private string ConvertNullableDateToString(DateTime? date)
        {
            if (!date.HasValue)
            {
                return string.Empty;
            }

            return this.dateTimeService.Value.FormatDate(date.Value, DateFormat2.Short);
        }

        /// <summary>
        /// Converter for the ShowCoverUntil binding. It shows the row only when the flag is true
        /// and the view model also has a CoverExpires date.
        /// </summary>
        private ViewStates ConvertBooleanToReverseViewStates(bool item)
        {
            if (item && this.ViewModel.CoverExpires.HasValue)
            {
                return ViewStates.Visible;
            }

            return ViewStates.Gone;
        }

        /// <summary>
        /// Converter for the CoverExpires binding on the same row. It applies the same two
        /// conditions from the other side, so both bindings agree.
        /// </summary>
        private ViewStates ConvertNullableDateToReverseViewStates(DateTime? item)
        {
            if (item.HasValue && this.ViewModel.ShowCoverUntil)
            {
                return ViewStates.Visible;
            }

            return ViewStates.Gone;
        }

        /// <summary>
        /// Converter for the ShowLastPaymentReceived binding. It is visible only when the flag is
        /// true and LastPayment has a value.
        /// </summary>
        private ViewStates ConvertBooleanToLastPaymentReceivedReverseViewStates(bool item)
        {
            if (item && this.ViewModel.LastPayment.HasValue)
            {
                return ViewStates.Visible;
            }

            return ViewStates.Gone;
        }

        /// <summary>
        /// Converter for the LastPayment binding on the same row. It mirrors the previous
        /// converter, so the row shows only when both the date and the flag are present.
        /// </summary>
        private ViewStates ConvertLastPaymentDateToLastPaymentReceivedReverseViewStates(DateTime? item)
        {
            if (item.HasValue && this.ViewModel.ShowLastPaymentReceived)
            {
                return ViewStates.Visible;
            }

            return ViewStates.Gone;
        }
    }
}

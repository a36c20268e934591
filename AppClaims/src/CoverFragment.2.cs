/*
 * Shows a cover summary screen as a fragment that arrives and leaves through a shared-element
 * transition. OnCreate installs one transition object as both the enter and the return transition.
 * OnCreateView caches the views and, on a fresh start, postpones the enter transition until the
 * first global layout has hidden the ratings; listeners then rotate the chevron and fade the
 * ratings in. AttachBindings pushes view model values into the cached views one way, and
 * UpdateCoverViews and DigitalCardMembersCoveredChanged rebuild the parts whose layout depends on
 * several values. While navigating back, isFragmentBack holds off Dispose and
 * ReleaseAndroidReferences until the return transition ends.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using AndroidX.Transitions;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;

namespace App.Claims
{
    /// <summary>
    /// A fragment representing the View Cover screen.
    /// </summary>
    public class CoverFragment : ViewModelFragment2<HomeCoverViewModel>, ViewTreeObserver.IOnGlobalLayoutListener, CoverTipController.ICoverTipHost
    {
        /// <summary>
        /// Bundle key for the scroll offset, stored as a two-element int array {x, y}.
        /// OnSaveInstanceState writes it and OnViewStateRestored reads it back.
        /// </summary>
        private const string ScrollPosStateBundleKey = "viewcover.scrollPos";

        /// <summary>
        /// Resolved from the Autofac container on first use. The three date converters share this
        /// one instance.
        /// </summary>
        private readonly Lazy<IDateFormatter> dateTimeFormatter = new Lazy<IDateFormatter>(() => ContainerSetup.Container.Resolve<IDateFormatter>());
        /// <summary>
        /// Set only by the view model constructor. It stays null when the fragment is created
        /// through the parameterless or JNI constructor, and the ViewModel property then falls back
        /// to the base view model.
        /// </summary>
        private readonly HomeCoverViewModel viewModel;
        /// <summary>
        /// Read once, when the fragment is constructed. PremiumFrequencyToString uses it as the
        /// prefix of the premium frequency text.
        /// </summary>
        private readonly string premiumLabel = Application.Context.GetString(2131952668);

        private TextView coverName;
        private ImageView headerImage;
        private TextView memberNumberText;
        private TextView memberNumberTextStatic;
        private TextView memberSinceText;
        private TextView coverUntilText;
        private TextView lastPaymentReceivedText;
        private TextView lifetimeHealthCoverValueText;
        private TextView premiumFrequencyText;
        private TextView premiumAmountText;
        private TextView governmentRebateText;
        private TextView ageBasedDiscountText;
        private TextView hospitalCoverTitle;
        private TextView extrasCoverTitle;
        private TextView singleCoverTitle;
        private FrameLayout headerFrameLayout;
        private LinearLayout digitalCardMemberCoveredView;
        private LinearLayout membershipCardFamilyTypeView;
        private LinearLayout membershipCardMemberSinceView;
        private LinearLayout membershipCardCoverUntilView;
        private LinearLayout membershipCardLastPaymentReceivedView;
        private LinearLayout membershipCardLifetimeHealthCoverView;
        private LinearLayout membershipCardCoverPremiumView;
        private LinearLayout membershipCardGovernmentRebateView;
        private LinearLayout membershipCardAgeBasedDiscountView;
        private View hospitalCoverSpacerView;
        private View extrasCoverSpacerView;
        private View singleCoverSpacerView;
        private WifiBarView2 hospitalCoverRatingView;
        private WifiBarView2 extrasCoverRatingView;
        private WifiBarView2 singleCoverRatingView;
        private TextView singleCoverDescription;
        private RelativeLayout cardViewMessage;
        private Button cardViewMessageChevron;
        private ScrollView scrollView;
        private LinearLayout singleCoverView;
        private LinearLayout hospitalCoverView;
        private LinearLayout extrasCoverView;
        private TextView singleCoverHeader;
        private LinearLayout packagedProductView;
        private LinearLayout hospitalProductView;
        private LinearLayout extrasProductView;
        private TextView packagedProductName;
        private TextView hospitalCoverDescription;
        private TextView ancillaryCoverDescription;
        private ConstraintLayout digitalCardMemberCoveredMembersLayout;
        private TextView digitalCardFamilyTypeTitle;
        private TextView digitalCardFamilyTypeText;
        private ImageButton viewCoverCardInfoButton;
        private TextView digitalCardNumberText;
        /// <summary>
        /// Created in OnActivityCreated with this fragment as host, so dismissals come back through
        /// OnTipDismissed.
        /// </summary>
        private CoverTipController coverTipController;
        private CoverInfoPopup cardInfoPopup;
        private ImageButton viewCoverMembershipIdButton;
        /// <summary>
        /// Set when the info button shows the tip and cleared in OnTipDismissed. It decides whether
        /// a tap on the card message hides the tip or navigates back.
        /// </summary>
        private bool isTipShowing;
        /// <summary>
        /// Set by NavigateBack just before the back press. While it is true, Dispose and
        /// ReleaseAndroidReferences return at once, so the views outlive the return animation;
        /// ReturnTransitionListener clears it.
        /// </summary>
        private bool isFragmentBack;
        /// <summary>
        /// Chevron rotation animator created in BeforeScreenTransition. CollapseArrowDismiss reads
        /// its current value, and ReleaseAndroidReferences cancels and disposes it.
        /// </summary>
        private ObjectAnimator arrowAnimator;
        private IOnApplyWindowInsetsListener applyWindowInsetsListener;
        /// <summary>
        /// Last insets applied to the scroll view padding. OnApplyWindowInsets compares against it
        /// to skip repeated identical insets.
        /// </summary>
        private WindowInsetsCompat lastInsets;
        /// <summary>
        /// Set once the Android references have been released. DigitalCardMembersCoveredChanged
        /// checks it so a late binding update does not rebuild a released layout.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoverFragment"/> class.
        /// </summary>
        public CoverFragment()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoverFragment"/> class.
        /// </summary>
        /// <param name="viewModel">The <see cref="HomeCoverViewModel"/>.</param>
        public CoverFragment(HomeCoverViewModel viewModel)
        {
            // Kept so ViewModel prefers this instance over the one the base class supplies.
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoverFragment"/> class.
        /// </summary>
        public CoverFragment(IntPtr ptr, JniHandleOwnership jni) : base(ptr, jni)
        {
        }

        /// <inheritdoc/>
        protected override HomeCoverViewModel ViewModel => viewModel ?? base.ViewModel;

        /// <inheritdoc/>
        public override ViewState FragmentViewState => ViewState.ViewCover;

        /// <inheritdoc/>
        public override string FragmentTag => "ViewCoverFragment";

        /// <inheritdoc/>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflated with attachToRoot false; the fragment framework attaches the returned view
            // itself.
            var view = inflater.Inflate(2131558855, container, false);
            // Each lookup caches a view in a field used later by the bindings, animations and
            // click handlers, and released in ReleaseAndroidReferences. FindViewById returns null
            // when the layout has no view with that id.
            scrollView = view.FindViewById<ScrollView>(2131362369);
            cardViewMessage = view.FindViewById<RelativeLayout>(2131364019);
            coverName = view.FindViewById<TextView>(2131362365);
            headerFrameLayout = view.FindViewById<FrameLayout>(2131363285);
            headerImage = view.FindViewById<ImageView>(2131362665);
            memberNumberText = view.FindViewById<TextView>(2131363075);
            memberSinceText = view.FindViewById<TextView>(2131363078);
            coverUntilText = view.FindViewById<TextView>(2131362371);
            lastPaymentReceivedText = view.FindViewById<TextView>(2131362807);
            lifetimeHealthCoverValueText = view.FindViewById<TextView>(2131362819);
            premiumFrequencyText = view.FindViewById<TextView>(2131363472);
            premiumAmountText = view.FindViewById<TextView>(2131363470);
            governmentRebateText = view.FindViewById<TextView>(2131362648);
            ageBasedDiscountText = view.FindViewById<TextView>(2131361933);
            hospitalCoverTitle = view.FindViewById<TextView>(2131362712);
            extrasCoverTitle = view.FindViewById<TextView>(2131362543);
            singleCoverTitle = view.FindViewById<TextView>(2131363781);
            singleCoverDescription = view.FindViewById<TextView>(2131363783);
            digitalCardMemberCoveredView = view.FindViewById<LinearLayout>(2131363090);
            membershipCardFamilyTypeView = view.FindViewById<LinearLayout>(2131363091);
            membershipCardMemberSinceView = view.FindViewById<LinearLayout>(2131363079);
            membershipCardCoverUntilView = view.FindViewById<LinearLayout>(2131362363);
            membershipCardLastPaymentReceivedView = view.FindViewById<LinearLayout>(2131362808);
            membershipCardLifetimeHealthCoverView = view.FindViewById<LinearLayout>(2131362820);
            membershipCardCoverPremiumView = view.FindViewById<LinearLayout>(2131363471);
            membershipCardGovernmentRebateView = view.FindViewById<LinearLayout>(2131362649);
            membershipCardAgeBasedDiscountView = view.FindViewById<LinearLayout>(2131361986);
            hospitalCoverSpacerView = view.FindViewById<View>(2131362713);
            extrasCoverSpacerView = view.FindViewById<View>(2131362544);
            singleCoverSpacerView = view.FindViewById<View>(2131363780);
            hospitalCoverRatingView = view.FindViewById<WifiBarView2>(2131362714);
            extrasCoverRatingView = view.FindViewById<WifiBarView2>(2131362546);
            singleCoverRatingView = view.FindViewById<WifiBarView2>(2131363782);
            cardViewMessageChevron = view.FindViewById<Button>(2131362528);
            singleCoverView = view.FindViewById<LinearLayout>(2131363779);
            hospitalCoverView = view.FindViewById<LinearLayout>(2131362711);
            extrasCoverView = view.FindViewById<LinearLayout>(2131362542);
            singleCoverHeader = view.FindViewById<TextView>(2131363784);
            packagedProductView = view.FindViewById<LinearLayout>(2131362133);
            hospitalProductView = view.FindViewById<LinearLayout>(2131362721);
            extrasProductView = view.FindViewById<LinearLayout>(2131362555);
            packagedProductName = view.FindViewById<TextView>(2131362132);
            hospitalCoverDescription = view.FindViewById<TextView>(2131362720);
            ancillaryCoverDescription = view.FindViewById<TextView>(2131362554);
            memberNumberText = view.FindViewById<TextView>(2131363077);
            digitalCardFamilyTypeTitle = view.FindViewById<TextView>(2131363081);
            digitalCardFamilyTypeText = view.FindViewById<TextView>(2131363083);
            digitalCardNumberText = view.FindViewById<TextView>(2131362175);
            digitalCardMemberCoveredMembersLayout = view.FindViewById<ConstraintLayout>(2131363086);
            viewCoverCardInfoButton = view.FindViewById<ImageButton>(2131362767);
            viewCoverMembershipIdButton = view?.FindViewById<ImageButton>(2131363088);

            if (coverName is not null)
            {
                // Set directly rather than waiting for a binding, so the shared name text is
                // already filled when the view is first laid out for the transition.
                coverName.Text = ViewModel.CoverPackage;
            }

            // A fragment recreated from saved state skips the setup below: there is no layout
            // listener, no chevron reset and no postponed enter transition.
            if (savedInstanceState is not null)
            {
                return view;
            }

            // Goes on only when OnCreate installed a Transition as the shared element enter
            // transition, and binds it to transition for use below.
            if (SharedElementEnterTransition is not Transition transition)
            {
                return view;
            }

            var viewTreeObserver = view.ViewTreeObserver;

            // OnGlobalLayout removes this registration on its first call and releases the
            // postponement made below, so the two steps work as a pair.
            viewTreeObserver?.AddOnGlobalLayoutListener(this);

            if (cardViewMessageChevron is not null)
            {
                // Starts the chevron at 0 degrees, the start value BeforeScreenTransition animates
                // from when it turns it to 180.
                cardViewMessageChevron.Rotation = 0;
            }

#pragma warning disable CA2000 // Dispose objects before losing scope
            // The listener holds the fragment weakly. It runs BeforeScreenTransition on start and
            // AfterScreenTransition on end, then removes itself; the transition, not this method,
            // keeps it alive, hence the suppressed dispose warning.
            transition.AddListener(new EnterTransitionListener(this));
#pragma warning restore CA2000 // Dispose objects before losing scope

            // Holds the enter transition until OnGlobalLayout has set the rating and message
            // alphas to 0, so the animation starts from the hidden state.
            PostponeEnterTransition();

            return view;
        }

        /// <inheritdoc/>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // Base first, so the fragment's View property is set before InitializeEdgeToEdgeMode
            // uses it.
            base.OnViewCreated(view, savedInstanceState);

            // Needs the created view: it attaches the insets listener to the root and sets the
            // layout flags on View.
            InitializeEdgeToEdgeMode(view);
        }

        /// <inheritdoc/>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Activity is null while the fragment is not attached, so the application context
            // serves as a fallback for the inflater.
            var context = Activity ?? Application.Context;
            // One inflated instance is assigned to both properties below, so anything NavigateBack
            // later adds to the return set also changes the object held as the enter transition.
            var transition = TransitionInflater.From(context).InflateTransition(17760257);

            SharedElementEnterTransition = transition;
            SharedElementReturnTransition = transition;
        }

        /// <inheritdoc/>
        public override void OnResume()
        {
            base.OnResume();

            // Subscribed in OnResume and removed in OnPause, so each resume cycle has exactly one
            // handler per event. The handlers use coverTipController and cardInfoPopup, which
            // OnActivityCreated builds before the first resume.
            cardViewMessage.Click += OnCardViewMessageClicked;
            viewCoverCardInfoButton.Click += OnViewCoverCardInfoButtonClicked;
            viewCoverMembershipIdButton.Click += OnViewCoverMembershipIdButtonClicked;
        }

        /// <inheritdoc/>
        public override void OnPause()
        {
            // Handlers come off before base.OnPause, mirroring the order in OnResume.
            cardViewMessage.Click -= OnCardViewMessageClicked;
            viewCoverCardInfoButton.Click -= OnViewCoverCardInfoButtonClicked;
            viewCoverMembershipIdButton.Click -= OnViewCoverMembershipIdButtonClicked;
            base.OnPause();
        }

        /// <inheritdoc/>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Makes the status bar transparent; the edge-to-edge padding in OnApplyWindowInsets
            // keeps content clear of it.
            ActivityExtensions.SetWindowFlagStatusBarTransparency(Activity);

            // The asset stream is disposed at the end of the method, after the bitmap has been
            // decoded from it.
            using var inputStream = Context.Assets.Open("InsuranceSummaryHeader.png");
            var logo = BitmapFactory.DecodeStream(inputStream);

            headerImage.SetImageBitmap(logo);

            // Binds tap commands on the product rows. The packaged row and the hospital row share
            // the hospital product sheet command; the extras row opens the ancillary sheet.
            BindingFactory2.SetCommand(packagedProductView, ResourceStrings.GetString(21220), ViewModel.ShowHospitalProductSheetCommand);
            BindingFactory2.SetCommand(hospitalProductView, ResourceStrings.GetString(21220), ViewModel.ShowHospitalProductSheetCommand);
            BindingFactory2.SetCommand(extrasProductView, ResourceStrings.GetString(21220), ViewModel.ShowAncillaryProductSheetCommand);

            coverTipController = new CoverTipController(this);

            // The popup anchors on the info button and shows below it, with cardViewMessage also
            // passed in. Its text is the DigitalCardInfoText value at this moment.
            cardInfoPopup = new CoverInfoPopup(
                Context,
                viewCoverCardInfoButton,
                cardViewMessage,
                ViewModel.DigitalCardInfoText,
                CoverInfoPopup.CoverInfoPosition.Below)
            {
                TipBackgroundColor = ContextCompat.GetColor(Context, 2131100799),
                TipTextColour = ContextCompat.GetColor(Context, 2131099705),
                TipHorizontalAnchorPosition = CoverInfoPopup.HorizontalAnchorPosition.Middle,
            };
        }

        /// <inheritdoc/>
        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            // Nothing to restore when there is no bundle or OnSaveInstanceState did not write the
            // key.
            if (savedInstanceState is null || !savedInstanceState.ContainsKey(ScrollPosStateBundleKey))
            {
                return;
            }

            var savedScrollPos = savedInstanceState.GetIntArray(ScrollPosStateBundleKey);

            if (savedScrollPos is null)
            {
                return;
            }

            // Posted so the scroll happens after the next layout, once the content has its height;
            // a ScrollTo before layout would be clamped to the still-empty range. For example, a
            // saved {0, 840} restores a vertical offset of 840 pixels.
            scrollView?.Post(() => scrollView.ScrollTo(savedScrollPos[0], savedScrollPos[1]));
        }

        /// <inheritdoc/>
        public override void OnSaveInstanceState(Bundle outState)
        {
            // A missing scroll view saves {0, 0}, so a restore always finds two values.
            var scrollPosX = scrollView is null ? 0 : scrollView.ScrollX;
            var scrollPosY = scrollView is null ? 0 : scrollView.ScrollY;

            if (outState is not null)
            {
                outState.PutIntArray(
                    ScrollPosStateBundleKey, new int[] { scrollPosX, scrollPosY });
            }

            // The key is written before the base call.
            base.OnSaveInstanceState(outState);
        }

        /// <inheritdoc/>
        public void OnGlobalLayout()
        {
            // One-shot listener: removing it first stops the alpha reset below from repeating on
            // every later layout pass.
            View.ViewTreeObserver?.RemoveOnGlobalLayoutListener(this);

            // Hides the ratings and the card message, and turns the scrollbar off, for the length
            // of the enter transition. AnimateCoverInformation and CollapseArrowDismiss restore
            // them when the transition ends.
            hospitalCoverRatingView.Alpha = 0;
            extrasCoverRatingView.Alpha = 0;
            singleCoverRatingView.Alpha = 0;
            cardViewMessage.Alpha = 0;
            scrollView.VerticalScrollBarEnabled = false;
            // Releases the postponement made in OnCreateView.
            StartPostponedEnterTransition();
        }

        /// <inheritdoc/>
        public void OnTipDismissed(View view, int tipId, bool givenByUser)
        {
            // Called by the tip controller; the next tap on the card message navigates back
            // instead of hiding the tip.
            isTipShowing = false;
        }

        /// <inheritdoc/>
        protected override void JavaFinalize()
        {
            // Finalization runs off the UI thread, so the image is cleared through RunOnUiThread,
            // where view calls are allowed.
            if (headerImage != null)
            {
                Activity.RunOnUiThread(() =>
                {
                    headerImage.SetImageDrawable(null);
                    headerImage.SetImageBitmap(null);
                });
            }

            base.JavaFinalize();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // While a back navigation is animating, disposal is left to ReturnTransitionListener.
            // It clears isFragmentBack before calling ReleaseAndroidReferences and Dispose, so
            // those calls get past this guard.
            if (isFragmentBack)
            {
                return;
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc />
        protected override void ReleaseAndroidReferences()
        {
            // Same guard as in Dispose: the views must survive until the return transition ends.
            if (isFragmentBack)
            {
                return;
            }

            // Set before anything is released, so a binding firing
            // DigitalCardMembersCoveredChanged from here on leaves the layout alone.
            disposed = true;

            // Each view is disposed and its field set to null. The null-conditional calls tolerate
            // views never found and a second call after an earlier release.
            scrollView?.Dispose();
            scrollView = null;

            coverName?.Dispose();
            coverName = null;

            headerImage?.Dispose();
            headerImage = null;

            memberNumberText?.Dispose();
            memberNumberText = null;

            memberNumberTextStatic?.Dispose();
            memberNumberTextStatic = null;

            memberSinceText?.Dispose();
            memberSinceText = null;

            coverUntilText?.Dispose();
            coverUntilText = null;

            lastPaymentReceivedText?.Dispose();
            lastPaymentReceivedText = null;

            lifetimeHealthCoverValueText?.Dispose();
            lifetimeHealthCoverValueText = null;

            premiumFrequencyText?.Dispose();
            premiumFrequencyText = null;

            premiumAmountText?.Dispose();
            premiumAmountText = null;

            governmentRebateText?.Dispose();
            governmentRebateText = null;

            hospitalCoverTitle?.Dispose();
            hospitalCoverTitle = null;

            extrasCoverTitle?.Dispose();
            extrasCoverTitle = null;

            headerFrameLayout?.Dispose();
            headerFrameLayout = null;

            digitalCardMemberCoveredView?.Dispose();
            digitalCardMemberCoveredView = null;

            membershipCardFamilyTypeView?.Dispose();
            membershipCardFamilyTypeView = null;

            membershipCardMemberSinceView?.Dispose();
            membershipCardMemberSinceView = null;

            membershipCardCoverUntilView?.Dispose();
            membershipCardCoverUntilView = null;

            membershipCardLastPaymentReceivedView?.Dispose();
            membershipCardLastPaymentReceivedView = null;

            membershipCardLifetimeHealthCoverView?.Dispose();
            membershipCardLifetimeHealthCoverView = null;

            membershipCardCoverPremiumView?.Dispose();
            membershipCardCoverPremiumView = null;

            membershipCardGovernmentRebateView?.Dispose();
            membershipCardGovernmentRebateView = null;

            hospitalCoverSpacerView?.Dispose();
            hospitalCoverSpacerView = null;

            extrasCoverSpacerView?.Dispose();
            extrasCoverSpacerView = null;

            hospitalCoverRatingView?.Dispose();
            hospitalCoverRatingView = null;

            extrasCoverRatingView?.Dispose();
            extrasCoverRatingView = null;

            cardViewMessage?.Dispose();
            cardViewMessage = null;

            cardViewMessageChevron?.Dispose();
            cardViewMessageChevron = null;

            singleCoverSpacerView?.Dispose();
            singleCoverSpacerView = null;

            singleCoverTitle?.Dispose();
            singleCoverTitle = null;

            singleCoverView?.Dispose();
            singleCoverView = null;

            hospitalCoverView?.Dispose();
            hospitalCoverView = null;

            extrasCoverView?.Dispose();
            extrasCoverView = null;

            singleCoverHeader?.Dispose();
            singleCoverHeader = null;

            singleCoverDescription?.Dispose();
            singleCoverDescription = null;

            singleCoverRatingView?.Dispose();
            singleCoverRatingView = null;

            membershipCardAgeBasedDiscountView?.Dispose();
            membershipCardAgeBasedDiscountView = null;

            ageBasedDiscountText?.Dispose();
            ageBasedDiscountText = null;

            packagedProductView?.Dispose();
            packagedProductView = null;

            hospitalProductView?.Dispose();
            hospitalProductView = null;

            extrasProductView?.Dispose();
            extrasProductView = null;

            packagedProductName?.Dispose();
            packagedProductName = null;

            hospitalCoverDescription?.Dispose();
            hospitalCoverDescription = null;

            ancillaryCoverDescription?.Dispose();
            ancillaryCoverDescription = null;

            digitalCardNumberText?.Dispose();
            digitalCardNumberText = null;

            digitalCardMemberCoveredMembersLayout?.Dispose();
            digitalCardMemberCoveredMembersLayout = null;

            viewCoverCardInfoButton?.Dispose();
            viewCoverCardInfoButton = null;

            // The controller is only dropped here, not disposed.
            coverTipController = null;

            cardInfoPopup?.Dispose();
            cardInfoPopup = null;

            digitalCardFamilyTypeTitle?.Dispose();
            digitalCardFamilyTypeTitle = null;

            digitalCardFamilyTypeText?.Dispose();
            digitalCardFamilyTypeText = null;

            // Enter and return can be one object (OnCreate assigns the same instance to both), so
            // the second access may meet a wrapper disposed by the first. The swallowed exception
            // lets the release go on.
            try
            {
                if (SharedElementEnterTransition is Transition enterTransition)
                {
                    enterTransition.Dispose();
                    SharedElementEnterTransition = null;
                }

                if (SharedElementReturnTransition is Transition returnTransition)
                {
                    returnTransition.Dispose();
                    SharedElementReturnTransition = null;
                }
            }
            catch (ObjectDisposedException)
            {
            }

            // Cancelled before disposal so no further rotation updates reach the chevron.
            arrowAnimator?.Cancel();

            arrowAnimator?.Dispose();
            arrowAnimator = null;

            lastInsets?.Dispose();
            lastInsets = null;

            applyWindowInsetsListener?.Dispose();
            applyWindowInsetsListener = null;

            viewCoverMembershipIdButton?.Dispose();
            viewCoverMembershipIdButton = null;

            // Base release runs last, after this class's fields are gone.
            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Called when the return transition starts so the rating bars do not show while the card
        /// shrinks back.
        /// </summary>
        private void HideCoverViews()
        {
            hospitalCoverRatingView.Alpha = 0;
            extrasCoverRatingView.Alpha = 0;
            singleCoverRatingView.Alpha = 0;
        }

        /// <summary>
        /// Runs at the start of the enter transition. It stops any earlier chevron animation, then
        /// turns the chevron from 0 to 180 degrees over 600 ms after a 100 ms delay.
        /// </summary>
        private void BeforeScreenTransition()
        {
            if (arrowAnimator is not null)
            {
                arrowAnimator.Cancel();
                arrowAnimator?.Dispose();
            }

            if (cardViewMessageChevron is null)
            {
                return;
            }

            // Animates the view's rotation property by name.
            arrowAnimator = ObjectAnimator.OfFloat(cardViewMessageChevron, "rotation", new float[] { 0f, 180f });

            if (arrowAnimator != null)
            {
                _ = arrowAnimator.SetDuration(600);
                arrowAnimator.StartDelay = 100;
                arrowAnimator.Start();
            }
        }

        /// <summary>
        /// Runs when the enter transition ends and reveals what OnGlobalLayout hid.
        /// </summary>
        private void AfterScreenTransition()
        {
            AnimateCoverInformation();
        }

        /// <summary>
        /// Only when the return transition is a TransitionSet: the chevron is taken out of the
        /// existing set and driven by a separately inflated transition aimed only at it, and a
        /// ReturnTransitionListener is added for cleanup. The same set is also the enter transition
        /// object.
        /// </summary>
        private void NavigateBack()
        {
            if (SharedElementReturnTransition is Transition transition
                && transition is TransitionSet set)
            {
                set.ExcludeTarget(cardViewMessageChevron, true);

                var returnTransition = TransitionInflater.From(Activity)
                    .InflateTransition(17760256);

                returnTransition.AddTarget(cardViewMessageChevron);
                _ = set.AddTransition(returnTransition);
                SharedElementReturnTransition = set;
                set.AddListener(new ReturnTransitionListener(this));
            }

            // Passes the cover name along so the matching shared text view shows it after the
            // return.
            SetEnterSharedElementCallback(new SharedElementTextCallback(ViewModel.CoverPackage));
            // Set before the back press so disposal during the pop is deferred until the return
            // transition ends.
            isFragmentBack = true;
            Activity.OnBackPressed();
        }

        /// <summary>
        /// Called at the end of the enter transition to settle the state the transition left
        /// behind.
        /// </summary>
        private void CollapseArrowDismiss()
        {
            // Chevron
            if (cardViewMessageChevron is not null)
            {
                if (arrowAnimator is not null)
                {
                    // Snaps the chevron to the animator's current value, for example 180 when the
                    // 0 to 180 run has finished, so its rotation matches where the animation
                    // stands.
                    var animatedValue = (float)arrowAnimator.AnimatedValue;
                    cardViewMessageChevron.Rotation = animatedValue;
                }
            }

            if (cardViewMessage is not null)
            {
                // Shows the card message again, reversing OnGlobalLayout's alpha of 0.
                cardViewMessage.Alpha = 1;
            }

            if (scrollView is not null)
            {
                scrollView.VerticalScrollBarEnabled = true;
            }
        }

        /// <summary>
        /// Fades all three rating bars in together over 600 ms. Their alpha was 0 from
        /// OnGlobalLayout, so each jumps to 0.3 as the animation starts and then rises to 1.
        /// </summary>
        private void AnimateCoverInformation()
        {
            CollapseArrowDismiss();

            var animatorHospitalRating = ObjectAnimator.OfFloat(
                    hospitalCoverRatingView,
                    "alpha",
                    new float[] { 0.3f, 1f });
            if (animatorHospitalRating != null)
            {
                animatorHospitalRating.SetDuration(600);
            }

            var animatorExtrasRating = ObjectAnimator.OfFloat(
                    extrasCoverRatingView,
                    "alpha",
                    new float[] { 0.3f, 1f });
            if (animatorExtrasRating != null)
            {
                animatorExtrasRating.SetDuration(600);
            }

            var animatorSingleRating = ObjectAnimator.OfFloat(
                    singleCoverRatingView,
                    "alpha",
                    new float[] { 0.3f, 1f });
            if (animatorSingleRating != null)
            {
                animatorSingleRating.SetDuration(600);
            }

            AnimatorSet animatorSet = new AnimatorSet();
            animatorSet.PlayTogether(animatorHospitalRating, animatorExtrasRating, animatorSingleRating);
            animatorSet.Start();
        }

        /// <summary>
        /// While the tip is showing, a tap on the card message only hides it; otherwise the tap
        /// starts the back navigation.
        /// </summary>
        private void OnCardViewMessageClicked(object sender, EventArgs e)
        {
            if (isTipShowing)
            {
                coverTipController.HideTip(viewCoverCardInfoButton);
                return;
            }

            NavigateBack();
        }

        /// <summary>
        /// Shows the tip, marks it as showing, runs the tapped command with a null parameter, and
        /// has the anchor announce the tip text for screen readers.
        /// </summary>
        private void OnViewCoverCardInfoButtonClicked(object sender, EventArgs e)
        {
            coverTipController.ShowTip(cardInfoPopup);
            isTipShowing = true;
            ViewModel.ViewCoverCardInfoButtonTappedCommand.Execute(null);
            cardInfoPopup.AnchorView.AnnounceForAccessibility(cardInfoPopup.TipText);
        }

        private void OnViewCoverMembershipIdButtonClicked(object sender, EventArgs e)
        {
            ViewModel.ViewCoverMembershipIdButtonTappedCommand.Execute(null);
        }

        /// <summary>
        /// The listener is created once and reused, and it holds the fragment weakly.
        /// </summary>
        private void InitializeEdgeToEdgeMode(View root)
        {
            if (applyWindowInsetsListener is null)
            {
                applyWindowInsetsListener = new WindowInsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(root, applyWindowInsetsListener);
            // Stable, fullscreen layout flags let content draw under the system bars;
            // OnApplyWindowInsets then pads the scroll view to make room.
            View.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        /// <summary>
        /// Insets equal to the last applied ones are passed through with no new padding or layout
        /// request. Otherwise the scroll view gets top and bottom padding from the system window
        /// insets; for example, top 63 and bottom 126 give padding (0, 63, 0, 126). The insets are
        /// returned unchanged.
        /// </summary>
        private WindowInsetsCompat OnApplyWindowInsets(WindowInsetsCompat insets)
        {
            WindowInsetsCompat currentLastInsets = lastInsets;

            if (ObjectsCompat.Equals(currentLastInsets, insets))
            {
                return insets;
            }

            lastInsets = insets;
            scrollView.SetPaddingRelative(0, insets.SystemWindowInsetTop, 0, insets.SystemWindowInsetBottom);
            View.RequestLayout();
            return insets;
        }

        /// <summary>
        /// Null gives an empty string; any other date uses the short date format.
        /// </summary>
        private string CovertDateTimeToString(DateTime? date)
        {
            if (date is null)
            {
                return string.Empty;
            }

            return dateTimeFormatter.Value.FormatDate(date.Value, DateFormat2.Short);
        }

        /// <summary>
        /// Null gives an empty string; otherwise the date is formatted short, the same way as
        /// CovertDateTimeToString.
        /// </summary>
        private string CovertDateTimeToShortString(DateTime? date)
        {
            if (date is null)
            {
                return string.Empty;
            }

            return dateTimeFormatter.Value.FormatDate(date.Value, DateFormat2.Short);
        }

        /// <summary>
        /// Same rule for the last payment date: empty for null, short date otherwise.
        /// </summary>
        private string LastPaymentReceivedDateTimeToString(DateTime? date)
        {
            if (date is null)
            {
                return string.Empty;
            }

            return dateTimeFormatter.Value.FormatDate(date.Value, DateFormat2.Short);
        }

        /// <summary>
        /// A null or empty frequency gives premiumLabel alone. Otherwise the result joins
        /// premiumLabel, the first resource string, the frequency and the second resource string in
        /// that order.
        /// </summary>
        private string PremiumFrequencyToString(string frequency)
        {
            if (!string.IsNullOrEmpty(frequency))
            {
                return premiumLabel + ResourceStrings.GetString(23791) + frequency + ResourceStrings.GetString(23792);
            }

            return premiumLabel;
        }

        /// <inheritdoc/>
        protected override void AttachBindings()
        {
            // Each binding goes through AddBinding after base.AttachBindings. All of them flow one
            // way, from the view model to the views, except the WhenSourceChanges ones, which run
            // a method instead of setting a view property.
            base.AttachBindings();

            // Cover name
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.CoverPackage, () => coverName.Text, BindingMode.OneWay, default, default));

            // Membership number
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.MembershipNumber, () => memberNumberText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value.HasValue ? value.Value.ToString("D10") : string.Empty));

            // Membership type
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.MembershipType, () => digitalCardFamilyTypeText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => StringExtensions2.ToPascalCase(value, false)));

            // Member since
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.MemberSince, () => memberSinceText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(CovertDateTimeToString));

            // Cover until
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.CoverExpires, () => coverUntilText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(CovertDateTimeToShortString));

            // Last payment received
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.LastPayment, () => lastPaymentReceivedText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(LastPaymentReceivedDateTimeToString));

            // Lifetime health cover value
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.LifetimeHealthCover, () => lifetimeHealthCoverValueText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value.HasValue ? FileSizeFormatter.Format(value.Value) : string.Empty));

            // Premium frequency
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.PremiumFrequencyText, () => premiumFrequencyText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(PremiumFrequencyToString));

            // Premium
            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.Premium,
                    () => premiumAmountText.TextFormatted,
                    BindingMode.OneWay,
                    default,
                    default)
                .ConvertSourceTo(value => DisplayExtensions.FormatCurrencySpanned(value)));

            // Government rebate
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.GovernmentRebate, () => governmentRebateText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value.HasValue ? FileSizeFormatter.Format(value.Value) : string.Empty));

            // Age based discount
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.AgeBasedDiscount, () => ageBasedDiscountText.Text, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value.HasValue ? FileSizeFormatter.Format(value.Value) : string.Empty));

            // Cover until date visibility
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.CoverExpires, () => coverUntilText.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value.HasValue ? ViewStates.Visible : ViewStates.Gone));

            // The last payment text is visible only when LastPayment has a value.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.LastPayment, () => lastPaymentReceivedText.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value.HasValue ? ViewStates.Visible : ViewStates.Gone));

            // Show family type visibility
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowFamilyType, () => membershipCardFamilyTypeView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Show member since visibility
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowMemberSince, () => membershipCardMemberSinceView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value ? ViewStates.Visible : ViewStates.Gone));

            // membershipCardCoverUntilView gets its visibility from two bindings, one on
            // ShowCoverUntil and one on CoverExpires. Each converter checks both values, so either
            // binding yields Visible only when the flag is true and a date exists.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowCoverUntil, () => membershipCardCoverUntilView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(ShowCoverUntilConverter));

            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.CoverExpires, () => membershipCardCoverUntilView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(CoverExpiresConverter));

            // Same paired pattern for membershipCardLastPaymentReceivedView: visible only when
            // ShowLastPaymentReceived is true and LastPayment has a value, whichever of the two
            // changed.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowLastPaymentReceived, () => membershipCardLastPaymentReceivedView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(ShowLastPaymentReceivedConverter));

            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.LastPayment, () => membershipCardLastPaymentReceivedView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(LastPaymentConverter));

            // Show premium visibility
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowPremium, () => membershipCardCoverPremiumView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Show lifetime health cover visibility
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowLifetimeHealthCover, () => membershipCardLifetimeHealthCoverView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Show government rebate visibility
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowGovernmentRebate, () => membershipCardGovernmentRebateView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Age based discount visibility
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.AgeBasedDiscount, () => membershipCardAgeBasedDiscountView.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(ViewModelAgeBasedDiscountConverter));

            // A null hospital cover gives an empty title.
            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.HospitalCover,
                    () => hospitalCoverTitle.Text,
                    BindingMode.OneWay,
                    default,
                    default)
                .ConvertSourceTo(HospitalCoverConverter));

            // The rank becomes the number of active bars, 0 when there is no hospital cover.
            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.HospitalCover,
                    () => hospitalCoverRatingView.ActiveBarIndex,
                    BindingMode.OneWay,
                    default,
                    default)
                .ConvertSourceTo(HospitalRatingConverter));

            // A null extras cover gives an empty title.
            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.ExtrasCover,
                    () => extrasCoverTitle.Text,
                    BindingMode.OneWay,
                    default,
                    default)
                .ConvertSourceTo(ExtrasConverter));

            // The extras rank becomes the number of active bars, 0 when there is no extras cover.
            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.ExtrasCover,
                    () => extrasCoverRatingView.ActiveBarIndex,
                    BindingMode.OneWay,
                    default,
                    default)
                .ConvertSourceTo(ExtrasRatingConverter));

            // The cover section layout depends on HospitalCover, ExtrasCover and
            // IsPackagedProduct, so a change to any of the three reruns UpdateCoverViews.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.HospitalCover, BindingMode.Default, default, default)
                .WhenSourceChanges(UpdateCoverViews));

            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ExtrasCover, BindingMode.Default, default, default)
                .WhenSourceChanges(UpdateCoverViews));

            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.IsPackagedProduct, BindingMode.Default, default, default)
                .WhenSourceChanges(UpdateCoverViews));

            // The packaged product row shows the same CoverPackage text as the header.
            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.CoverPackage,
                    () => packagedProductName.Text,
                    BindingMode.OneWay,
                    default,
                    default));

            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.HospitalCoverDescription,
                    () => hospitalCoverDescription.Text,
                    BindingMode.OneWay,
                    default,
                    default));

            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.AncillaryCoverDescription,
                    () => ancillaryCoverDescription.Text,
                    BindingMode.OneWay,
                    default,
                    default));

            // The digital card number is shown spaced by FormatAsSpacedNumber.
            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.DigitalCardNumber,
                    () => digitalCardNumberText.Text,
                    BindingMode.OneWay,
                    default,
                    default)
                .ConvertSourceTo(value => StringExtensions2.FormatAsSpacedNumber(value)));

            // Family type title and text both follow ShowFamilyType, as does their row.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowFamilyType, () => digitalCardFamilyTypeTitle.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value ? ViewStates.Visible : ViewStates.Gone));

            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.ShowFamilyType, () => digitalCardFamilyTypeText.Visibility, BindingMode.OneWay, default, default)
                .ConvertSourceTo(value => value ? ViewStates.Visible : ViewStates.Gone));

            AddBinding(BindingFactory.SetBinding(
                    this,
                    () => ViewModel.DigitalCardNumber,
                    () => digitalCardNumberText.Text,
                    BindingMode.OneWay,
                    default,
                    default)
                .ConvertSourceTo(value => StringExtensions2.FormatAsSpacedNumber(value)));

            // Any change to the covered members rebuilds the two-column member grid.
            AddBinding(BindingFactory.SetBinding(this, () => ViewModel.DigitalCardMembersCovered, BindingMode.Default, default, default)
                .WhenSourceChanges(DigitalCardMembersCoveredChanged));
        }

        /// <summary>
        /// Picks one of three layouts. Packaged product: the single-cover section with the packaged
        /// header. Exactly one cover: the single-cover section filled from that cover. Otherwise
        /// (none or both): separate hospital and extras sections. For example, hospital with a
        /// cover level plus extras gives offset 2, so the separate sections show.
        /// </summary>
        private void UpdateCoverViews()
        {
            // Count of present covers: 0, 1 or 2.
            int offset = CalculateHospitalAndExtrasCoverCount();

            packagedProductView.Visibility = ViewModel.IsPackagedProduct ? ViewStates.Visible : ViewStates.Gone;

            // The separate product rows hide for packaged products and when their own cover object
            // is null.
            hospitalProductView.Visibility = (ViewModel.IsPackagedProduct ||
                ViewModel.HospitalCover == null) ? ViewStates.Gone : ViewStates.Visible;

            extrasProductView.Visibility = (ViewModel.IsPackagedProduct ||
                ViewModel.ExtrasCover == null) ? ViewStates.Gone : ViewStates.Visible;

            if (ViewModel.IsPackagedProduct)
            {
                UpdateSingleCoverHeader(offset);
                ShowSeparateCoverSpacers();
                return;
            }

            if (offset == 1)
            {
                UpdateSingleCoverHeader(offset);
                UpdateSingleCoverView();
                return;
            }

            singleCoverView.Visibility = ViewStates.Gone;
            hospitalCoverView.Visibility = ViewStates.Visible;
            extrasCoverView.Visibility = ViewStates.Visible;

            var isLimitedCover = ViewModel.IsOshcUser || ViewModel.IsOvcUser;
            // Limited users (OSHC or OVC) get a 3-bar hospital scale; all others get 4.
            hospitalCoverRatingView.BarCount = isLimitedCover ? 3 : 4;

            ShowSeparateCoverSpacers();
        }

        /// <summary>
        /// Clears the member layout and adds one text view per covered member. The first ceil(n/2)
        /// members go into a left column and the rest into a right column, split by a vertical
        /// guideline at 50 percent.
        /// </summary>
        private void DigitalCardMembersCoveredChanged()
        {
            // Also returns once ReleaseAndroidReferences has run, so a late binding update leaves
            // the released layout alone.
            if (digitalCardMemberCoveredMembersLayout is null || disposed)
            {
                return;
            }

            digitalCardMemberCoveredMembersLayout.RemoveAllViews();

            if (ViewModel.DigitalCardMembersCovered != null)
            {
                // Copied to an array so the count and the order stay fixed while views are built.
                var memberCovered = ViewModel.DigitalCardMembersCovered.ToArray();
                // Left column size, rounded up; for example, 5 members give 3 on the left and 2 on
                // the right, and 0 members give 0.
                var halfMemberCovered = (int)Math.Ceiling(memberCovered.Length / 2F);
                // Dimensions come back in pixels as floats; Convert.ToInt32 rounds them to whole
                // pixels.
                var digitalCardMemberTextMarginSize = Convert.ToInt32(Resources.GetDimension(2131165896));
                var digitalCardMemberCoveredMarginSize = Convert.ToInt32(Resources.GetDimension(2131165887));
                ConstraintSet constraints;
                int guidelineId;

                foreach (var member in memberCovered)
                {
                    // Each member text view gets a generated id so ConstraintSet can refer to it.
                    // Its text is the member suffix formatted with a resource string, then a
                    // separator resource string, then the name.
                    var digitalCardMemberText = new TextView(new ContextThemeWrapper(Context, 2132017478), null, 0)
                    {
                        Id = View.GenerateViewId(),
                        Text = member.Suffix.ToString(ResourceStrings.GetString(23646)) + ResourceStrings.GetString(23662) + member.Name,
                    };

                    // Width 0 lets the start and end constraints set the width, so each text fills
                    // its column between the parent edge and the guideline.
                    var memberCoveredLayoutParams = new ConstraintLayout.LayoutParams(
                        0,
                        ViewGroup.LayoutParams.WrapContent)
                    {
                        MarginStart = digitalCardMemberTextMarginSize,
                        MarginEnd = digitalCardMemberTextMarginSize,
                    };

                    digitalCardMemberText.LayoutParameters = memberCoveredLayoutParams;
                    digitalCardMemberText.Gravity = GravityFlags.Start;

                    digitalCardMemberCoveredMembersLayout.AddView(digitalCardMemberText);
                }

                // 50%
                constraints = new ConstraintSet();
                // Starts from the constraints of the views just added, then adds the guideline and
                // the links below.
                constraints.Clone(digitalCardMemberCoveredMembersLayout);
                guidelineId = View.GenerateViewId();
                constraints.Create(guidelineId, ConstraintSet.VerticalGuideline);
                // Places the guideline at 0.5 of the width, giving two equal columns.
                constraints.SetGuidelinePercent(guidelineId, 0.5f);

                // Set Margin based on number of rows and columns
                for (var index = 0; index < digitalCardMemberCoveredMembersLayout.ChildCount; index++)
                {
                    var digitalCardMemberView = digitalCardMemberCoveredMembersLayout.GetChildAt(index);

                    if (digitalCardMemberView is null)
                    {
                        continue;
                    }

                    // Indices below halfMemberCovered form the left column, from the parent start
                    // edge to the guideline.
                    if (index < halfMemberCovered)
                    {
                        constraints.Connect(digitalCardMemberView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
                        constraints.Connect(digitalCardMemberView.Id, ConstraintSet.End, guidelineId, ConstraintSet.Start);

                        if (index == 0)
                        {
                            // Index 0 heads the left column; it gets a top-to-top link between the
                            // container and this item instead of a link to an item above.
                            constraints.Connect(digitalCardMemberCoveredMembersLayout.Id, ConstraintSet.Top, digitalCardMemberView.Id, ConstraintSet.Top);
                        }
                        else
                        {
                            var viewAbove = digitalCardMemberCoveredMembersLayout.GetChildAt(index - 1);
                            if (viewAbove is not null)
                            {
                                // Each later left-column item sits below index - 1, the item above
                                // it in the same column, with the covered-member margin.
                                constraints.Connect(digitalCardMemberView.Id, ConstraintSet.Top, viewAbove.Id, ConstraintSet.Bottom, digitalCardMemberCoveredMarginSize);
                            }
                        }
                    }
                    else
                    {
                        // Right-column items run from the guideline to the parent end edge, with
                        // the margin at the end.
                        constraints.Connect(digitalCardMemberView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, digitalCardMemberCoveredMarginSize);
                        constraints.Connect(digitalCardMemberView.Id, ConstraintSet.Start, guidelineId, ConstraintSet.End);

                        // True only for index == halfMemberCovered, the first right-column item
                        // (index 3 with 5 members). It heads its column the same way index 0 does.
                        if (index + 1 == halfMemberCovered + 1)
                        {
                            constraints.Connect(digitalCardMemberCoveredMembersLayout.Id, ConstraintSet.Top, digitalCardMemberView.Id, ConstraintSet.Top);
                        }
                        else
                        {
                            var viewAbove = digitalCardMemberCoveredMembersLayout.GetChildAt(index - 1);
                            if (viewAbove is not null)
                            {
                                // Later right-column items stack below the previous index, which
                                // is always in the same column here.
                                constraints.Connect(digitalCardMemberView.Id, ConstraintSet.Top, viewAbove.Id, ConstraintSet.Bottom, digitalCardMemberCoveredMarginSize);
                            }
                        }
                    }
                }

                // Applies every accumulated link to the layout. With no members only the guideline
                // is created.
                constraints.ApplyTo(digitalCardMemberCoveredMembersLayout);
            }
        }

        /// <summary>
        /// Hospital counts only when it has a non-null CoverLevel, while extras counts whenever its
        /// object is non-null. So a hospital object with no level plus extras gives 1, not 2.
        /// </summary>
        private int CalculateHospitalAndExtrasCoverCount()
        {
            var hasHospitalCover = ViewModel.HospitalCover?.CoverLevel is not null;

            if (hasHospitalCover && ViewModel.ExtrasCover != null)
            {
                return 2;
            }

            return hasHospitalCover || ViewModel.ExtrasCover != null ? 1 : 0;
        }

        /// <summary>
        /// Separate-sections mode: the single spacer hides and both per-cover spacers show.
        /// </summary>
        private void ShowSeparateCoverSpacers()
        {
            singleCoverSpacerView.Visibility = ViewStates.Gone;
            hospitalCoverSpacerView.Visibility = ViewStates.Visible;
            extrasCoverSpacerView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Fills the single-cover section from whichever cover is present. Hospital is preferred
        /// when it has a cover level, and the rating, title and description all follow that choice.
        /// </summary>
        private void UpdateSingleCoverView()
        {
            singleCoverSpacerView.Visibility = ViewStates.Visible;
            hospitalCoverSpacerView.Visibility = ViewStates.Gone;
            extrasCoverSpacerView.Visibility = ViewStates.Gone;

            var hasHospitalCover = ViewModel.HospitalCover?.CoverLevel is not null;
            // Extras-only is treated as limited too, so extras alone always use 3 bars, as do OSHC
            // and OVC users.
            var isLimitedCover = ViewModel.IsOshcUser || !hasHospitalCover || ViewModel.IsOvcUser;

            singleCoverRatingView.BarCount = isLimitedCover ? 3 : 4;

            singleCoverRatingView.ActiveBarIndex = hasHospitalCover ?
                HospitalRatingConverter(ViewModel.HospitalCover) :
                ExtrasRatingConverter(ViewModel.ExtrasCover);

            singleCoverTitle.Text = hasHospitalCover ?
                HospitalCoverConverter(ViewModel.HospitalCover) :
                ExtrasConverter(ViewModel.ExtrasCover);

            // The description resource depends on whether the hospital or the extras cover is
            // shown.
            var tipText = hasHospitalCover ? 2131953656 : 2131953655;
            singleCoverDescription.Text = GetString(tipText);
        }

        /// <summary>
        /// Switches to the single-cover section and sets its header. It is called only for packaged
        /// products or when offset is 1; for other offsets the header text is left unchanged.
        /// </summary>
        private void UpdateSingleCoverHeader(int offset)
        {
            singleCoverView.Visibility = ViewStates.Visible;
            hospitalCoverView.Visibility = ViewStates.Gone;
            extrasCoverView.Visibility = ViewStates.Gone;

            if (ViewModel.IsPackagedProduct)
            {
                singleCoverHeader.Text = GetString(2131952494);
                return;
            }

            if (offset == 1)
            {
                // The header follows the same hospital-first rule as UpdateSingleCoverView: a
                // hospital cover level chooses the hospital header, otherwise the extras header.
                singleCoverHeader.Text = ViewModel.HospitalCover?.CoverLevel is not null ?
                    GetString(2131952662) :
                    GetString(2131952657);
            }
        }

        /// <summary>
        /// Visible only when ShowAgeBasedDiscount is true and the value is above 0. A null value
        /// fails the comparison, so null and 0 both give Gone.
        /// </summary>
        private ViewStates ViewModelAgeBasedDiscountConverter(double? value)
        {
            if (!ViewModel.ShowAgeBasedDiscount || !(value > 0.0))
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// A null cover gives an empty label. Otherwise the label is computed with the limited-user
        /// flag for OSHC and OVC members.
        /// </summary>
        private string HospitalCoverConverter(ProductTierDetails cover)
        {
            if (cover == null)
            {
                return string.Empty;
            }

            return CoverLevelExtensions.MembershipLabel(cover, ViewModel.IsOshcUser || ViewModel.IsOvcUser);
        }

        /// <summary>
        /// Null gives an empty label; otherwise the extras cover level label.
        /// </summary>
        private string ExtrasConverter(ExtraPaidBackDetails cover)
        {
            if (cover != null)
            {
                return CoverLevelExtensions.CoverLevelLabel(cover);
            }

            return string.Empty;
        }

        /// <summary>
        /// Null gives rank 0, meaning no active bars.
        /// </summary>
        private int ExtrasRatingConverter(ExtraPaidBackDetails cover)
        {
            if (cover is null)
            {
                return 0;
            }

            return CoverLevelExtensions.CoverLevelRank(cover);
        }

        /// <summary>
        /// Null gives rank 0. Otherwise the rank uses the same limited-user flag as the label, so
        /// it fits the 3-bar scale those users see.
        /// </summary>
        private int HospitalRatingConverter(ProductTierDetails cover)
        {
            if (cover is null)
            {
                return 0;
            }

            return CoverLevelExtensions.MembershipRank(cover, ViewModel.IsOshcUser || ViewModel.IsOvcUser);
        }

        /// <summary>
        /// Pairs with CoverExpiresConverter: Visible requires this flag to be true and CoverExpires
        /// to have a value.
        /// </summary>
        private ViewStates ShowCoverUntilConverter(bool value)
        {
            if (!value || !ViewModel.CoverExpires.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// Mirror of ShowCoverUntilConverter, fired by the date instead of the flag.
        /// </summary>
        private ViewStates CoverExpiresConverter(DateTime? value)
        {
            if (!value.HasValue || !ViewModel.ShowCoverUntil)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// Pairs with LastPaymentConverter: Visible requires the flag to be true and LastPayment to
        /// have a value.
        /// </summary>
        private ViewStates ShowLastPaymentReceivedConverter(bool value)
        {
            if (!value || !ViewModel.LastPayment.HasValue)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// Mirror of ShowLastPaymentReceivedConverter, fired by the date instead of the flag.
        /// </summary>
        private ViewStates LastPaymentConverter(DateTime? value)
        {
            if (!value.HasValue || !ViewModel.ShowLastPaymentReceived)
            {
                return ViewStates.Gone;
            }

            return ViewStates.Visible;
        }

        /// <summary>
        /// Listener for the shared element enter transition.
        /// </summary>
        private class EnterTransitionListener : Java.Lang.Object, Transition.ITransitionListener
        {
            /// <summary>
            /// Weak, so the transition holding this listener does not keep a finished fragment
            /// alive.
            /// </summary>
            private readonly WeakReference<CoverFragment> _fragment;

            /// <summary>
            /// Initializes a new instance of the <see cref="EnterTransitionListener" /> class.
            /// </summary>
            /// <param name="fragment">The fragment that contains the listeners.</param>
            public EnterTransitionListener(CoverFragment fragment)
            {
                this._fragment = new WeakReference<CoverFragment>(fragment);
            }

            /// <inheritdoc />
            public void OnTransitionCancel(Transition transition)
            {
            }

            /// <inheritdoc />
            public void OnTransitionEnd(Transition transition)
            {
                // The finally block removes the listener even when AfterScreenTransition throws,
                // and even when the fragment has already been collected.
                try
                {
                    if (this._fragment.TryGetTarget(out CoverFragment fragment))
                    {
                        fragment.AfterScreenTransition();
                    }
                }
                finally
                {
                    transition.RemoveListener(this);
                }
            }

            /// <inheritdoc />
            public void OnTransitionPause(Transition transition)
            {
            }

            /// <inheritdoc />
            public void OnTransitionResume(Transition transition)
            {
            }

            /// <inheritdoc />
            public void OnTransitionStart(Transition transition)
            {
                // Starts the chevron rotation as the enter transition begins.
                if (this._fragment.TryGetTarget(out CoverFragment fragment))
                {
                    fragment.BeforeScreenTransition();
                }
            }
        }

        /// <summary>
        /// Listener for the shared element return transition.
        /// </summary>
        private class ReturnTransitionListener : Java.Lang.Object, Transition.ITransitionListener
        {
            /// <summary>
            /// Weak for the same reason as in EnterTransitionListener.
            /// </summary>
            private readonly WeakReference<CoverFragment> _fragment;

            /// <summary>
            /// Initializes a new instance of the <see cref="ReturnTransitionListener" /> class.
            /// </summary>
            /// <param name="fragment">The fragment that contains the listeners.</param>
            public ReturnTransitionListener(CoverFragment fragment)
            {
                this._fragment = new WeakReference<CoverFragment>(fragment);
            }

            /// <inheritdoc />
            public void OnTransitionCancel(Transition transition)
            {
            }

            /// <inheritdoc />
            public void OnTransitionEnd(Transition transition)
            {
                if (this._fragment.TryGetTarget(out CoverFragment fragment))
                {
                    // Cleared first because both ReleaseAndroidReferences and Dispose return early
                    // while it is true.
                    fragment.isFragmentBack = false;

                    // Release references and dissociate from the native counterpart.
                    fragment.ReleaseAndroidReferences();
                    // Disposes only after the return animation has finished with the views.
                    fragment.Dispose();
                }

                // Removed after cleanup so the listener does not fire again if the set is reused.
                transition.RemoveListener(this);
            }

            /// <inheritdoc />
            public void OnTransitionPause(Transition transition)
            {
            }

            /// <inheritdoc />
            public void OnTransitionResume(Transition transition)
            {
            }

            /// <inheritdoc />
            public void OnTransitionStart(Transition transition)
            {
                // Hides the rating bars as the return animation begins.
                if (this._fragment.TryGetTarget(out CoverFragment fragment))
                {
                    fragment.HideCoverViews();
                }
            }
        }

        /// <summary>
        /// Shared element callback that animates the chevron and sets the cover name.
        /// </summary>
        private class SharedElementTextCallback : SharedElementCallback
        {
            /// <summary>
            /// Chooses the direction of the chevron animation: true turns it from 180 down to 0,
            /// false from 0 up to 180.
            /// </summary>
            private readonly bool expand;
            /// <summary>
            /// Cover name written into the shared text view once the shared elements settle.
            /// </summary>
            private readonly string text;

            // Is first enter
            private bool isEnter;

            /// <summary>
            /// Initializes a new instance of the <see cref="SharedElementTextCallback" /> class.
            /// </summary>
            /// <param name="expand">Whether the chevron animates as expanding.</param>
            /// <param name="cover">The cover name.</param>
            private SharedElementTextCallback(bool expand, string cover)
            {
                // The public constructor always passes expand as true.
                this.expand = expand;
                this.text = cover;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SharedElementTextCallback" /> class.
            /// </summary>
            /// <param name="cover">The cover name.</param>
            public SharedElementTextCallback(string cover)
                : this(true, cover)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="SharedElementTextCallback" /> class.
            /// </summary>
            public SharedElementTextCallback(IntPtr ptr, JniHandleOwnership jni) : base(ptr, jni)
            {
            }

            /// <inheritdoc />
            public override void OnSharedElementEnd(IList<string> sharedElementNames, IList<View> sharedElements, IList<View> sharedSnapshots)
            {
                // Once the chevron has animated, later calls return at once and leave both the
                // chevron and the text alone. If no chevron was found, isEnter stays false and the
                // next call tries again.
                if (isEnter || sharedElements is null)
                {
                    return;
                }

                // Finds the chevron by comparing each shared element's transition name with a
                // resource string.
                var arrow = sharedElements.FirstOrDefault(
                  view => ViewCompat.GetTransitionName(view) == ResourceStrings.GetString(21140));

                // Expand/collapse membership card chevron animation.
                if (arrow is not null)
                {
                    // With expand true, expanded is 180 and collapsed is 0.
                    float expanded = expand ? 180f : 0f, collapsed = expand ? 0f : 180f;

                    var res = Application.Context.Resources;
                    // Falls back to 200 ms when there are no resources; otherwise the platform
                    // medium animation time.
                    var durationInt = res is null ? 200 : res.GetInteger(Android.Resource.Integer.ConfigMediumAnimTime);

                    // Sets the start angle directly so the first frame does not flash the old
                    // rotation.
                    arrow.Rotation = expanded;
                    ObjectAnimator animator = ObjectAnimator.OfFloat(
                      arrow,
                      "rotation",
                      new float[] { expanded, collapsed });

                    // Integer arithmetic: the delay is a third of the time and the duration two
                    // thirds minus 100. For 400 the delay is 133 and the duration 166; for the 200
                    // fallback the delay is 66 and the duration 32.
                    animator.SetDuration((durationInt / 3 * 2) - 100);
                    animator.StartDelay = durationInt / 3;
                    animator.Start();

                    this.isEnter = true;
                }

                // The cover name view is also found by transition name; the as cast yields null if
                // that element is not a TextView.
                var cover = sharedElements.FirstOrDefault(
                  view => ViewCompat.GetTransitionName(view) == ResourceStrings.GetString(21159)) as TextView;

                if (cover is not null)
                {
                    cover.Text = text;
                }

                base.OnSharedElementEnd(sharedElementNames, sharedElements, sharedSnapshots);
            }
        }

        /// <summary>
        /// Listener that applies window insets to the fragment.
        /// </summary>
        private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            /// <summary>
            /// Weak, so the view holding this listener does not keep the fragment alive. It is null
            /// when the JNI constructor created the listener.
            /// </summary>
            private readonly WeakReference<CoverFragment> _fragment;

            /// <summary>
            /// Initializes a new instance of the <see cref="WindowInsetsListener" /> class.
            /// </summary>
            /// <param name="fragment">The fragment that contains the view.</param>
            public WindowInsetsListener(CoverFragment fragment)
            {
                this._fragment = new WeakReference<CoverFragment>(fragment);
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="WindowInsetsListener" /> class.
            /// </summary>
            public WindowInsetsListener(IntPtr ptr, JniHandleOwnership jni) : base(ptr, jni)
            {
            }

            /// <inheritdoc />
            public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat insetsCompat)
            {
                // With no fragment, because of the JNI constructor or a collected target, the
                // insets pass through unchanged.
                if (_fragment is null || !_fragment.TryGetTarget(out CoverFragment fragment))
                {
                    return insetsCompat;
                }

                return fragment.OnApplyWindowInsets(insetsCompat);
            }
        }
    }
}

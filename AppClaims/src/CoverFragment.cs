/*
 * Shows a member's cover details in a fragment. OnCreateView caches every view in a field, and
 * AttachBindings ties each view's text or visibility to a HomeScreenViewModel property; helper
 * methods rebuild the hospital and extras rows and the digital card member grid when their source
 * properties change. Entry uses a postponed shared-element Move transition: OnGlobalLayout hides
 * the card and level bars and resumes the transition, then ViewTransitionListener rotates the
 * arrow and fades the bars back in. Tapping the card sets up the return transition and goes back,
 * and isExitTransitionRunning makes Dispose and ReleaseAndroidReferences return early until
 * CoverTransitionListener clears it and releases the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Util;
using AndroidX.Core.View;
using AndroidX.Transitions;
using Autofac;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
using Resource = Bravavel.Mobile.MyBravavel.Droid.Resource;

namespace App.Claims
{
    /// <summary>
    /// Also serves as its own global-layout listener, used once to resume the postponed enter
    /// transition, and as the host passed to CardActionHandler, whose OnTipDismissed callback
    /// clears the info-tip flag.
    /// </summary>
    public class CoverFragment : BaseFragment<HomeScreenViewModel>, ViewTreeObserver.IOnGlobalLayoutListener, CardActionHandler.ICardHost
    {
        /// <summary>
        /// Key under which OnSaveInstanceState stores the scroll offset as a two-element int array,
        /// x first and then y.
        /// </summary>
        const string ScrollPositionKey = "viewcover.scrollPos";

        /// <summary>
        /// Resolved from the container on first use, so the lookup happens only when a date binding
        /// first formats a non-null value.
        /// </summary>
        readonly Lazy<IDateFormatter> dateConversionService = new Lazy<IDateFormatter>(() => ContainerBootstrap.Container.Resolve<IDateFormatter>());

        /// <summary>
        /// Set only by the view-model constructor; when it is null, the ViewModel property falls
        /// back to the base class's instance.
        /// </summary>
        readonly HomeScreenViewModel viewModel;

        /// <summary>
        /// View references are looked up in OnCreateView, then disposed and set to null in
        /// ReleaseAndroidReferences, so they are null after a release.
        /// </summary>
        TextView nameText;
        ImageView imageView;

        TextView membershipText;
        TextView membershipTypeText;
        TextView memberSinceText;
        TextView coverUntilText;
        TextView lastPaymentText;
        TextView lifetimeHealthCoverApprovedDateText;
        TextView premiumFrequencyTextView;
        TextView premiumTextView;
        TextView rebateAmountText;
        TextView ageBasedDiscountAmountText;
        TextView hospitalLevelText;
        TextView extrasLevelText;
        TextView singleCoverLevelText;

        FrameLayout rootFrameLayout;
        LinearLayout nameLayout;
        LinearLayout membershipTypeLayout;
        LinearLayout memberSinceLayout;
        LinearLayout coverUntilLayout;
        LinearLayout lastPaymentLayout;
        LinearLayout lifetimeHealthCoverApprovedDateLayout;
        LinearLayout premiumLayout;
        LinearLayout rebateLayout;
        LinearLayout ageBasedDiscountLayout;

        /// <summary>
        /// Separators 1 and 2 are shown with the separate hospital and extras rows, and separator 3
        /// with the single combined row.
        /// </summary>
        View hospitalExtrasSeperator1;
        View hospitalExtrasSeperator2;
        View hospitalExtrasSeperator3;

        /// <summary>
        /// UpdateCoverRows and ShowSingleCoverRow set BarCount to 3 or 4, and ActiveCount comes
        /// from the cover rank of the matching cover.
        /// </summary>
        WifiBarView2 hospitalPackageLevelIndicatorImageView;
        WifiBarView2 extrasPackageLevelIndicatorImageView;
        WifiBarView2 singleCoverImageView;

        TextView oldPackageCover;

        RelativeLayout cardLayout;

        Button arrowButton;

        ScrollView scrollView;

        LinearLayout singleCoverRowLayout;
        LinearLayout hospitalRowLayout;
        LinearLayout extrasRowLayout;
        TextView singleCoverLabelTextView;
        LinearLayout hospitalHeader;
        LinearLayout hospitalLabelLayout;
        LinearLayout extrasLabelLayout;
        TextView typeTitleTextView;
        TextView hospitalLabelTextView;
        TextView extrasLabelTextView;

        ConstraintLayout digitalCardMembersLayout;

        TextView digitalCardMemberHeader;
        TextView digitalCardNumberHeader;

        ImageButton cardLayoutInfoButton;
        TextView digitalCardNumber;

        /// <summary>
        /// Created in OnActivityCreated. It shows the info tip, and it returns focus to the info
        /// button when the card is tapped while the tip is up.
        /// </summary>
        CardActionHandler accessibilityModalFocusHelper;
        /// <summary>
        /// Info tip anchored to the info button and the card, built in OnActivityCreated from the
        /// view model's digital card info text.
        /// </summary>
        BackgroundSpec accessibilityInfoTip;
        ImageButton tileLeftButton;
        /// <summary>
        /// True from DisplayInfoTip until OnTipDismissed. While it is true, a card tap restores
        /// focus instead of starting the return transition.
        /// </summary>
        bool isInfoTipShowing;
        /// <summary>
        /// Set in PrepareReturnTransition and cleared by CoverTransitionListener when the return
        /// transition ends. While it is set, Dispose and ReleaseAndroidReferences do nothing, so
        /// the views stay alive for the exit animation.
        /// </summary>
        bool isExitTransitionRunning;
        /// <summary>
        /// Arrow rotation for the enter transition. ResetArrowViews reads its current value, and
        /// ReleaseAndroidReferences cancels and disposes it.
        /// </summary>
        ObjectAnimator arrowAnimator;
        /// <summary>
        /// Created once and kept across view recreation, so SetWindowInsetsListener attaches the
        /// same listener instance to each new root view.
        /// </summary>
        IOnApplyWindowInsetsListener windowInsetsListener;
        /// <summary>
        /// Last insets applied to the scroll view's padding. OnWindowInsetChanged skips all work
        /// when the new insets equal these.
        /// </summary>
        WindowInsetsCompat mLastInsets;

        /// <summary>
        /// Shown alone as the premium frequency text when no frequency is given, and used as the
        /// prefix of the message when one is.
        /// </summary>
        readonly string noCoverSectionMessage;

        /// <summary>
        /// Set at the start of ReleaseAndroidReferences. From then on,
        /// UpdateCoveredMembersForDigitalCard returns early, so a late binding callback never
        /// touches the released member grid.
        /// </summary>
        bool referencesReleased;

        /// <summary>
        /// Every constructor reads the same message from the application context, so it is
        /// available before the fragment is attached to an activity.
        /// </summary>
        public CoverFragment()
        {
            noCoverSectionMessage = Application.Context.GetString(Resource.String.benefits_none);
        }

        public CoverFragment(HomeScreenViewModel viewModel)
        {
            noCoverSectionMessage = Application.Context.GetString(Resource.String.benefits_none);
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Runtime constructor for wrapping an existing Java instance. The view model field stays
        /// null here, so ViewModel comes from the base class.
        /// </summary>
        public CoverFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            noCoverSectionMessage = Application.Context.GetString(Resource.String.benefits_none);
        }

        protected override HomeScreenViewModel ViewModel => viewModel ?? base.ViewModel;

        public override ViewState FragmentViewState => ViewState.ViewCover;

        public override string FragmentTag => "MainFragment_tag";

        /// <summary>
        /// Inflates the layout without attaching it and caches every view the class uses. On a
        /// fresh creation with a shared-element transition set, entry is postponed: the arrow
        /// starts at zero rotation, the transition gets a listener, and OnGlobalLayout resumes it
        /// after the first layout pass.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.view_cover, container, false);
            scrollView = view.FindViewById<ScrollView>(Resource.Id.viewCoverScrollView);
            cardLayout = view.FindViewById<RelativeLayout>(Resource.Id.benefitsCardLayout);
            nameText = view.FindViewById<TextView>(Resource.Id.viewCoverName);
            rootFrameLayout = view.FindViewById<FrameLayout>(Resource.Id.benefitsRootLayout);
            imageView = view.FindViewById<ImageView>(Resource.Id.coverImageView);
            membershipText = view.FindViewById<TextView>(Resource.Id.viewCoverMembershipNumber);
            memberSinceText = view.FindViewById<TextView>(Resource.Id.viewCoverMemberSince);
            coverUntilText = view.FindViewById<TextView>(Resource.Id.viewCoverCoverUntil);
            lastPaymentText = view.FindViewById<TextView>(Resource.Id.viewCoverLastPayment);
            lifetimeHealthCoverApprovedDateText = view.FindViewById<TextView>(Resource.Id.viewCoverLifetimeHealthCover);
            premiumFrequencyTextView = view.FindViewById<TextView>(Resource.Id.viewCoverPremiumFrequency);
            premiumTextView = view.FindViewById<TextView>(Resource.Id.viewCoverPremium);
            rebateAmountText = view.FindViewById<TextView>(Resource.Id.viewCoverGovernmentRebateAmount);
            ageBasedDiscountAmountText = view.FindViewById<TextView>(Resource.Id.viewCoverAgeBasedDiscountAmount);
            hospitalLevelText = view.FindViewById<TextView>(Resource.Id.viewCoverHospitalLevel);
            extrasLevelText = view.FindViewById<TextView>(Resource.Id.viewCoverExtrasLevel);
            singleCoverLevelText = view.FindViewById<TextView>(Resource.Id.viewCoverHospitalAndExtrasLevel);
            oldPackageCover = view.FindViewById<TextView>(Resource.Id.viewCoverOldPackageInfo);

            nameLayout = view.FindViewById<LinearLayout>(Resource.Id.viewCoverNameLayout);
            membershipTypeLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsMembershipTypeContainer);
            memberSinceLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsMemberSinceContainer);
            coverUntilLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsCoverUntilContainer);
            lastPaymentLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsLastPaymentReceivedContainer);
            lifetimeHealthCoverApprovedDateLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsLifetimeHealthContainer);
            premiumLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsPremiumContainer);
            rebateLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsGovernmentRebateContainer);
            ageBasedDiscountLayout = view.FindViewById<LinearLayout>(Resource.Id.viewCoverAgeBasedDiscountLayout);

            hospitalExtrasSeperator1 = view.FindViewById<View>(Resource.Id.hospitalExtrasSeperator1);
            hospitalExtrasSeperator2 = view.FindViewById<View>(Resource.Id.hospitalExtrasSeperator2);
            hospitalExtrasSeperator3 = view.FindViewById<View>(Resource.Id.hospitalExtrasSeperator3);

            hospitalPackageLevelIndicatorImageView = view.FindViewById<WifiBarView2>(Resource.Id.viewCoverHospitalPackageLevelIndicatorImageView);
            extrasPackageLevelIndicatorImageView = view.FindViewById<WifiBarView2>(Resource.Id.viewCoverExtrasPackageLevelIndicatorImageView);
            singleCoverImageView = view.FindViewById<WifiBarView2>(Resource.Id.viewCoverHospitalAndExtrasPackageLevelIndicatorImageView);

            arrowButton = view.FindViewById<Button>(Resource.Id.viewCoverArrowButton);

            singleCoverRowLayout = view.FindViewById<LinearLayout>(Resource.Id.viewCoverHospitalAndExtrasButtonLayout);
            hospitalRowLayout = view.FindViewById<LinearLayout>(Resource.Id.viewCoverHospitalButtonLayout);
            extrasRowLayout = view.FindViewById<LinearLayout>(Resource.Id.viewCoverExtrasButtonLayout);
            singleCoverLabelTextView = view.FindViewById<TextView>(Resource.Id.viewCoverHospitalAndExtrasDescription);
            hospitalHeader = view.FindViewById<LinearLayout>(Resource.Id.buttonHospitalLayout);
            hospitalLabelLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsHospitalLabel);
            extrasLabelLayout = view.FindViewById<LinearLayout>(Resource.Id.benefitsExtrasLabel);

            typeTitleTextView = view.FindViewById<TextView>(Resource.Id.viewCoverTypeTitle);
            hospitalLabelTextView = view.FindViewById<TextView>(Resource.Id.viewCoverHospitalLabelTextView);
            extrasLabelTextView = view.FindViewById<TextView>(Resource.Id.viewCoverExtrasDescription);

            digitalCardMemberHeader = view.FindViewById<TextView>(Resource.Id.benefitsMembershipCardMembersHeader);
            digitalCardNumberHeader = view.FindViewById<TextView>(Resource.Id.benefitsMembershipCardNumberHeader);
            digitalCardNumber = view.FindViewById<TextView>(Resource.Id.viewCoverDigitalMemberNumber);
            digitalCardMembersLayout = view.FindViewById<ConstraintLayout>(Resource.Id.benefitsMembershipCardGridLayout);
            cardLayoutInfoButton = view.FindViewById<ImageButton>(Resource.Id.viewCoverInfoButton);
            tileLeftButton = view?.FindViewById<ImageButton>(Resource.Id.viewCoverLeftButton);

            // Filled straight from the view model here; the CoverPackage binding in AttachBindings
            // also writes this view.
            if (nameText != null)
            {
                nameText.Text = ViewModel.CoverPackage;
            }

            // Only a fresh creation postpones entry. After a state restore, no layout listener is
            // added and the transition is not postponed.
            if (savedInstanceState == null)
            {
                if (SharedElementEnterTransition is Transition sharedElementEnterTransition)
                {
                    var viewTreeObserver = view.ViewTreeObserver;
                    if (viewTreeObserver != null)
                    {
                        viewTreeObserver.AddOnGlobalLayoutListener(this);
                    }

                    if (arrowButton != null)
                    {
                        arrowButton.Rotation = 0;
                    }

                    // The listener starts the arrow rotation when the transition begins and fades
                    // the level bars in when it ends.
                    sharedElementEnterTransition.AddListener(new ViewTransitionListener(this));
                    // Entry stays paused until OnGlobalLayout calls StartPostponedEnterTransition.
                    PostponeEnterTransition();
                }
            }

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The insets listener is attached to each newly created root view.
            SetWindowInsetsListener(view);
        }

        /// <summary>
        /// Uses the platform Move transition for both the entering and the returning shared
        /// elements. The application context is used when no activity is attached yet.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var context = (Activity != null) ? Activity : Application.Context;

            Transition gsTransition = TransitionInflater.From(context).InflateTransition(Android.Resource.Transition.Move);

            SharedElementEnterTransition = gsTransition;
            SharedElementReturnTransition = gsTransition;
        }

        /// <summary>
        /// Handlers are subscribed here and unsubscribed in OnPause, so each resume leaves exactly
        /// one subscription per view.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            cardLayout.Click += CardLayoutClicked;
            cardLayoutInfoButton.Click += DisplayInfoTip;
            tileLeftButton.Click += CardLayoutMemberNumberClicked;
        }

        public override void OnPause()
        {
            cardLayout.Click -= CardLayoutClicked;
            cardLayoutInfoButton.Click -= DisplayInfoTip;
            tileLeftButton.Click -= CardLayoutMemberNumberClicked;

            base.OnPause();
        }

        /// <summary>
        /// Loads the cover image from an asset, binds the header commands and builds the info-tip
        /// helpers. All of this sits inside the using block, so the asset stream stays open until
        /// the tip has been built.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            DisplayExtensions.GetActivityScreenSize(Activity);

            // Set the cover image.
            using (var stream = Context.Assets.Open(StringTable3.Get(14259)))
            {
                var bitmap = Android.Graphics.BitmapFactory.DecodeStream(stream);
                imageView.SetImageBitmap(bitmap);

                // The hospital header and the hospital label both open the hospital product sheet;
                // the extras label opens the ancillary product sheet.
                BindingFactory.BindCommand(hospitalHeader, StringTable3.Get(14118), this.ViewModel.ShowHospitalProductSheetCommand);

                BindingFactory.BindCommand(hospitalLabelLayout, StringTable3.Get(14118), this.ViewModel.ShowHospitalProductSheetCommand);

                BindingFactory.BindCommand(extrasLabelLayout, StringTable3.Get(14118), this.ViewModel.ShowAncillaryProductSheetCommand);

                this.accessibilityModalFocusHelper = new CardActionHandler(this);

                this.accessibilityInfoTip = new BackgroundSpec(this.Context, this.cardLayoutInfoButton, this.cardLayout, this.ViewModel.DigitalCardInfoText, BackgroundSpec.BackgroundEdge.Bottom)
                {
                    TextColor = AndroidX.Core.Content.ContextCompat.GetColor(this.Context, Resource.Color.DarkGray),
                    BackgroundColor = AndroidX.Core.Content.ContextCompat.GetColor(this.Context, Resource.Color.BravavelBlueInfoTip),
                    Side = BackgroundSpec.BackgroundSide.End
                };
            }
        }

        /// <summary>
        /// Restores a scroll offset stored as an [x, y] array. A missing bundle, key or array
        /// leaves the scroll position as it is.
        /// </summary>
        public override void OnViewStateRestored(Bundle savedInstanceState)
        {
            base.OnViewStateRestored(savedInstanceState);

            if (savedInstanceState == null)
            {
                return;
            }

            if (!savedInstanceState.ContainsKey(StringTable3.Get(14136)))
            {
                return;
            }

            var scrollOffsets = savedInstanceState.GetIntArray(StringTable3.Get(14136));

            if (scrollOffsets != null)
            {
                // Posted so the scroll runs after the view has been laid out; scrolling earlier
                // would apply to content that has no size yet.
                scrollView?.Post(() => scrollView.ScrollTo(scrollOffsets[0], scrollOffsets[1]));
            }
        }

        /// <summary>
        /// Stores the current scroll offset, or 0,0 when the scroll view has been released. For
        /// example, a view scrolled down 640 px saves [0, 640].
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            var x = scrollView?.ScrollX ?? 0;
            var y = scrollView?.ScrollY ?? 0;

            outState?.PutIntArray(ScrollPositionKey, new[] { x, y });

            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// Runs once after the first layout, because the listener removes itself first. The card
        /// and all three level bars are made transparent and the scrollbar is hidden before the
        /// postponed transition starts; ResetArrowViews and the cross-fade restore them when the
        /// transition ends.
        /// </summary>
        public void OnGlobalLayout()
        {
            var viewTreeObserver = View.ViewTreeObserver;
            if (viewTreeObserver != null)
            {
                viewTreeObserver.RemoveOnGlobalLayoutListener(this);
            }

            cardLayout.Alpha = 0.0F;
            hospitalPackageLevelIndicatorImageView.Alpha = 0.0F;
            extrasPackageLevelIndicatorImageView.Alpha = 0.0F;
            singleCoverImageView.Alpha = 0.0F;
            scrollView.VerticalScrollBarEnabled = false;
            StartPostponedEnterTransition();
        }

        /// <summary>
        /// Called when the info tip goes away, so the next card tap starts the return transition
        /// again.
        /// </summary>
        public void OnTipDismissed(Android.Views.View view, int anchorViewId, bool fromUser)
        {
            this.isInfoTipShowing = false;
        }

        /// <summary>
        /// When the managed wrapper is finalized, clearing the image is queued on the UI thread,
        /// since view calls belong there. If no activity is attached, nothing is queued.
        /// </summary>
        protected override void JavaFinalize()
        {
            if (imageView != null)
            {
                Activity?.RunOnUiThread(ReleaseImage);
            }

            base.JavaFinalize();
        }

        /// <summary>
        /// Skipped while the exit transition runs; CoverTransitionListener calls Dispose again
        /// after clearing the flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isExitTransitionRunning)
            {
                return;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Disposes every cached view wrapper and sets its field to null, so later null-conditional
        /// calls do nothing. It returns early while the exit transition runs, and
        /// CoverTransitionListener calls it again when that transition ends.
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            if (isExitTransitionRunning)
            {
                return;
            }

            // Set before anything is disposed, so the member grid rebuild stops touching views
            // from this point on.
            referencesReleased = true;

            scrollView?.Dispose();
            scrollView = null;
            nameText?.Dispose();
            nameText = null;
            imageView?.Dispose();
            imageView = null;
            membershipText?.Dispose();
            membershipText = null;
            membershipTypeText?.Dispose();
            membershipTypeText = null;
            memberSinceText?.Dispose();
            memberSinceText = null;
            coverUntilText?.Dispose();
            coverUntilText = null;
            lastPaymentText?.Dispose();
            lastPaymentText = null;
            lifetimeHealthCoverApprovedDateText?.Dispose();
            lifetimeHealthCoverApprovedDateText = null;
            premiumFrequencyTextView?.Dispose();
            premiumFrequencyTextView = null;
            premiumTextView?.Dispose();
            premiumTextView = null;
            rebateAmountText?.Dispose();
            rebateAmountText = null;
            hospitalLevelText?.Dispose();
            hospitalLevelText = null;
            extrasLevelText?.Dispose();
            extrasLevelText = null;
            rootFrameLayout?.Dispose();
            rootFrameLayout = null;
            nameLayout?.Dispose();
            nameLayout = null;
            membershipTypeLayout?.Dispose();
            membershipTypeLayout = null;
            memberSinceLayout?.Dispose();
            memberSinceLayout = null;
            coverUntilLayout?.Dispose();
            coverUntilLayout = null;
            lastPaymentLayout?.Dispose();
            lastPaymentLayout = null;
            lifetimeHealthCoverApprovedDateLayout?.Dispose();
            lifetimeHealthCoverApprovedDateLayout = null;
            premiumLayout?.Dispose();
            premiumLayout = null;
            rebateLayout?.Dispose();
            rebateLayout = null;
            hospitalExtrasSeperator1?.Dispose();
            hospitalExtrasSeperator1 = null;
            hospitalExtrasSeperator2?.Dispose();
            hospitalExtrasSeperator2 = null;
            hospitalPackageLevelIndicatorImageView?.Dispose();
            hospitalPackageLevelIndicatorImageView = null;
            extrasPackageLevelIndicatorImageView?.Dispose();
            extrasPackageLevelIndicatorImageView = null;
            cardLayout?.Dispose();
            cardLayout = null;
            arrowButton?.Dispose();
            arrowButton = null;
            hospitalExtrasSeperator3?.Dispose();
            hospitalExtrasSeperator3 = null;
            singleCoverLevelText?.Dispose();
            singleCoverLevelText = null;
            singleCoverRowLayout?.Dispose();
            singleCoverRowLayout = null;
            hospitalRowLayout?.Dispose();
            hospitalRowLayout = null;
            extrasRowLayout?.Dispose();
            extrasRowLayout = null;
            singleCoverLabelTextView?.Dispose();
            singleCoverLabelTextView = null;
            oldPackageCover?.Dispose();
            oldPackageCover = null;
            singleCoverImageView?.Dispose();
            singleCoverImageView = null;
            ageBasedDiscountLayout?.Dispose();
            ageBasedDiscountLayout = null;
            ageBasedDiscountAmountText?.Dispose();
            ageBasedDiscountAmountText = null;
            hospitalHeader?.Dispose();
            hospitalHeader = null;
            hospitalLabelLayout?.Dispose();
            hospitalLabelLayout = null;
            extrasLabelLayout?.Dispose();
            extrasLabelLayout = null;
            typeTitleTextView?.Dispose();
            typeTitleTextView = null;
            hospitalLabelTextView?.Dispose();
            hospitalLabelTextView = null;
            extrasLabelTextView?.Dispose();
            extrasLabelTextView = null;
            digitalCardNumber?.Dispose();
            digitalCardNumber = null;
            digitalCardMembersLayout?.Dispose();
            digitalCardMembersLayout = null;
            cardLayoutInfoButton?.Dispose();
            cardLayoutInfoButton = null;
            // The focus helper is only dropped, not disposed.
            accessibilityModalFocusHelper = null;
            accessibilityInfoTip?.Dispose();
            accessibilityInfoTip = null;
            digitalCardMemberHeader?.Dispose();
            digitalCardMemberHeader = null;
            digitalCardNumberHeader?.Dispose();
            digitalCardNumberHeader = null;

            // Either transition may already have been disposed. An ObjectDisposedException here is
            // ignored, and the release steps after this block still run.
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

            // Cancelled before it is disposed, so the animator stops updating the arrow.
            arrowAnimator?.Cancel();
            arrowAnimator?.Dispose();
            arrowAnimator = null;
            mLastInsets?.Dispose();
            mLastInsets = null;
            windowInsetsListener?.Dispose();
            windowInsetsListener = null;
            tileLeftButton?.Dispose();
            tileLeftButton = null;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// Makes the three level bars fully transparent as the return transition starts.
        /// </summary>
        private void PerformShowAnimation()
        {
            hospitalPackageLevelIndicatorImageView.Alpha = 0.0F;
            extrasPackageLevelIndicatorImageView.Alpha = 0.0F;
            singleCoverImageView.Alpha = 0.0F;
        }

        /// <summary>
        /// Replaces any earlier arrow animator. It then rotates the arrow through the property
        /// named by the string-table entry from 0 to 180 over 600 ms after a 100 ms delay, so it
        /// finishes 700 ms after the call. ViewTransitionListener calls it when the enter
        /// transition begins.
        /// </summary>
        private void StartArrowAnimator()
        {
            if (arrowAnimator != null)
            {
                arrowAnimator.Cancel();
                arrowAnimator.Dispose();
            }

            if (arrowButton == null)
            {
                return;
            }

            arrowAnimator = ObjectAnimator.OfFloat(arrowButton, StringTable3.Get(14056), 0F, 180F);
            arrowAnimator.SetDuration(600);
            arrowAnimator.StartDelay = 100;
            arrowAnimator.Start();
        }

        /// <summary>
        /// Called when the enter transition ends; it hands over to the cross-fade.
        /// </summary>
        private void OnSharedElementExit()
        {
            CrossFadeInSecondaryCoverArt();
        }

        /// <summary>
        /// Begins leaving the screen. If the return transition is a TransitionSet, the arrow is
        /// taken out of it and given a platform no-transition instead, and CoverTransitionListener
        /// is attached to release the views at the end. The shared-element callback animates the
        /// arrow from 180 back to 0 and sets the package text. The flag is set before going back,
        /// so Dispose and release calls during the exit are ignored.
        /// </summary>
        private void PrepareReturnTransition()
        {
            Transition transition = SharedElementReturnTransition as Transition;
            if (transition != null)
            {
                if (transition is TransitionSet transitionSet)
                {
                    transitionSet.ExcludeTarget(arrowButton, true);

                    // This transition targets only the arrow, so the arrow gets no movement from
                    // the set.
                    var explodeTransition = TransitionInflater.From(this.Activity).InflateTransition(Android.Resource.Transition.NoTransition);

                    explodeTransition.AddTarget(arrowButton);

                    transitionSet.AddTransition(explodeTransition);

                    SharedElementReturnTransition = transitionSet;

                    transitionSet.AddListener(new CoverTransitionListener(this));
                }
            }

            SetEnterSharedElementCallback(new CoverSharedElementCallback(ViewModel.CoverPackage));

            isExitTransitionRunning = true;

            Activity?.OnBackPressed();
        }

        /// <summary>
        /// Snaps the arrow to the animator's current value, which is 180 once the rotation has
        /// finished. It also restores the card opacity and the scrollbar that OnGlobalLayout turned
        /// off.
        /// </summary>
        private void ResetArrowViews()
        {
            if (arrowButton != null)
            {
                if (arrowAnimator != null)
                {
                    var animatedValue = (float)arrowAnimator.AnimatedValue;
                    arrowButton.Rotation = animatedValue;
                }
            }

            if (cardLayout != null)
            {
                cardLayout.Alpha = 1.0F;
            }

            if (scrollView != null)
            {
                scrollView.VerticalScrollBarEnabled = true;
            }
        }

        /// <summary>
        /// Restores the arrow and card first, then fades all three level bars together from 0.3 to
        /// full opacity over 600 ms. Each fade animates the property named by the same string-table
        /// entry.
        /// </summary>
        private void CrossFadeInSecondaryCoverArt()
        {
            ResetArrowViews();

            var hospitalPackageLevelIndicatorImageViewFade = ObjectAnimator.OfFloat(hospitalPackageLevelIndicatorImageView, StringTable3.Get(14064), 0.3F, 1F);
            hospitalPackageLevelIndicatorImageViewFade?.SetDuration(600);

            var extrasPackageLevelIndicatorImageViewFade = ObjectAnimator.OfFloat(extrasPackageLevelIndicatorImageView, StringTable3.Get(14064), 0.3F, 1F);
            extrasPackageLevelIndicatorImageViewFade?.SetDuration(600);

            var singleCoverImageViewFade = ObjectAnimator.OfFloat(singleCoverImageView, StringTable3.Get(14064), 0.3F, 1F);
            singleCoverImageViewFade?.SetDuration(600);

            var animatorSet = new AnimatorSet();
            animatorSet.PlayTogether(
                hospitalPackageLevelIndicatorImageViewFade, extrasPackageLevelIndicatorImageViewFade, singleCoverImageViewFade);
            animatorSet.Start();
        }

        /// <summary>
        /// Registers each binding from a view-model property to a view. The cover-until and
        /// last-payment rows each depend on two properties, so each row is bound twice and each
        /// converter reads the other property; the result is the same whichever property changes.
        /// Changes to hospital cover, extras cover or the packaged flag rebuild the cover rows, and
        /// member changes rebuild the card grid.
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Cover
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.CoverPackage, () => nameText.Text, ListStyle.Third, null, null));

            // A missing membership number shows as empty text; otherwise it is formatted with the
            // string-table format.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.MembershipNumber, () => membershipText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (long? value) =>
                        {
                            if (!value.HasValue)
                            {
                                return string.Empty;
                            }

                            return value.Value.ToString(StringTable3.Get(14585));
                        }));

            // The membership type is written into the card number header after conversion to
            // Pascal case.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.MembershipType, () => digitalCardNumberHeader.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget((string value) => StringExtensions.ToPascalCase(value, false)));

            // The three date bindings show empty text for a null date and otherwise the medium
            // format from the lazily resolved formatter.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.MemberSince, () => memberSinceText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget((DateTime? d) =>
                    {
                        if (!d.HasValue)
                        {
                            return string.Empty;
                        }

                        return this.dateConversionService.Value.FormatDate(d.Value, DateFormat2.Medium);
                    }));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.CoverExpires, () => coverUntilText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget((DateTime? d) =>
                    {
                        if (!d.HasValue)
                        {
                            return string.Empty;
                        }

                        return this.dateConversionService.Value.FormatDate(d.Value, DateFormat2.Medium);
                    }));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.LastPayment, () => lastPaymentText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget((DateTime? d) =>
                    {
                        if (!d.HasValue)
                        {
                            return string.Empty;
                        }

                        return this.dateConversionService.Value.FormatDate(d.Value, DateFormat2.Medium);
                    }));

            // Null amounts show as empty text, and values go through the shared double formatter.
            // The rebate and age-based discount bindings below follow the same pattern.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.LifetimeHealthCover, () => lifetimeHealthCoverApprovedDateText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (double? value) => (value.HasValue ? NumberFormatExtensions.FormatDouble(value.Value) : string.Empty)));

            // A null or empty frequency shows the no-cover message alone. Otherwise the frequency
            // is placed between two string-table pieces after that message. The combined string is
            // built in both cases.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.PremiumFrequencyText, () => premiumFrequencyTextView.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (string premiumFrequency) =>
                        {
                            var noPremiumMessage = noCoverSectionMessage + StringTable3.Get(14697) + premiumFrequency + StringTable3.Get(14708);
                            return string.IsNullOrEmpty(premiumFrequency) ? noCoverSectionMessage : noPremiumMessage;
                        }));

            // The premium is written as a formatted char sequence rather than as plain text.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.Premium, () => premiumTextView.TextFormatted, ListStyle.Third, null, null)
                    .ConvertSourceToTarget((decimal? value) => DensityExtensions.ToCharSequence(value)));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.GovernmentRebate, () => rebateAmountText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (double? value) => (value.HasValue ? NumberFormatExtensions.FormatDouble(value.Value) : string.Empty)));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.AgeBasedDiscount, () => ageBasedDiscountAmountText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (double? value) => (value.HasValue ? NumberFormatExtensions.FormatDouble(value.Value) : string.Empty)));

            // The text view itself hides when there is no date, separately from the row layout
            // that contains it.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.CoverExpires, () => coverUntilText.Visibility, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (DateTime? value) => (value.HasValue ? ViewStates.Visible : ViewStates.Gone)));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.LastPayment, () => lastPaymentText.Visibility, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (DateTime? value) => (value.HasValue ? ViewStates.Visible : ViewStates.Gone)));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowFamilyType, () => membershipTypeLayout.Visibility, ListStyle.Third, false, false)
                    .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowMemberSince, () => memberSinceLayout.Visibility, ListStyle.Third, false, false)
                    .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            // The row is visible only when ShowCoverUntil is true and CoverExpires has a value;
            // for example, a true flag with a null date gives Gone. The next binding reacts to
            // changes of the date.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowCoverUntil, () => coverUntilLayout.Visibility, ListStyle.Third, false, false)
                    .ConvertSourceToTarget(value => value && ViewModel.CoverExpires.HasValue ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.CoverExpires, () => coverUntilLayout.Visibility, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (DateTime? value) => value.HasValue && ViewModel.ShowCoverUntil ? ViewStates.Visible : ViewStates.Gone));

            // Same two-property rule as the cover-until row, using ShowLastPaymentReceived and
            // LastPayment.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowLastPaymentReceived, () => lastPaymentLayout.Visibility, ListStyle.Third, false, false)
                    .ConvertSourceToTarget(value => value && ViewModel.LastPayment.HasValue ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.LastPayment, () => lastPaymentLayout.Visibility, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (DateTime? value) => value.HasValue && ViewModel.ShowLastPaymentReceived ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowPremium, () => premiumLayout.Visibility, ListStyle.Third, false, false)
                    .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowLifetimeHealthCover, () => lifetimeHealthCoverApprovedDateLayout.Visibility, ListStyle.Third, false, false)
                    .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ShowGovernmentRebate, () => rebateLayout.Visibility, ListStyle.Third, false, false)
                    .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            // Visibility comes from CalculateAgeBasedDiscountLayoutVisibility, which also checks
            // ShowAgeBasedDiscount.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.AgeBasedDiscount, () => ageBasedDiscountLayout.Visibility, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(CalculateAgeBasedDiscountLayoutVisibility));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.HospitalCover, () => hospitalLevelText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(CalculateDisplayedHospitalCoverText));

            // The number of lit bars follows the hospital cover rank, and is 0 when there is no
            // hospital cover.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.HospitalCover, () => hospitalPackageLevelIndicatorImageView.ActiveCount, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(CalculateHospitalPackageType));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ExtrasCover, () => extrasLevelText.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(CalculateDisplayedExtrasCoverText));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.ExtrasCover, () => extrasPackageLevelIndicatorImageView.ActiveCount, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(CalculateExtrasPackageType));

            // These three bindings run UpdateCoverRows on any change to hospital cover, extras
            // cover or the packaged flag.
            RegisterBinding(
                BindingExtensions.BindProperty(this, () => ViewModel.HospitalCover, ListStyle.First, null, null)
                    .WhenSourceChanges(UpdateCoverRows));

            RegisterBinding(
                BindingExtensions.BindProperty(this, () => ViewModel.ExtrasCover, ListStyle.First, null, null)
                    .WhenSourceChanges(UpdateCoverRows));

            RegisterBinding(
                BindingExtensions.BindProperty(this, () => ViewModel.IsPackagedProduct, ListStyle.First, false, false)
                    .WhenSourceChanges(UpdateCoverRows));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.CoverPackage, () => typeTitleTextView.Text, ListStyle.Third, null, null));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(
                    this,
                    () => ViewModel.HospitalCoverDescription,
                    () => hospitalLabelTextView.Text,
                    ListStyle.Third,
                    null,
                    null));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(
                    this,
                    () => ViewModel.AncillaryCoverDescription,
                    () => extrasLabelTextView.Text,
                    ListStyle.Third,
                    null,
                    null));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.DigitalCardNumber, () => digitalCardNumber.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (string value) =>
                            StringExtensions.FormatLongNumber(value)));

            // Both card headers share the ShowFamilyType flag with the membership type row.
            RegisterBinding(
                BindingExtensions.BindPropertyPair(
                    this,
                    () => ViewModel.ShowFamilyType,
                    () => digitalCardMemberHeader.Visibility,
                    ListStyle.Third,
                    false,
                    false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(
                    this,
                    () => ViewModel.ShowFamilyType,
                    () => digitalCardNumberHeader.Visibility,
                    ListStyle.Third,
                    false,
                    false)
                .ConvertSourceToTarget(value => value ? ViewStates.Visible : ViewStates.Gone));

            RegisterBinding(
                BindingExtensions.BindPropertyPair(this, () => ViewModel.DigitalCardNumber, () => digitalCardNumber.Text, ListStyle.Third, null, null)
                    .ConvertSourceToTarget(
                        (string value) =>
                            StringExtensions.FormatLongNumber(value)));

            // Rebuilds the member grid each time the covered-members collection changes.
            RegisterBinding(
                BindingExtensions.BindProperty(this, () => ViewModel.DigitalCardMembersCovered, ListStyle.First, null, null)
                    .WhenSourceChanges(UpdateCoveredMembersForDigitalCard));
        }

        /// <summary>
        /// Chooses between one combined cover row and separate hospital and extras rows. Packaged
        /// products and layout type 1 (exactly one of hospital level or extras present) use the
        /// single row; types 0 and 2 use separate rows. Hospital and extras labels show only for
        /// non-packaged products that have that cover.
        /// </summary>
        private void UpdateCoverRows()
        {
            var coverLayoutType = GetCoverLayoutType();

            hospitalHeader.Visibility = ViewModel.IsPackagedProduct ? ViewStates.Visible : ViewStates.Gone;
            hospitalLabelLayout.Visibility = ViewModel.IsPackagedProduct || ViewModel.HospitalCover == null
                                                 ? ViewStates.Gone
                                                 : ViewStates.Visible;
            extrasLabelLayout.Visibility = ViewModel.IsPackagedProduct || ViewModel.ExtrasCover == null
                                               ? ViewStates.Gone
                                               : ViewStates.Visible;

            if (ViewModel.IsPackagedProduct)
            {
                UpdateSingleCoverLabel(coverLayoutType);
                ShowSingleCoverRow();
                return;
            }

            if (coverLayoutType == 1)
            {
                UpdateSingleCoverLabel(coverLayoutType);
                ShowSingleCoverRow();
                return;
            }

            singleCoverRowLayout.Visibility = ViewStates.Gone;
            hospitalRowLayout.Visibility = ViewStates.Visible;
            extrasRowLayout.Visibility = ViewStates.Visible;

            // Hospital bars use a 3-bar scale when IsOshcUser or IsOvcUser is true, and 4 bars
            // otherwise.
            var isOverseasUser = ViewModel.IsOshcUser || ViewModel.IsOvcUser;
            hospitalPackageLevelIndicatorImageView.BarCount = isOverseasUser ? 3 : 4;

            ShowSeparateCoverRows();
        }

        /// <summary>
        /// Rebuilds the digital card members as two columns split by a vertical guideline at 50%.
        /// Members fill the left column first, then the right: with 5 members, numberOfRows =
        /// ceil(5/2) = 3, so children 0 to 2 go left and 3 to 4 go right. A null collection leaves
        /// the grid empty; an empty one adds no views but still applies a constraint set.
        /// </summary>
        private void UpdateCoveredMembersForDigitalCard()
        {
            if (digitalCardMembersLayout == null ||
                referencesReleased)
            {
                return;
            }

            this.digitalCardMembersLayout.RemoveAllViews();

            if (ViewModel.DigitalCardMembersCovered != null)
            {
                var coveredMembers = ViewModel.DigitalCardMembersCovered.ToArray();

                // Float division makes an odd count round up; for example, 3 members give
                // ceil(1.5) = 2 rows.
                var numberOfRows = (int)Math.Ceiling(coveredMembers.Length / 2f);

                var marginStart = Convert.ToInt32(
                    this.Resources.GetDimension(Resource.Dimension.ui_layout_inset_micro));

                var marginEnd = Convert.ToInt32(
                    this.Resources.GetDimension(Resource.Dimension.ui_default_margin));

                foreach (var coveredMember in coveredMembers)
                {
                    // Each member gets a themed text view with a generated id, which the
                    // constraint set needs in order to reference it.
                    var memberTextView = new TextView(
                        new ContextThemeWrapper(this.Context, Resource.Style.digitalCardMembersTextView),
                        null,
                        0)
                    {
                        Id = View.GenerateViewId()
                    };

                    // The text is the member suffix formatted with a string-table format, then a
                    // string-table separator, then the name.
                    memberTextView.Text = coveredMember.Suffix.ToString(StringTable3.Get(14013)) + StringTable3.Get(13966) + coveredMember.Name;

                    // Width 0 lets the start and end constraints decide the width, so each view
                    // spans its column.
                    var layoutParams = new ConstraintLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent)
                    {
                        MarginStart = marginStart,
                        MarginEnd = marginStart
                    };

                    memberTextView.LayoutParameters = layoutParams;

                    memberTextView.Gravity = GravityFlags.Start;

                    this.digitalCardMembersLayout.AddView(memberTextView);
                }

                // Cloned after all views are added, so the set already contains every child before
                // constraints are connected.
                var guideline = new ConstraintSet();
                guideline.Clone(this.digitalCardMembersLayout);

                var guidelineId = View.GenerateViewId();

                // Creating it with 1 and percent 0.5 places a vertical guideline at the middle of
                // the layout.
                guideline.Create(guidelineId, 1);
                guideline.SetGuidelinePercent(guidelineId, 0.5f);

                for (var i = 0; i < digitalCardMembersLayout.ChildCount; i++)
                {
                    var childView = digitalCardMembersLayout.GetChildAt(i);

                    if (childView == null)
                    {
                        continue;
                    }

                    // Indices below numberOfRows form the left column, between the parent's start
                    // and the guideline.
                    if (i < numberOfRows)
                    {
                        guideline.Connect(childView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
                        guideline.Connect(childView.Id, ConstraintSet.End, guidelineId, ConstraintSet.Start);

                        // The first view in each column is tied top-to-top with the container.
                        // Later views sit below the previous child, spaced by marginEnd.
                        if (i == 0)
                        {
                            guideline.Connect(this.digitalCardMembersLayout.Id, ConstraintSet.Top, childView.Id, ConstraintSet.Top);
                        }
                        else
                        {
                            var topView = digitalCardMembersLayout.GetChildAt(i - 1);

                            if (topView != null)
                            {
                                guideline.Connect(childView.Id, ConstraintSet.Top, topView.Id, ConstraintSet.Bottom, marginEnd);
                            }
                        }
                    }
                    else
                    {
                        // Right column: between the guideline and the parent's end, with marginEnd
                        // on the end side.
                        guideline.Connect(childView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, marginEnd);
                        guideline.Connect(childView.Id, ConstraintSet.Start, guidelineId, ConstraintSet.End);

                        // Index numberOfRows starts the right column. Its predecessor, i - 1, is
                        // the last view of the left column, so it is treated as a first row rather
                        // than stacked.
                        if (i == numberOfRows)
                        {
                            guideline.Connect(this.digitalCardMembersLayout.Id, ConstraintSet.Top, childView.Id, ConstraintSet.Top);
                        }
                        else
                        {
                            var topView = digitalCardMembersLayout.GetChildAt(i - 1);

                            if (topView != null)
                            {
                                guideline.Connect(childView.Id, ConstraintSet.Top, topView.Id, ConstraintSet.Bottom, marginEnd);
                            }
                        }
                    }
                }

                // Writes all the constraints to the children in one step.
                guideline.ApplyTo(this.digitalCardMembersLayout);
            }
        }

        /// <summary>
        /// Returns 2 when hospital cover has a level and extras exist, 1 when only one of them
        /// does, and 0 when neither does. Hospital cover without a CoverLevel counts as absent; for
        /// example, a null hospital level with extras present gives 1.
        /// </summary>
        private int GetCoverLayoutType()
        {
            var hasHospitalLevel = ViewModel.HospitalCover?.CoverLevel.HasValue == true;
            var hasExtras = ViewModel.ExtrasCover != null;

            if (hasHospitalLevel && hasExtras)
            {
                return 2;
            }

            return hasHospitalLevel || hasExtras ? 1 : 0;
        }

        /// <summary>
        /// Separate rows show separators 1 and 2 and hide separator 3; ShowSingleCoverRow does the
        /// reverse.
        /// </summary>
        private void ShowSeparateCoverRows()
        {
            hospitalExtrasSeperator3.Visibility = ViewStates.Gone;
            hospitalExtrasSeperator1.Visibility = ViewStates.Visible;
            hospitalExtrasSeperator2.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Fills the single row from hospital cover when it has a level, and from extras otherwise.
        /// The scale is 3 bars for IsOshcUser, IsOvcUser or a row without a hospital level, and 4
        /// otherwise. For example, a member with neither flag and a hospital level gets 4 bars with
        /// the hospital rank lit.
        /// </summary>
        private void ShowSingleCoverRow()
        {
            hospitalExtrasSeperator3.Visibility = ViewStates.Visible;
            hospitalExtrasSeperator1.Visibility = ViewStates.Gone;
            hospitalExtrasSeperator2.Visibility = ViewStates.Gone;

            var hasHospitalLevel = ViewModel.HospitalCover?.CoverLevel.HasValue == true;

            var useShortScale = ViewModel.IsOshcUser || !hasHospitalLevel || ViewModel.IsOvcUser;
            singleCoverImageView.BarCount = useShortScale ? 3 : 4;

            singleCoverImageView.ActiveCount = hasHospitalLevel
                                                   ? CalculateHospitalPackageType(ViewModel.HospitalCover)
                                                   : CalculateExtrasPackageType(ViewModel.ExtrasCover);

            singleCoverLevelText.Text = hasHospitalLevel
                                            ? CalculateDisplayedHospitalCoverText(ViewModel.HospitalCover)
                                            : CalculateDisplayedExtrasCoverText(ViewModel.ExtrasCover);

            // The note under the row uses the hospital wording when a hospital level exists and
            // the other wording otherwise.
            var oldPackageCoverDescription = hasHospitalLevel
                                                 ? Resource.String.benefits_old_package_cover
                                                 : Resource.String.benefits_old_package_cover_oshc;

            oldPackageCover.Text = GetString(oldPackageCoverDescription);
        }

        /// <summary>
        /// Shows the single row and hides the separate rows, then sets its label. Packaged products
        /// get the combined label and layout type 1 gets the hospital or extras label; any other
        /// type keeps the current label.
        /// </summary>
        private void UpdateSingleCoverLabel(int coverLayoutType)
        {
            singleCoverRowLayout.Visibility = ViewStates.Visible;
            hospitalRowLayout.Visibility = ViewStates.Gone;
            extrasRowLayout.Visibility = ViewStates.Gone;

            if (ViewModel.IsPackagedProduct)
            {
                singleCoverLabelTextView.Text = GetString(Resource.String.benefits_combined_cover);
                return;
            }

            if (coverLayoutType != 1)
            {
                return;
            }

            singleCoverLabelTextView.Text = ViewModel.HospitalCover?.CoverLevel.HasValue == true
                                                ? GetString(Resource.String.benefits_hospital_cover)
                                                : GetString(Resource.String.benefits_extras_cover);
        }

        /// <summary>
        /// Visible only when ShowAgeBasedDiscount is set and the discount is above zero; a value of
        /// 0 or null gives Gone even with the flag on.
        /// </summary>
        private ViewStates CalculateAgeBasedDiscountLayoutVisibility(double? ageBasedDiscount)
        {
            if (ViewModel.ShowAgeBasedDiscount && ageBasedDiscount.HasValue && ageBasedDiscount > 0)
            {
                return ViewStates.Visible;
            }

            return ViewStates.Gone;
        }

        /// <summary>
        /// While the tip is showing, a tap returns focus to the info button; otherwise the return
        /// transition starts and the screen is left.
        /// </summary>
        private void CardLayoutClicked(object sender, EventArgs e)
        {
            if (isInfoTipShowing)
            {
                this.accessibilityModalFocusHelper.RestoreFocus(this.cardLayoutInfoButton);
            }
            else
            {
                PrepareReturnTransition();
            }
        }

        /// <summary>
        /// Shows the tip, records that it is up, runs the view model's tap command, then announces
        /// the tip message to accessibility services.
        /// </summary>
        private void DisplayInfoTip(object sender, EventArgs args)
        {
            this.accessibilityModalFocusHelper.ShowTip(this.accessibilityInfoTip);

            this.isInfoTipShowing = true;

            ViewModel.ViewCoverCardInfoButtonTappedCommand.Execute(null);

            this.accessibilityInfoTip.TipView.AnnounceForAccessibility(this.accessibilityInfoTip.Message);
        }

        private void CardLayoutMemberNumberClicked(object sender, EventArgs e)
        {
            ViewModel.ViewCoverMembershipIdButtonTappedCommand.Execute(null);
        }

        /// <summary>
        /// Requests a stable fullscreen layout so content extends under the system bars. The insets
        /// listener then pads the scroll view to keep its content clear of them.
        /// </summary>
        private void SetWindowInsetsListener(Android.Views.View mainLayout)
        {
            if (windowInsetsListener == null)
            {
                windowInsetsListener = new WindowInsetsListener(this);
            }

            ViewCompat.SetOnApplyWindowInsetsListener(mainLayout, windowInsetsListener);
            View.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
        }

        /// <summary>
        /// Pads the scroll view top and bottom by the system window insets and requests a new
        /// layout, but only when the insets differ from the last ones. The insets are returned
        /// unchanged, so they are not consumed; for example, a 24 px top inset and a 48 px bottom
        /// inset give padding (0, 24, 0, 48).
        /// </summary>
        private WindowInsetsCompat OnWindowInsetChanged(WindowInsetsCompat insets)
        {
            if (!ObjectsCompat.Equals(mLastInsets, insets))
            {
                mLastInsets = insets;
                scrollView.SetPaddingRelative(0, insets.SystemWindowInsetTop, 0, insets.SystemWindowInsetBottom);

                View.RequestLayout();
            }

            return insets;
        }

        /// <summary>
        /// Clears both the drawable and the bitmap from the cover image view; JavaFinalize runs it
        /// on the UI thread.
        /// </summary>
        private void ReleaseImage()
        {
            imageView.SetImageDrawable(null);
            imageView.SetImageBitmap(null);
        }

        /// <summary>
        /// A null cover gives empty text; otherwise the label depends on whether IsOshcUser or
        /// IsOvcUser is true.
        /// </summary>
        private string CalculateDisplayedHospitalCoverText(MembershipDetails coverInfo)
        {
            if (coverInfo == null)
            {
                return string.Empty;
            }

            return CoverLevelExtensions.GetCoverLabel(coverInfo, ViewModel.IsOshcUser || ViewModel.IsOvcUser);
        }

        private string CalculateDisplayedExtrasCoverText(ExtraPaidBackRecord coverInfo)
        {
            if (coverInfo != null)
            {
                return CoverLevelExtensions.GetCoverLevelLabel(coverInfo);
            }

            return string.Empty;
        }

        /// <summary>
        /// The rank feeds a bar view's active count, so a null cover lights 0 bars.
        /// </summary>
        private int CalculateExtrasPackageType(ExtraPaidBackRecord coverInfo)
        {
            if (coverInfo == null)
            {
                return 0;
            }

            return CoverLevelExtensions.GetCoverRank(coverInfo);
        }

        private int CalculateHospitalPackageType(MembershipDetails coverInfo)
        {
            if (coverInfo == null)
            {
                return 0;
            }

            // The same overseas flag used for the hospital label also changes the rank, which
            // matches the 3-bar scale used for those members.
            return CoverLevelExtensions.GetCoverRank(coverInfo, ViewModel.IsOshcUser || ViewModel.IsOvcUser);
        }

        /// <summary>
        /// Forwards inset changes to the fragment through a weak reference, so the Java-side
        /// listener does not keep the fragment alive. Once the fragment is collected, insets pass
        /// through untouched.
        /// </summary>
        private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
        {
            private readonly WeakReference<CoverFragment> fragmentReference;

            public WindowInsetsListener(CoverFragment fragment)
            {
                fragmentReference = new WeakReference<CoverFragment>(fragment);
            }

            /// <summary>
            /// Runtime wrapping constructor. The reference stays null here, and the null check in
            /// OnApplyWindowInsets handles that.
            /// </summary>
            public WindowInsetsListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public WindowInsetsCompat OnApplyWindowInsets(View view, WindowInsetsCompat insets)
            {
                if (fragmentReference == null || !fragmentReference.TryGetTarget(out CoverFragment coverFragment))
                {
                    return insets;
                }

                return coverFragment.OnWindowInsetChanged(insets);
            }
        }

        /// <summary>
        /// Listens to the enter shared-element transition: it starts the arrow rotation on start
        /// and runs the cross-fade on end.
        /// </summary>
        private class ViewTransitionListener : Java.Lang.Object, Transition.ITransitionListener
        {
            private readonly WeakReference<CoverFragment> fragmentReference;

            public ViewTransitionListener(CoverFragment view)
            {
                fragmentReference = new WeakReference<CoverFragment>(view);
            }

            public void OnTransitionCancel(Transition transition)
            {
            }

            public void OnTransitionEnd(Transition transition)
            {
                // Removal sits in finally, so the listener detaches even if the cross-fade throws
                // or the fragment has been collected.
                try
                {
                    if (fragmentReference.TryGetTarget(out CoverFragment coverFragment))
                    {
                        coverFragment.OnSharedElementExit();
                    }
                }
                finally
                {
                    transition.RemoveListener(this);
                }
            }

            public void OnTransitionPause(Transition transition)
            {
            }

            public void OnTransitionResume(Transition transition)
            {
            }

            public void OnTransitionStart(Transition transition)
            {
                if (fragmentReference.TryGetTarget(out CoverFragment coverFragment))
                {
                    coverFragment.StartArrowAnimator();
                }
            }
        }

        /// <summary>
        /// Listens to the return transition set up in PrepareReturnTransition. On start it hides
        /// the level bars. On end it clears the exit flag first, because ReleaseAndroidReferences
        /// and Dispose return early while the flag is set, then releases the views and disposes the
        /// fragment.
        /// </summary>
        private class CoverTransitionListener : Java.Lang.Object, Transition.ITransitionListener
        {
            private readonly WeakReference<CoverFragment> fragmentReference;

            public CoverTransitionListener(CoverFragment view)
            {
                fragmentReference = new WeakReference<CoverFragment>(view);
            }

            public void OnTransitionCancel(Transition transition)
            {
            }

            public void OnTransitionEnd(Transition transition)
            {
                transition.RemoveListener(this);

                if (fragmentReference.TryGetTarget(out CoverFragment coverFragment))
                {
                    coverFragment.isExitTransitionRunning = false;
                    coverFragment.ReleaseAndroidReferences();
                    coverFragment.Dispose();
                }
            }

            public void OnTransitionPause(Transition transition)
            {
            }

            public void OnTransitionResume(Transition transition)
            {
            }

            public void OnTransitionStart(Transition transition)
            {
                if (fragmentReference.TryGetTarget(out CoverFragment coverFragment))
                {
                    coverFragment.PerformShowAnimation();
                }
            }
        }

        /// <summary>
        /// When the shared elements settle, it rotates the arrow among them and sets the package
        /// text on the matching text view; isReturning selects the rotation direction.
        /// </summary>
        private class CoverSharedElementCallback : AndroidX.Core.App.SharedElementCallback
        {
            private readonly bool isReturning;
            private readonly string packageDescription;
            /// <summary>
            /// Makes the arrow rotation run at most once per callback instance, even if the
            /// callback fires again.
            /// </summary>
            private bool hasAnimated;

            private CoverSharedElementCallback(bool isReturning, string packageDescription)
            {
                this.isReturning = isReturning;
                this.packageDescription = packageDescription;
            }

            /// <summary>
            /// The public constructor always builds a returning callback, so the arrow rotates from
            /// 180 to 0.
            /// </summary>
            public CoverSharedElementCallback(string packageDescription) : this(true, packageDescription)
            {
            }

            public CoverSharedElementCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public override void OnSharedElementEnd(IList<string> sharedElementNames, IList<View> sharedElements, IList<View> sharedElementSnapshots)
            {
                // The package text is still set on later calls, even after the arrow has animated.
                if (hasAnimated || sharedElements == null)
                {
                    return;
                }

                // Shared elements are matched by transition name against string-table values.
                var arrowView = sharedElements.FirstOrDefault(view => ViewCompat.GetTransitionName(view) == StringTable3.Get(14611));

                if (arrowView != null)
                {
                    var initialRotation = isReturning ? 180f : 0f;
                    var finalRotation = isReturning ? 0f : 180f;
                    // Timing is split into thirds of the medium animation time, or of 200 ms when
                    // resources are unavailable. With 200, the delay is 200 / 3 = 66 ms (integer
                    // division) and the duration is 66 * 2 - 100 = 32 ms.
                    var duration = Application.Context.Resources?.GetInteger(Android.Resource.Integer.ConfigMediumAnimTime) ?? 200;

                    // The rotation is set before the animator starts, so the first frame shows the
                    // initial angle.
                    arrowView.Rotation = initialRotation;

                    var rotationAnimator = ObjectAnimator.OfFloat(arrowView, StringTable3.Get(14633), initialRotation, finalRotation);
                    rotationAnimator.SetDuration((duration / 3) * 2 - 100);
                    rotationAnimator.StartDelay = duration / 3;
                    rotationAnimator.Start();

                    hasAnimated = true;
                }

                // The text view with the template transition name gets the package description;
                // other shared elements are left alone.
                var templateView = sharedElements.FirstOrDefault(view => ViewCompat.GetTransitionName(view) == StringTable3.Get(14572)) as TextView;

                if (templateView != null)
                {
                    templateView.Text = packageDescription;
                }

                base.OnSharedElementEnd(sharedElementNames, sharedElements, sharedElementSnapshots);
            }
        }
    }
}

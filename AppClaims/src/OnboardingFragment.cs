/*
 * Runs the onboarding screen: a ViewPager2 of page fragments, a dot indicator and two buttons
 * whose clicks go to the view model. OnCreateView must fill the view fields before
 * OnActivityCreated builds the pages, the adapter, the page listener and the indicator. OnResume
 * then subscribes to those objects, and OnPause unsubscribes. When a swipe or tap comes to rest,
 * the indicator is updated, the Lottie animation moves to the new page and the position is sent to
 * the view model. A binding on IsAuthLoading swaps the button area for loading text.
 */
using System;
using System.Collections.Generic;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using Autofac;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Views.Common;
using WeakEvent;
using AView = Android.Views.View;

namespace App.Claims
{
    /// <summary>
    /// The pages list, the adapter, the listener and the indicator are built in OnActivityCreated,
    /// so they stay null until then.
    /// </summary>
    public class OnboardingFragment : BaseFragment<OnboardingViewModel>
    {
        /// <summary>
        /// Key for the slide index: OnSaveInstanceState writes it, and both page setup methods read
        /// it back.
        /// </summary>
        private const string CurrentSlideKey = "current.slide";
        /// <summary>
        /// Restoring this flag replaces the value chosen by the constructor, so the same page set
        /// is rebuilt after the fragment is recreated.
        /// </summary>
        private const string IsFirstRunKey = "is.first.run";

        // ReSharper disable once ConvertToLocalFunction
        private readonly Lazy<IParameterStore> parameterStore = new Lazy<IParameterStore>(() => Autofac.ResolutionExtensions.Resolve<IParameterStore>(ContainerBootstrap.Container));

        /// <summary>
        /// Owned by this fragment; the adapter holds it only weakly. List indexes match pager
        /// positions, and both currentPage and viewPager.CurrentItem index into it.
        /// </summary>
        private readonly List<global::AndroidX.Fragment.App.Fragment> pages = new List<global::AndroidX.Fragment.App.Fragment>();

        private OnboardingPager pageIndicator;
        private ViewPager2 viewPager;
        private FrameLayout indicatorContainer;
        private Button setupIdButton;
        private Button getStartedButton;
        private global::AndroidX.ConstraintLayout.Widget.ConstraintLayout buttonContainer;
        private TextView loadingText;

        private OnboardingPagerAdapter pagerAdapter;
        private PageSettledListener pageSettledListener;
        /// <summary>
        /// Set only by the benefit-type constructor, sent once to ShowSignInPrompt on the first
        /// OnResume, then cleared so later resumes pass null.
        /// </summary>
        private BenefitType? pageType;
        private bool isFirstRun;

        /// <summary>
        /// True only while OnIndicatorPageSelected assigns CurrentItem; OnPagerPageSettled returns
        /// early for any settle it sees during that time.
        /// </summary>
        private bool isSelectingFromIndicator;
        /// <summary>
        /// Index of the page whose primary animation was last started; SetIdentityButtonVisibility
        /// stops that page's animation and then overwrites this index.
        /// </summary>
        private int currentPage;

        /// <summary>
        /// Treated as a first run, so the full default page set and a visible indicator are shown.
        /// </summary>
        public OnboardingFragment()
            : this(true)
        {
        }

        /// <summary>
        /// Only Hospital counts as a first run. For example, any other benefit type gives a single
        /// page with the indicator hidden, but pageType is still kept for the sign-in prompt.
        /// </summary>
        public OnboardingFragment(BenefitType pageType)
            : this(pageType == BenefitType.Hospital)
        {
            this.pageType = pageType;
        }

        public OnboardingFragment(bool isFirstRun)
        {
            this.isFirstRun = isFirstRun;
        }

        /// <summary>
        /// Leaves isFirstRun false and pageType null; saved state, when present, restores
        /// isFirstRun in OnActivityCreated.
        /// </summary>
        public OnboardingFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override ViewState FragmentViewState => ViewState.Onboarding;

        public override string FragmentTag => StringTable3.Get(13604);

        // Hide Status and Navigation bars as per 'Navigation and Status bars_<>' in Zeplin
        protected override bool IsFullscreen => true;

        public override AView OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Passing attachToRoot false lets the fragment manager attach the view itself; each
            // lookup yields null if inflation returned null.
            var v = inflater.Inflate(Resource.Layout.onboarding_viewpager, container, attachToRoot: false);

            viewPager = v?.FindViewById<ViewPager2>(Resource.Id.vp_pager);
            indicatorContainer = v?.FindViewById<FrameLayout>(Resource.Id.fl_indicator);
            setupIdButton = v?.FindViewById<Button>(Resource.Id.btn_setup_id);
            getStartedButton = v?.FindViewById<Button>(Resource.Id.btn_get_started);
            buttonContainer = v?.FindViewById<global::AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.cl_button_container);
            loadingText = v?.FindViewById<TextView>(Resource.Id.tv_loading);

            return v;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // With no saved state, the constructor's value stands.
            if (savedInstanceState != null)
            {
                isFirstRun = savedInstanceState.GetBoolean(IsFirstRunKey);
            }

            // Hide Status and Navigation bars as per 'Navigation and Status bars_<>' in Zeplin
            // NOTE: hiding on OnActivityCreated to prevent glitching
            if (Activity is Android.App.Activity activity)
            {
                activity.Window?.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            }

            // The branch chooses the page set, and HandleStartResult tells the view model which
            // set was built.
            if (isFirstRun)
            {
                SetUpPagesForDefaultOnboarding(viewPager, savedInstanceState);
                ViewModel.HandleStartResult(true);
            }
            else
            {
                SetUpPagesForSpecificPageType(viewPager, savedInstanceState);
                ViewModel.HandleStartResult(false);
            }

            // Must run after the pages are built, because the indicator is sized from pages.Count.
            SetupIndicator(indicatorContainer);

            // Seeding currentPage with the restored position makes the next call stop and then
            // replay the animation on that same page.
            currentPage = viewPager.CurrentItem;

            SetIdentityButtonVisibility();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Needs pageSettledListener and pageIndicator from OnActivityCreated; events that
            // arrive while paused reach no handler.
            pageSettledListener.PageSettled += OnPagerPageSettled;
            pageIndicator.SelectedPositionChanged += OnIndicatorPageSelected;
            setupIdButton.Click += OnSetupIdClicked;
            getStartedButton.Click += OnGetStartedClicked;

            // Consumes pageType once; setting it to null keeps the prompt argument from repeating
            // on later resumes.
            ViewModel.ShowSignInPrompt(pageType);
            pageType = null;
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // viewPager is null after ReleaseAndroidReferences; then no index is stored and
            // restoring reads the Bundle default of 0.
            if (viewPager != null)
            {
                outState.PutInt(CurrentSlideKey, viewPager.CurrentItem);
            }

            outState.PutBoolean(IsFirstRunKey, isFirstRun);
        }

        public override void OnPause()
        {
            pageSettledListener.PageSettled -= OnPagerPageSettled;
            setupIdButton.Click -= OnSetupIdClicked;
            pageIndicator.SelectedPositionChanged -= OnIndicatorPageSelected;
            getStartedButton.Click -= OnGetStartedClicked;

            base.OnPause();
        }

        protected override void AttachBindings()
        {
            base.AttachBindings();

            // Calls OnAuthLoadingChanged whenever the view model's IsAuthLoading value changes.
            RegisterBinding<bool, bool>(BindingExtensions.BindProperty(this, () => ViewModel.IsAuthLoading, ListStyle.First, false, false).WhenSourceChanges(OnAuthLoadingChanged));
        }

        protected override void ReleaseAndroidReferences()
        {
            // Each wrapper is disposed and then nulled, so nothing keeps the released Java objects
            // reachable; the null-conditional calls also cover fields that were never set.
            viewPager?.Dispose();
            viewPager = null;

            indicatorContainer?.Dispose();
            indicatorContainer = null;

            setupIdButton?.Dispose();
            setupIdButton = null;

            getStartedButton?.Dispose();
            getStartedButton = null;

            pageIndicator?.Dispose();
            pageIndicator = null;

            pagerAdapter?.Dispose();
            pagerAdapter = null;

            pageSettledListener?.Dispose();
            pageSettledListener = null;

            loadingText?.Dispose();
            loadingText = null;

            buttonContainer?.Dispose();
            buttonContainer = null;

            base.ReleaseAndroidReferences();
        }

        private void OnIndicatorPageSelected(object sender, EventArgs e)
        {
            // Raising the flag around the assignment stops OnPagerPageSettled from echoing the
            // position back into the indicator.
            isSelectingFromIndicator = true;

            viewPager.CurrentItem = pageIndicator.CurrentPosition;

            isSelectingFromIndicator = false;
        }

        private void OnPagerPageSettled(object sender, int e)
        {
            if (isSelectingFromIndicator)
            {
                return;
            }

            // currentPage still names the page being left, so its secondary animation is hidden
            // before the switch.
            if (pages[currentPage] is LottieAnimationPage fragmentOnboardingPage)
            {
                fragmentOnboardingPage.HideSecondaryAnimation();
            }
            
            // e is the listener's lastPosition, the page the pager came to rest on.
            pageIndicator.ApplyPosition(e);

            // Stops the old page's animation, starts the new one and moves currentPage forward, in
            // that order.
            SetIdentityButtonVisibility();

            // Fires for both scroll and tap to change pages
            ViewModel.PageChangedCommand.Execute(e);
        }

        private void OnSetupIdClicked(object sender, EventArgs e)
        {
            // The view model gets the visible slide index, not currentPage.
            ViewModel.SetupIdentityCommand.Execute(viewPager.CurrentItem);
        }

        private void OnGetStartedClicked(object sender, EventArgs e)
        {
            ViewModel.GetStartedCommand.Execute(viewPager.CurrentItem);
        }

        private void SetUpPagesForDefaultOnboarding(ViewPager2 pager, Bundle savedInstanceState)
        {
            pages.Clear();

            var pageNumber = 0;

            // Takes the restored index, or 0 on a fresh start; only a fresh start reports page 0
            // to the view model here.
            if (savedInstanceState != null)
            {
                pageNumber = savedInstanceState.GetInt(CurrentSlideKey);
            }
            else
            {
                ViewModel.PageChangedCommand.Execute(0);
            }

            // Index 0 is a plain layout page and indexes 1–4 are Lottie pages; only the third
            // Lottie page also gets an overlay resource.
            pages.AddRange(new global::AndroidX.Fragment.App.Fragment[]
            {
                new LayoutOnlyPage(),
                new LottieAnimationPage(Application.Context.GetString(Resource.String.onboarding_title_1),
                    Application.Context.GetString(Resource.String.onboarding_description_1),
                    Resource.Raw.onboarding_page_1,
                    -125f),
                new LottieAnimationPage(Application.Context.GetString(Resource.String.onboarding_title_2),
                    Application.Context.GetString(Resource.String.onboarding_description_2),
                    Resource.Raw.onboarding_page_2,
                    -125f),
                new LottieAnimationPage(Application.Context.GetString(Resource.String.onboarding_title_3),
                    Application.Context.GetString(Resource.String.onboarding_description_3),
                    Resource.Raw.onboarding_page_3,
                    Resource.Raw.onboarding_page_3_overlay,
                    -100f),
                new LottieAnimationPage(Application.Context.GetString(Resource.String.onboarding_title_4),
                    Application.Context.GetString(Resource.String.onboarding_description_4),
                    Resource.Raw.onboarding_page_4,
                    -140f)
            });

            // The adapter serves these same instances, so the pages list must not be cleared or
            // reordered while the adapter is in use.
            pagerAdapter = new OnboardingPagerAdapter(this, pages);

            pager.Adapter = pagerAdapter;

            // Horizontal pager is the default orientation set in the layout,
            // but ViewPager2 prefers this to be set programmatically, so set again.
            // We don't want the user to scroll vertically, so always set as horizontal
            pager.Orientation = ViewPager2.OrientationHorizontal;

            pager.Adapter = pagerAdapter;
            pager.SaveFromParentEnabled = true;

            // ViewPager2's first child is its internal RecyclerView; turning off over-scroll
            // removes the edge glow at the first and last pages.
            if (pager.GetChildAt(0) is RecyclerView element)
            {
                element.OverScrollMode = OverScrollMode.Never;
            }

            // smoothScroll false jumps straight to the restored page without animating through the
            // pages before it.
            pager.SetCurrentItem(pageNumber, false);
            // The listener is created and stored here; OnResume then subscribes to its PageSettled
            // event.
            pager.RegisterOnPageChangeCallback(pageSettledListener = new PageSettledListener());
        }

        private void SetIdentityButtonVisibility()
        {
            // With no pages, no animation is touched and only currentPage is updated.
            if (pages.Count > 0)
            {
                if (pages[currentPage] is LottieAnimationPage previousFragment)
                {
                    previousFragment.StopPrimaryAnimation();
                }

                if (pages.Count > 0)
                {
                    if (pages[viewPager.CurrentItem] is LottieAnimationPage currentFragment)
                    {
                        currentFragment.PlayPrimaryAnimation();
                    }
                }
            }

            currentPage = viewPager.CurrentItem;
        }

        /// <summary>
        /// Builds one layout-only page; a restored index is still applied, and with one page only
        /// index 0 is valid.
        /// </summary>
        private void SetUpPagesForSpecificPageType(ViewPager2 pager, Bundle savedInstanceState)
        {
            pages.Clear();

            var pageNumber = 0;

            if (savedInstanceState != null)
            {
                pageNumber = savedInstanceState.GetInt(CurrentSlideKey);
            }
            else
            {
                ViewModel.PageChangedCommand.Execute(0);
            }

            pages.Add(new LayoutOnlyPage());

            pagerAdapter = new OnboardingPagerAdapter(this, pages);

            pager.Adapter = pagerAdapter;

            // Horizontal pager is the default orientation set in the layout,
            // but ViewPager2 prefers this to be set programmatically, so set again.
            // We don't want the user to scroll vertically, so always set as horizontal
            pager.Orientation = ViewPager2.OrientationHorizontal;

            pager.Adapter = pagerAdapter;
            pager.SaveFromParentEnabled = true;

            if (pager.GetChildAt(0) is RecyclerView element)
            {
                element.OverScrollMode = OverScrollMode.Never;
            }

            pager.SetCurrentItem(pageNumber, false);
            pager.RegisterOnPageChangeCallback(pageSettledListener = new PageSettledListener());
        }

        /// <summary>
        /// The indicator gets one dot per page and starts on the pager's current item, which may be
        /// a restored position.
        /// </summary>
        private void SetupIndicator(FrameLayout container)
        {
            pageIndicator = new OnboardingPager();
            pageIndicator.Initialize(pages.Count, Activity);
            pageIndicator.SetActiveColor(ContextCompat.GetColor(Context, Resource.Color.brand_orange));
            pageIndicator.SetInactiveColor(ContextCompat.GetColor(Context, Resource.Color.black_54));
            pageIndicator.ApplyPosition(viewPager.CurrentItem);
            container.AddView(pageIndicator.RootView);

            // ensure that this is always hidden, when appropriate
            container.Visibility = isFirstRun ? ViewStates.Visible : ViewStates.Invisible;
        }

        private void OnAuthLoadingChanged()
        {
            // While auth is loading, the buttons are removed from layout and the loading text
            // takes their place; the else branch reverses this.
            if (ViewModel.IsAuthLoading)
            {
                buttonContainer.Visibility = ViewStates.Gone;
                loadingText.Visibility = ViewStates.Visible;
            }
            else
            {
                buttonContainer.Visibility = ViewStates.Visible;
                loadingText.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Serves the pre-built fragments by position instead of creating new ones.
        /// </summary>
        private class OnboardingPagerAdapter : FragmentStateAdapter
        {
            /// <summary>
            /// A weak reference, so the adapter does not keep the page list alive; if the list has
            /// been collected, ItemCount is 0 and CreateFragment returns null.
            /// </summary>
            private readonly WeakReference<List<global::AndroidX.Fragment.App.Fragment>> pagesReference;

            public OnboardingPagerAdapter(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public OnboardingPagerAdapter(global::AndroidX.Fragment.App.Fragment fragmentHost, List<global::AndroidX.Fragment.App.Fragment> pages)
                : base(fragmentHost)
            {
                pagesReference = new WeakReference<List<global::AndroidX.Fragment.App.Fragment>>(pages);
            }

            public override int ItemCount
            {
                get
                {
                    if (pagesReference != null && pagesReference.TryGetTarget(out var pages))
                    {
                        return pages.Count;
                    }

                    return 0;
                }
            }

            /// <summary>
            /// Returns the same instance stored at that position in the fragment's list.
            /// </summary>
            public override global::AndroidX.Fragment.App.Fragment CreateFragment(int position)
            {
                if (pagesReference != null && pagesReference.TryGetTarget(out var pages))
                {
                    return pages[position];
                }

                return null;
            }
        }

        /// <summary>
        /// Turns ViewPager2 scroll callbacks into a single PageSettled event raised when scrolling
        /// stops.
        /// </summary>
        private class PageSettledListener : ViewPager2.OnPageChangeCallback
        {
            private int lastPosition;
            /// <summary>
            /// WeakEventSource holds subscribers weakly, so a subscription does not keep the
            /// fragment alive.
            /// </summary>
            private readonly WeakEventSource<int> pageSettledSource = new WeakEventSource<int>();

            public PageSettledListener(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            public PageSettledListener()
            {
            }

            public event EventHandler<int> PageSettled
            {
                add => pageSettledSource.Subscribe(value);
                remove => pageSettledSource.Unsubscribe(value);
            }

            public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
                base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
                // position is the leftmost visible page. For example, swiping from page 2 to 3
                // ends with position 3 at offset 0, and swiping back ends with position 2, so
                // after a scroll the value is the page that settled.
                lastPosition = position;
            }

            public override void OnPageScrollStateChanged(int state)
            {
                base.OnPageScrollStateChanged(state);

                // invoke after completing the scroll (to prevent visual glitches)
                if (state == 0)
                {
                    pageSettledSource.Raise(this, lastPosition);
                }
            }
        }
    }
}

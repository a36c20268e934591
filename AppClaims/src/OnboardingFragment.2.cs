using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using AndroidX.ViewPager2.Widget;
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using WeakEvent;

namespace App.Claims
{
    /// <summary>
    /// Full-screen onboarding pager. In first-run mode it shows a placeholder page and four
    /// animated banners with a page indicator. Otherwise it shows a single placeholder page and
    /// hides the indicator.
    /// </summary>
    public class OnboardingFragment : ViewModelFragment2<OnboardingViewModel>
    {
        /// <summary>
        /// The current slide parcel key
        /// </summary>
        private const string CurrentSlideKey = "current.slide";
        /// <summary>
        /// The is first run parcel key
        /// </summary>
        private const string IsFirstRunKey = "is.first.run";

        

        /// <summary>
        /// Defines the lazily resolved parameter extractor.
        /// </summary>
        private readonly Lazy<IParameterExtractor> parameterExtractor;
        /// <summary>
        /// The fragments
        /// </summary>
        private readonly List<Fragment> fragments;
        /// <summary>
        /// Defines the viewpager2Indicator
        /// </summary>
        private PageNavigator? viewPagerIndicator;
        /// <summary>
        /// Defines the viewPager
        /// </summary>
        private ViewPager2? viewPager;
        /// <summary>
        /// Defines the drawer layout
        /// </summary>
        private FrameLayout? drawerLayout;
        /// <summary>
        /// Defines the buttonGetStarted
        /// </summary>
        private Button? buttonGetStarted;
        /// <summary>
        /// Defines the buttonExistingMember
        /// </summary>
        private Button? buttonExistingMember;
        /// <summary>
        /// Defines the layoutButtons
        /// </summary>
        private ConstraintLayout? layoutButtons;
        /// <summary>
        /// Defines the labelTitle
        /// </summary>
        private TextView? labelTitle;
        /// <summary>
        /// Defines the viewPagerAdapter
        /// </summary>
        private WeakFragmentPagerAdapter? viewPagerAdapter;
        /// <summary>
        /// Defines the onPageChangeCallback
        /// </summary>
        private PageChangeRelay? onPageChangeCallback;
        /// <summary>
        /// Defines the selectedLoginOption
        /// </summary>
        private ServiceCategory? selectedLoginOption;
        /// <summary>
        /// Defines the isFirstRunMode
        /// </summary>
        private bool isFirstRunMode;
        /// <summary>
        /// Defines the isDuringPageChange
        /// </summary>
        private bool isDuringPageChange;
        /// <summary>
        /// Defines the previousPagePosition
        /// </summary>
        private int previousPagePosition;

        

        /// <summary>
        /// The parameterless constructor starts in first-run mode.
        /// </summary>
        public OnboardingFragment()
            : this(true)
        {
        }

        public OnboardingFragment(bool isFirstRunMode)
        {
            // The extractor is resolved from the container on first use, not at construction.
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
            this.fragments = new List<Fragment>();
            this.isFirstRunMode = isFirstRunMode;
        }

        /// <summary>
        /// First-run mode is on only for Option1. The option is kept until the first resume passes
        /// it to ShowLogin.
        /// </summary>
        public OnboardingFragment(ServiceCategory selectedLoginOption)
        {
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
            this.fragments = new List<Fragment>();
            this.isFirstRunMode = selectedLoginOption == ServiceCategory.Option1;
            this.selectedLoginOption = selectedLoginOption;
        }

        /// <summary>
        /// The runtime uses this constructor to recreate the managed peer. The mode flag stays
        /// false here until OnActivityCreated restores it.
        /// </summary>
        public OnboardingFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            this.parameterExtractor = new Lazy<IParameterExtractor>(() => ContainerSetup.Container.Resolve<IParameterExtractor>());
            this.fragments = new List<Fragment>();
        }

        

        /// <summary>
        /// Identifies this screen as the onboarding view state.
        /// </summary>
        public override Bravavel.Mobile.MyBravavel.Droid.Views.Common.ViewState FragmentViewState => Bravavel.Mobile.MyBravavel.Droid.Views.Common.ViewState.Onboarding;

        /// <summary>
        /// Gets the FragmentTag
        /// </summary>
        public override string FragmentTag => ResourceStrings.GetString(22495);

        /// <summary>
        /// Gets a value indicating whether IsFullscreen
        /// </summary>
        protected override bool IsFullscreen => true;

        /// <summary>
        /// The OnCreateView
        /// </summary>
        /// <param name="inflater">The inflater<see cref="LayoutInflater"/></param>
        /// <param name="container">The container<see cref="ViewGroup"/></param>
        /// <param name="savedInstanceState">The savedInstanceState<see cref="Bundle"/></param>
        /// <returns>The <see cref="View"/></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The views are looked up only when inflation returns a view. Otherwise they stay
            // null.
            var view = inflater.Inflate(2131558754, container, false);
            this.viewPager = view?.FindViewById<ViewPager2>(2131363204);
            this.drawerLayout = view?.FindViewById<FrameLayout>(2131362765);
            this.buttonGetStarted = view?.FindViewById<Button>(2131363718);
            this.buttonExistingMember = view?.FindViewById<Button>(2131362639);
            this.layoutButtons = view?.FindViewById<ConstraintLayout>(2131363626);
            this.labelTitle = view?.FindViewById<TextView>(2131362059);
            return view;
        }

        /// <summary>
        /// The OnActivityCreated
        /// </summary>
        /// <param name="savedInstanceState">The savedInstanceState<see cref="Bundle"/></param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (savedInstanceState != null)
            {
                // The JNI constructor leaves isFirstRunMode false, so a recreated fragment gets
                // its mode back here before the pager is built.
                this.isFirstRunMode = savedInstanceState.GetBoolean(ResourceStrings.GetString(20521));
            }

            (this.Activity as global::Android.App.Activity)?.Window?.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            if (this.isFirstRunMode)
            {
                this.SetupFirstRunViewPager(this.viewPager, savedInstanceState);
                this.ViewModel.IsHomeTabsInitializedDuringStartUp(true);
            }
            else
            {
                this.SetupViewPager(this.viewPager, savedInstanceState);
                this.ViewModel.IsHomeTabsInitializedDuringStartUp(false);
            }

            // Must run after the pager setup, because it reads fragments.Count and
            // viewPager.CurrentItem.
            this.SetupIndicator(this.drawerLayout);
            // Seeds the previous position with the current item. On the first UpdateAnimations
            // call, the stop step then targets the same slide rather than the field's default of
            // 0.
            this.previousPagePosition = this.viewPager.CurrentItem;
            this.UpdateAnimations();
        }

        /// <summary>
        /// The OnResume
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            // OnResume depends on OnActivityCreated having created the relay and the indicator.
            // These subscriptions are removed one-for-one in OnPause.
            this.onPageChangeCallback.SlideChanged += this.OnSlideChanged;
            this.viewPagerIndicator.SelectedPositionChanged += this.OnIndicatorSelectedPositionChanged;
            this.buttonGetStarted.Click += this.OnButtonGetStartedClick;
            this.buttonExistingMember.Click += this.OnButtonExistingMemberClick;
            // The option passed to the constructor is used on the first resume only. Clearing it
            // means later resumes pass null.
            this.ViewModel.ShowLogin(this.selectedLoginOption);
            this.selectedLoginOption = null;
        }

        /// <summary>
        /// The OnSaveInstanceState
        /// </summary>
        /// <param name="outState">The outState<see cref="Bundle"/></param>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The slide index is saved only while the pager exists. The mode flag is always saved.
            if (this.viewPager != null)
            {
                outState.PutInt(ResourceStrings.GetString(20569), this.viewPager.CurrentItem);
            }

            outState.PutBoolean(ResourceStrings.GetString(20587), this.isFirstRunMode);
        }

        /// <summary>
        /// The OnPause
        /// </summary>
        public override void OnPause()
        {
            // Mirrors the subscriptions made in OnResume, so each resume adds exactly one handler
            // per event.
            this.onPageChangeCallback.SlideChanged -= this.OnSlideChanged;
            this.viewPagerIndicator.SelectedPositionChanged -= this.OnIndicatorSelectedPositionChanged;
            this.buttonGetStarted.Click -= this.OnButtonGetStartedClick;
            this.buttonExistingMember.Click -= this.OnButtonExistingMemberClick;

            base.OnPause();
        }

        /// <summary>
        /// The AttachBindings
        /// </summary>
        protected override void AttachBindings()
        {
            base.AttachBindings();

            // One-way binding from IsAuthLoading. Every source change reapplies the button and
            // title visibility.
            this.AddBinding<bool, bool>(BindingFactory.CreateBinding(this, () => this.ViewModel.IsAuthLoading, BindingMode.OneWay, false, false).WhenSourceChanged(this.UpdateLoadingState));
        }

        /// <summary>
        /// The ReleaseAndroidReferences
        /// </summary>
        protected override void ReleaseAndroidReferences()
        {
            // Each Android wrapper is disposed and its field nulled, then the base release runs
            // last.
            this.viewPager?.Dispose();
            this.viewPager = null;
            this.drawerLayout?.Dispose();
            this.drawerLayout = null;
            this.buttonGetStarted?.Dispose();
            this.buttonGetStarted = null;
            this.buttonExistingMember?.Dispose();
            this.buttonExistingMember = null;
            this.viewPagerIndicator?.Dispose();
            this.viewPagerIndicator = null;
            this.viewPagerAdapter?.Dispose();
            this.viewPagerAdapter = null;
            this.onPageChangeCallback?.Dispose();
            this.onPageChangeCallback = null;
            this.labelTitle?.Dispose();
            this.labelTitle = null;
            this.layoutButtons?.Dispose();
            this.layoutButtons = null;

            base.ReleaseAndroidReferences();
        }

        /// <summary>
        /// The OnIndicatorSelectedPositionChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object?"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void OnIndicatorSelectedPositionChanged(object? sender, EventArgs e)
        {
            // Suppresses OnSlideChanged while the pager follows the indicator, so the indicator is
            // not updated back from its own change.
            this.isDuringPageChange = true;
            // Moves the pager to the position picked on the indicator.
            this.viewPager.CurrentItem = this.viewPagerIndicator.Position;
            this.isDuringPageChange = false;
        }

        /// <summary>
        /// The OnSlideChanged
        /// </summary>
        /// <param name="sender">The sender<see cref="object?"/></param>
        /// <param name="e">The e<see cref="int"/></param>
        private void OnSlideChanged(object? sender, int e)
        {
            // Slide changes are ignored while the indicator is driving the pager. The flag only
            // covers callbacks raised synchronously inside that assignment.
            if (this.isDuringPageChange == false)
            {
                // This reset has to run before UpdateAnimations, because UpdateAnimations
                // overwrites previousPagePosition with the new current item.
                if (this.fragments[this.previousPagePosition] is AnimatedBannerFragment previousFragment)
                {
                    previousFragment.ResetAnimation();
                }

                // The indicator takes the settled index reported by the relay. UpdateAnimations
                // then reads viewPager.CurrentItem for the page to play.
                this.viewPagerIndicator.UpdateState(e);
                this.UpdateAnimations();
                // The view model receives the settled slide index.
                this.ViewModel.PageChangedCommand.Execute(e);
            }
        }

        /// <summary>
        /// The OnButtonGetStartedClick
        /// </summary>
        /// <param name="sender">The sender<see cref="object?"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void OnButtonGetStartedClick(object? sender, EventArgs e) => this.ViewModel.SetupIdentityCommand.Execute(this.viewPager.CurrentItem);

        /// <summary>
        /// The OnButtonExistingMemberClick
        /// </summary>
        /// <param name="sender">The sender<see cref="object?"/></param>
        /// <param name="e">The e<see cref="EventArgs"/></param>
        private void OnButtonExistingMemberClick(object? sender, EventArgs e) => this.ViewModel.GetStartedCommand.Execute(this.viewPager.CurrentItem);

        /// <summary>
        /// The SetupFirstRunViewPager
        /// </summary>
        /// <param name="viewPager2">The viewPager2<see cref="ViewPager2"/></param>
        /// <param name="savedInstanceState">The savedInstanceState<see cref="Bundle?"/></param>
        private void SetupFirstRunViewPager(ViewPager2 viewPager2, Bundle? savedInstanceState)
        {
            this.fragments.Clear();

            int currentSlidePosition = 0;

            if (savedInstanceState != null)
            {
                currentSlidePosition = savedInstanceState.GetInt(ResourceStrings.GetString(20602));
            }
            else
            {
                // Only a fresh start reports page 0 to the view model. On restore, the slide index
                // comes from the bundle, and Bundle.GetInt yields 0 if the key is absent.
                this.ViewModel.PageChangedCommand.Execute(0);
            }

            // Index 0 is the placeholder, and indexes 1 to 4 are banners. The indicator is sized
            // from this list, so first run gets 5 positions.
            this.fragments.AddRange(new Fragment[]
            {
                new PlaceholderFragment(),
                new AnimatedBannerFragment(global::Android.App.Application.Context.GetString(2131952928), global::Android.App.Application.Context.GetString(2131952953), 2131886109, -125f),
                new AnimatedBannerFragment(global::Android.App.Application.Context.GetString(2131952929), global::Android.App.Application.Context.GetString(2131952954), 2131886103, -125f),
                new AnimatedBannerFragment(global::Android.App.Application.Context.GetString(2131952930), global::Android.App.Application.Context.GetString(2131952955), 2131886105, 2131886104, -100f),
                new AnimatedBannerFragment(global::Android.App.Application.Context.GetString(2131952931), global::Android.App.Application.Context.GetString(2131952956), 2131886110, -140f)
            });

            // The adapter holds the list only weakly, and this fragment's field keeps it alive. If
            // the list is collected, the adapter reports 0 items and creates null pages.
            // CreateFragment hands back these prebuilt instances by index.
            this.viewPagerAdapter = new WeakFragmentPagerAdapter(this, this.fragments);

            viewPager2.Adapter = this.viewPagerAdapter;
            viewPager2.Orientation = ViewPager2.OrientationHorizontal;
            viewPager2.Adapter = this.viewPagerAdapter;

            viewPager2.SaveFromParentEnabled = true;

            // ViewPager2 hosts its pages in an inner RecyclerView as its first child. The
            // overscroll effect is turned off there.
            if (viewPager2.GetChildAt(0) is AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
            {
                recyclerView.OverScrollMode = OverScrollMode.Never;
            }

            // Jumps to the restored slide without animation. The change callback is registered
            // only after this, so restoring does not raise SlideChanged.
            viewPager2.SetCurrentItem(currentSlidePosition, false);

            this.onPageChangeCallback = new PageChangeRelay();
            viewPager2.RegisterOnPageChangeCallback(this.onPageChangeCallback);
        }

        /// <summary>
        /// The UpdateAnimations
        /// </summary>
        private void UpdateAnimations()
        {
            // Both lookups index the list with pager positions, so the positions must stay within
            // fragments.Count.
            if (this.fragments.Count > 0)
            {
                // Stops the animation of the previously shown banner before the current one plays.
                // When both indexes are equal, the same banner is stopped and then restarted.
                if (this.fragments[this.previousPagePosition] is AnimatedBannerFragment selectedFragment)
                {
                    selectedFragment.StopPrimaryAnimation();
                }
            }

            if (this.fragments.Count > 0)
            {
                if (this.fragments[this.viewPager.CurrentItem] is AnimatedBannerFragment fragment)
                {
                    fragment.PlayPrimaryAnimation();
                }
            }

            // Stored for the next change, so the next call knows which banner to stop and reset.
            this.previousPagePosition = this.viewPager.CurrentItem;
        }

        /// <summary>
        /// The SetupViewPager
        /// </summary>
        /// <param name="viewPager2">The viewPager2<see cref="ViewPager2"/></param>
        /// <param name="savedInstanceState">The savedInstanceState<see cref="Bundle"/></param>
        private void SetupViewPager(ViewPager2 viewPager2, Bundle? savedInstanceState)
        {
            this.fragments.Clear();

            int currentSlidePosition = 0;

            if (savedInstanceState != null)
            {
                currentSlidePosition = savedInstanceState.GetInt(ResourceStrings.GetString(20657));
            }
            else
            {
                // Only a fresh start reports page 0. A restore reads the slide index from the
                // bundle, which is 0 when the key is missing.
                this.ViewModel.PageChangedCommand.Execute(0);
            }

            // A single page, so the indicator built from fragments.Count has one position, and
            // UpdateAnimations finds no banner to play.
            this.fragments.Add(new PlaceholderFragment());
            this.viewPagerAdapter = new WeakFragmentPagerAdapter(this, this.fragments);

            viewPager2.Adapter = this.viewPagerAdapter;
            viewPager2.Orientation = ViewPager2.OrientationHorizontal;
            viewPager2.Adapter = this.viewPagerAdapter;

            viewPager2.SaveFromParentEnabled = true;
            if (viewPager2.GetChildAt(0) is AndroidX.RecyclerView.Widget.RecyclerView recyclerView)
            {
                recyclerView.OverScrollMode = OverScrollMode.Never;
            }

            // Jumps to the restored slide without animation. The callback is registered
            // afterwards, so this jump raises no SlideChanged.
            viewPager2.SetCurrentItem(currentSlidePosition, false);

            this.onPageChangeCallback = new PageChangeRelay();
            viewPager2.RegisterOnPageChangeCallback(this.onPageChangeCallback);
        }

        /// <summary>
        /// The SetupIndicator
        /// </summary>
        /// <param name="drawerLayout">The drawerLayout<see cref="FrameLayout"/></param>
        private void SetupIndicator(FrameLayout drawerLayout)
        {
            // The indicator is sized from the current page list. It is added into the frame and
            // hidden, but keeps its space, when not in first-run mode.
            this.viewPagerIndicator = new PageNavigator();
            this.viewPagerIndicator.Initialize(this.fragments.Count, this.Activity);
            this.viewPagerIndicator.SetSelectedColor(ContextCompat.GetColor(this.Context, 2131099733));
            this.viewPagerIndicator.SetUnselectedColor(ContextCompat.GetColor(this.Context, 2131100715));
            this.viewPagerIndicator.UpdateState(this.viewPager.CurrentItem);
            drawerLayout.AddView(this.viewPagerIndicator.ContainerView);
            // Invisible keeps the indicator's layout space, unlike Gone.
            drawerLayout.Visibility = this.isFirstRunMode ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// The UpdateLoadingState
        /// </summary>
        private void UpdateLoadingState()
        {
            // While authentication is loading, the buttons are removed and the title is shown.
            // When loading ends, the two are swapped back.
            if (!this.ViewModel.IsAuthLoading)
            {
                this.layoutButtons.Visibility = ViewStates.Visible;
                this.labelTitle.Visibility = ViewStates.Gone;
                return;
            }

            this.layoutButtons.Visibility = ViewStates.Gone;
            this.labelTitle.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Defines the <see cref="WeakFragmentPagerAdapter" />
        /// </summary>
        private class WeakFragmentPagerAdapter : FragmentStateAdapter
        {
            /// <summary>
            /// Defines the fragments
            /// </summary>
            private readonly WeakReference<List<Fragment>> fragments;

            /// <summary>
            /// Initializes a new instance of the <see cref="WeakFragmentPagerAdapter"/> class.
            /// </summary>
            /// <param name="javaReference">The javaReference<see cref="IntPtr"/></param>
            /// <param name="transfer">The transfer<see cref="JniHandleOwnership"/></param>
            public WeakFragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="WeakFragmentPagerAdapter"/> class.
            /// </summary>
            /// <param name="fragment">The fragment<see cref="Fragment"/></param>
            /// <param name="fragments">The fragments<see cref="List{Fragment}"/></param>
            public WeakFragmentPagerAdapter(Fragment fragment, List<Fragment> fragments)
                : base(fragment) =>
                this.fragments = new WeakReference<List<Fragment>>(fragments);

            /// <summary>
            /// Gets the ItemCount.
            /// </summary>
            public override int ItemCount =>
                this.fragments?.TryGetTarget(out var value) == true ? value.Count : 0;

            /// <summary>
            /// The CreateFragment
            /// </summary>
            /// <param name="position">The position<see cref="int"/></param>
            /// <returns>The <see cref="Fragment"/></returns>
            public override Fragment? CreateFragment(int position) =>
                this.fragments?.TryGetTarget(out var value) == true ? value[position] : null;
        }

        /// <summary>
        /// Defines the <see cref="PageChangeRelay" />
        /// </summary>
        private class PageChangeRelay : ViewPager2.OnPageChangeCallback
        {
            /// <summary>
            /// Defines the current position
            /// </summary>
            private int position;

            /// <summary>
            /// Defines the slideChanged
            /// </summary>
            private readonly WeakEventSource<int> slideChanged = new WeakEventSource<int>();

            /// <summary>
            /// Initializes a new instance of the <see cref="PageChangeRelay"/> class.
            /// </summary>
            /// <param name="javaReference">The javaReference<see cref="IntPtr"/></param>
            /// <param name="transfer">The transfer<see cref="JniHandleOwnership"/></param>
            public PageChangeRelay(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="PageChangeRelay"/> class.
            /// </summary>
            public PageChangeRelay()
            {
            }

            /// <summary>
            /// Defines the slideChanged.
            /// </summary>
            public event EventHandler<int>? SlideChanged
            {
                // Subscribers are held by a weak event source. The fragment still unsubscribes in
                // OnPause so handlers are not added twice across resume cycles.
                add => this.slideChanged.Subscribe(value);
                remove => this.slideChanged.Unsubscribe(value);
            }

            /// <summary>
            /// The OnPageScrolled.
            /// </summary>
            /// <param name="position">The position<see cref="int"/>.</param>
            /// <param name="positionOffset">The positionOffset<see cref="float"/>.</param>
            /// <param name="positionOffsetPixels">The positionOffsetPixels<see cref="int"/>.</param>
            public override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
                base.OnPageScrolled(position, positionOffset, positionOffsetPixels);

                // The last scrolled position is kept here and only published when scrolling goes
                // idle. At idle the offset is zero, so this is the settled page.
                this.position = position;
            }

            /// <summary>
            /// The OnPageScrollStateChanged.
            /// </summary>
            /// <param name="state">The state<see cref="int"/>.</param>
            public override void OnPageScrollStateChanged(int state)
            {
                // The state is compared with ViewPager2.ScrollStateIdle, whose value is 0.
                base.OnPageScrollStateChanged(state);

                // 0 ViewPager2.ScrollStateIdle
                // If page change is caused by swipe,
                // we need to check ScrollStateIdle state
                // then raise the slide changed event
                // to adjust the position of the indicator
                if (state == ViewPager2.ScrollStateIdle)
                {
                    // Raised once per settled scroll, not on every scroll frame.
                    this.slideChanged.Raise(this, this.position);
                }
            }
        }
    }
}

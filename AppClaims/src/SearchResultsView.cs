/*
 * Presents provider search results: a two-tab TabLayout over a ViewPager2 filled by
 * ProviderPagerAdapter3, plus a toggle button, a clear button and banner texts driven by
 * ProviderSearchViewModel2. The constructor first looks up views and builds the adapter, then
 * hooks tab selection, then registers the page callback, button handlers, initial tab and property
 * bindings. Tabs and pages are kept in step both ways: a page change selects the matching tab, and
 * a tab selection sets the view model's SearchMode and moves the pager. Dispose detaches every
 * binding and handler before disposing the views.
 */
using System;
using System.Collections.Generic;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using Android.Views;
using Android.Widget;

namespace App.Claims
{
    public class SearchResultsView : ItemViewHolder2
    {
        /// <summary>
        /// One callback instance is kept so the same object can be registered on the pager and
        /// later unregistered.
        /// </summary>
        private readonly PageChangedCallback viewPagerOnPageChangedHandler = new PageChangedCallback();
        /// <summary>
        /// Held weakly so this holder does not keep the fragment alive; if the fragment has been
        /// collected, no adapter is created.
        /// </summary>
        private readonly WeakReference<Fragment> fragment;
        private readonly ProviderSearchViewModel2 viewModel;
        private Button buttonProvidersOnlyToggle;
        private Button buttonClearSearch;
        private TabLayout tabLayout;
        private ViewPager2 viewPager2;
        private TextView provinceTextView;
        private TextView errorMessageTextView;
        private LinearLayout resultsLinearLayout;
        private ProviderPagerAdapter3 onNetworkProviderListPageAdapter;
        private readonly List<BindingBridge> disposableBindings = new List<BindingBridge>();

        /// <summary>
        /// Runtime wrapper constructor; it leaves fragment and viewModel unset.
        /// </summary>
        public SearchResultsView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SearchResultsView(Fragment fragment, ProviderSearchViewModel2 viewModel, View view) : base(view)
        {
            this.fragment = new WeakReference<Fragment>(fragment);
            this.viewModel = viewModel;

            // The order matters: the later steps use the fields that InitializeComponents fills.
            InitializeComponents();
            LinkTabLayoutWithPageView();
            InitialiseTabs();
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are detached first, so view model changes stop writing to views that are
            // about to be disposed.
            DetachPropertyBindings();

            tabLayout.TabSelected -= TabLayout_TabSelected;
            viewPager2.UnregisterOnPageChangeCallback(viewPagerOnPageChangedHandler);
            buttonProvidersOnlyToggle.Click -= ButtonProvidersOnlyToggle_Click;
            buttonClearSearch.Click -= ButtonClearSearch_Click;
            viewPagerOnPageChangedHandler.PageChanged -= ViewPagerOnPageChangedHandler_PageChanged;

            buttonProvidersOnlyToggle?.Dispose();
            buttonProvidersOnlyToggle = null;
            buttonClearSearch?.Dispose();
            buttonClearSearch = null;
            tabLayout?.Dispose();
            tabLayout = null;

            if (viewPager2 != null)
            {
                // The adapter is cleared from the pager before the pager is disposed; the adapter
                // itself is disposed separately below.
                viewPager2.Adapter = null;
                viewPager2.Dispose();
                viewPager2 = null;
            }

            onNetworkProviderListPageAdapter?.Dispose();
            onNetworkProviderListPageAdapter = null;
            provinceTextView?.Dispose();
            provinceTextView = null;
            resultsLinearLayout?.Dispose();
            resultsLinearLayout = null;
            errorMessageTextView?.Dispose();
            errorMessageTextView = null;

            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            tabLayout = this.FindViewById<TabLayout>(2131363668);
            // Two title resources give two tabs, at positions 0 and 1, which the handlers map to
            // search modes.
            TabLayoutExtensions.SetTabTitlesFromResources(tabLayout, new[] { 2131953443, 2131953444 });
            resultsLinearLayout = this.FindViewById<LinearLayout>(2131363672);
            provinceTextView = this.FindViewById<TextView>(2131363532);
            errorMessageTextView = this.FindViewById<TextView>(2131363184);
            buttonProvidersOnlyToggle = this.FindViewById<Button>(2131363656);
            viewPager2 = this.FindViewById<ViewPager2>(2131363669);
            buttonClearSearch = this.FindViewById<Button>(2131363531);

            if (fragment.TryGetTarget(out var f))
            {
                onNetworkProviderListPageAdapter = new ProviderPagerAdapter3(f, viewModel);
                // With SaveEnabled off, the pager does not restore its own saved state; the
                // selected page comes from the view model's SearchMode.
                viewPager2.SaveEnabled = false;
                viewPager2.Adapter = onNetworkProviderListPageAdapter;
            }
        }

        private void InitialiseTabs()
        {
            ConfigureClickHelpers();
            viewPagerOnPageChangedHandler.PageChanged += ViewPagerOnPageChangedHandler_PageChanged;
            AttachPropertyBindings();
        }

        private void LinkTabLayoutWithPageView()
        {
            tabLayout.TabSelected += TabLayout_TabSelected;
        }

        private void ConfigureClickHelpers()
        {
            viewPager2.RegisterOnPageChangeCallback(viewPagerOnPageChangedHandler);
            buttonProvidersOnlyToggle.Click += ButtonProvidersOnlyToggle_Click;
            buttonClearSearch.Click += ButtonClearSearch_Click;

            // Picks the starting tab: Second selects tab 1, and any other mode except Third
            // selects tab 0. Third leaves the selection untouched.
            if (viewModel.SearchMode != ProviderSearchKind.Third)
            {
                TabLayoutSelectTab(viewModel.SearchMode == ProviderSearchKind.Second ? 1 : 0, false);
            }
        }

        private void AttachPropertyBindings()
        {
            // Three bindings here write resultsLinearLayout.Visibility, each through its own
            // converter and source. This one hides the layout when the label is null or empty.
            AddBinding(BindingFactory.SetBinding<string, ViewStates>(
                    this,
                    () => viewModel.SearchResultStateLabel,
                    () => resultsLinearLayout.Visibility,
                    BindingMode.OneWay,
                    null,
                    null)
                .ConvertSourceToTarget(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));

            AddBinding(BindingFactory.SetBinding<string, string>(
                this,
                () => viewModel.SearchResultStateLabel,
                () => provinceTextView.Text,
                BindingMode.OneWay,
                null,
                null));

            AddBinding(BindingFactory.SetBinding<string, ViewStates>(
                    this,
                    () => viewModel.SearchResultStateLabel,
                    () => resultsLinearLayout.Visibility,
                    BindingMode.OneWay,
                    null,
                    null)
                .ConvertSourceToTarget(OnSearchResultBannerState));

            // Shows the clear button only when ShowClearButton is true; false is used as the
            // fallback value.
            AddBinding(BindingFactory.SetBinding<bool, ViewStates>(
                    this,
                    () => viewModel.ShowClearButton,
                    () => buttonClearSearch.Visibility,
                    BindingMode.OneWay,
                    false,
                    false)
                .ConvertSourceToTarget(x => ViewStateExtensions.ToVisibilityGoneWhenFalse(x)));

            // Weight sum is 2 while the clear button is shown and 1 otherwise.
            AddBinding(BindingFactory.SetBinding<bool, float>(
                    this,
                    () => viewModel.ShowClearButton,
                    () => resultsLinearLayout.WeightSum,
                    BindingMode.OneWay,
                    false,
                    false)
                .ConvertSourceToTarget(x => x ? (float)2 : 1));

            AddBinding(BindingFactory.SetBinding<bool, ViewStates>(
                    this,
                    () => viewModel.IsBusy,
                    () => resultsLinearLayout.Visibility,
                    BindingMode.OneWay,
                    false,
                    false)
                .ConvertSourceToTarget(OnResultListVisibility));

            // The error text is hidden when the result is unknown (null) or true, and is shown
            // only when it is false.
            AddBinding(BindingFactory.SetBinding<bool?, ViewStates>(
                    this,
                    () => viewModel.FoundProvidersMatchingCriteria,
                    () => errorMessageTextView.Visibility,
                    BindingMode.OneWay,
                    null,
                    null)
                .ConvertSourceToTarget(x => !x.HasValue ? ViewStates.Gone : ViewStateExtensions.ToVisibilityGoneWhenTrue(x.Value)));
        }

        private void TabLayoutSelectTab(in int location, bool fireEvent = true)
        {
            // GetTabAt returns null for a position outside the two tabs.
            var tab = tabLayout.GetTabAt(location);
            tabLayout.SelectTab(tab, fireEvent);
        }

        private void AddBinding(BindingBridge component)
        {
            disposableBindings.Add(component);
        }

        private void DetachPropertyBindings()
        {
            foreach (var disposableBinding in disposableBindings)
            {
                disposableBinding.Detach();
            }

            // Clearing the list means a second call has nothing left to detach.
            disposableBindings.Clear();
        }

        private ViewStates OnSearchResultBannerState(string value)
        {
            // For example, with IsBusy false and the label "x", the result is Visible; if the view
            // model is busy or the label is empty, it is Gone.
            return ViewStateExtensions.ToVisibilityGoneWhenTrue(viewModel.IsBusy || string.IsNullOrEmpty(value));
        }

        private ViewStates OnResultListVisibility(bool isBusy)
        {
            // Uses Invisible, so the layout keeps its space. The non-short-circuit | evaluates
            // both operands.
            return ViewStateExtensions.ToVisibilityInvisibleWhenTrue(string.IsNullOrEmpty(viewModel.SearchResultStateLabel) | isBusy);
        }

        private void ViewPagerOnPageChangedHandler_PageChanged(object sender, int e)
        {
            // e is the new page position, and the tab at the same index is selected.
            TabLayoutSelectTab(e);
        }

        private void TabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            // The pattern variable shadows the tabLayout field, so the sender's tab layout is used
            // here.
            if (sender is TabLayout tabLayout)
            {
                // Tab 0 maps to Third and any other position maps to Second; the pager then jumps
                // to that page without animation.
                var searchMode = tabLayout.SelectedTabPosition == 0 ? ProviderSearchKind.Third : ProviderSearchKind.Second;
                viewModel.SearchMode = searchMode;
                viewPager2.SetCurrentItem(tabLayout.SelectedTabPosition, false);
            }
        }

        private void ButtonProvidersOnlyToggle_Click(object sender, EventArgs e)
        {
            // Uses the same tab-to-mode mapping as tab selection, passing the mode as the
            // command's parameter.
            var searchMode = tabLayout.SelectedTabPosition == 0 ? ProviderSearchKind.Third : ProviderSearchKind.Second;
            viewModel.SearchCommand.Execute(searchMode);
        }

        private void ButtonClearSearch_Click(object sender, EventArgs e)
        {
            // Clearing always searches with Third, whichever tab is selected.
            viewModel.SearchCommand.Execute(ProviderSearchKind.Third);
        }
    }
}

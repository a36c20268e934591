/*
 * Connects a view holder's two-tab search panel to a ReferringProviderSearchViewModel. The
 * constructor stores the activity weakly and keeps the view model. InitializeViewHandlers then
 * finds the child views, gives the ViewPager2 an adapter, wires tab, page and button events, and
 * creates bindings that show, hide and size the result-state views. Tabs and pages stay in step: a
 * page change selects the matching tab, and selecting a tab sets the view model's SearchMode and
 * moves the pager. Dispose undoes this: it detaches the bindings, removes the handlers, disposes
 * the views and clears the fields.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using Android.Views;
    using AndroidX.Fragment.App;
    using AndroidX.ViewPager2.Widget;
    using Google.Android.Material.Tabs;

    /// <summary>
    /// Search panel with mode tabs, filter and find buttons and search result state.
    /// </summary>
    public class SearchPanel2 : ItemViewHolder2
    {
        private readonly ReferringProviderSearchViewModel viewModel;
        /// <summary>
        /// Held weakly so this holder does not keep the activity reachable; the adapter is built
        /// only if the target is still alive.
        /// </summary>
        private readonly WeakReference<FragmentActivity> fragmentActivityWeakReference;
        private Android.Widget.Button filterButton;
        private Android.Widget.Button findMeButton;
        private TabLayout serviceProviderTabLayout;
        private ViewPager2 serviceProviderViewPager;
        private Android.Widget.TextView searchResultStateLabel;
        private Android.Widget.TextView searchResultStateCaption;
        private Android.Widget.LinearLayout searchResultStateView;
        private HintPagerAdapter2 serviceTabsListViewPagerAdapter;
        /// <summary>
        /// Created with the field, so it exists and can be unsubscribed in Dispose even when
        /// InitializeViewHandlers never ran.
        /// </summary>
        private readonly PageChangedCallback onPageChangeCallback = new ();
        /// <summary>
        /// Every binding made in AddVisibilityBindings is collected here, so DetachBindings can
        /// detach them all together.
        /// </summary>
        private readonly List<BindingBridge> disposables = new ();

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPanel"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The transfer.</param>
        public SearchPanel2(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPanel"/> class.
        /// </summary>
        /// <param name="fragmentActivity">The fragment activity.</param>
        /// <param name="viewModel">The view model.</param>
        /// <param name="view">The view object.</param>
        public SearchPanel2(FragmentActivity fragmentActivity, ReferringProviderSearchViewModel viewModel, Android.Views.View view)
            : base(view)
        {
            fragmentActivityWeakReference = new WeakReference<FragmentActivity>(fragmentActivity);

            this.viewModel = viewModel;

            // Runs after viewModel is set, because it reads viewModel.SearchMode and builds the
            // adapter and bindings from it.
            InitializeViewHandlers();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Bindings are detached first, so none still targets the views disposed below; the
            // list is also cleared, so a second call detaches nothing.
            DetachBindings();

            // Fields are null-checked because an instance built with the IntPtr constructor never
            // runs InitializeViewHandlers, and because they are nulled below, so a repeated
            // Dispose skips them.
            if (serviceProviderTabLayout != null)
            {
                serviceProviderTabLayout.TabSelected -= TabLayout_TabSelected;
            }

            if (serviceProviderViewPager != null)
            {
                serviceProviderViewPager.UnregisterOnPageChangeCallback(onPageChangeCallback);
            }

            if (filterButton != null)
            {
                filterButton.Click -= FilterButton_Click;
            }

            if (findMeButton != null)
            {
                findMeButton.Click -= FindMeButton_Click;
            }

            onPageChangeCallback.PageChanged -= OnPageChangeCallback_PageChanged;

            if (filterButton != null)
            {
                filterButton.Dispose();
            }

            filterButton = null;

            if (findMeButton != null)
            {
                findMeButton.Dispose();
            }

            findMeButton = null;

            if (serviceProviderTabLayout != null)
            {
                serviceProviderTabLayout.Dispose();
            }

            serviceProviderTabLayout = null;

            if (serviceProviderViewPager != null)
            {
                // The pager lets go of the adapter before either is disposed, so it no longer
                // refers to the adapter disposed a few lines further down.
                serviceProviderViewPager.Adapter = null;
                serviceProviderViewPager.Dispose();
            }

            serviceProviderViewPager = null;

            if (serviceTabsListViewPagerAdapter != null)
            {
                serviceTabsListViewPagerAdapter.Dispose();
            }

            serviceTabsListViewPagerAdapter = null;

            if (searchResultStateLabel != null)
            {
                searchResultStateLabel.Dispose();
            }

            searchResultStateLabel = null;

            if (searchResultStateView != null)
            {
                searchResultStateView.Dispose();
            }

            searchResultStateView = null;

            if (searchResultStateCaption != null)
            {
                searchResultStateCaption.Dispose();
            }

            searchResultStateCaption = null;

            base.Dispose(disposing);
        }

        private void InitializeViewHandlers()
        {
            serviceProviderTabLayout = this.FindView<TabLayout>(2131363668);
            // Two titles are set, matching the two positions, 0 and 1, that the handlers below map
            // to search modes.
            TabLayoutExtensions.SetTabTitlesFromResources(serviceProviderTabLayout, new[] { 2131953443, 2131953444 });
            serviceProviderViewPager = this.FindView<ViewPager2>(2131363669);
            filterButton = this.FindView<Android.Widget.Button>(2131363656);
            searchResultStateView = this.FindView<Android.Widget.LinearLayout>(2131363672);
            searchResultStateLabel = this.FindView<Android.Widget.TextView>(2131363532);
            findMeButton = this.FindView<Android.Widget.Button>(2131363531);
            searchResultStateCaption = this.FindView<Android.Widget.TextView>(2131363184);

            // If the activity has been collected, no adapter is created, but the event wiring
            // below still runs.
            if (fragmentActivityWeakReference.TryGetTarget(out var fragmentActivity))
            {
                serviceTabsListViewPagerAdapter = new HintPagerAdapter2(fragmentActivity, viewModel);
                // Android will not save or restore the pager's own state, so the page shown comes
                // from the tab selected from SearchMode below.
                serviceProviderViewPager.SaveEnabled = false;
                serviceProviderViewPager.Adapter = serviceTabsListViewPagerAdapter;
            }

            serviceProviderTabLayout.TabSelected += TabLayout_TabSelected;
            serviceProviderViewPager.RegisterOnPageChangeCallback(onPageChangeCallback);

            filterButton.Click += FilterButton_Click;
            findMeButton.Click += FindMeButton_Click;
            onPageChangeCallback.PageChanged += OnPageChangeCallback_PageChanged;

            // This comes after the handlers are attached, so selecting the tab reaches
            // TabLayout_TabSelected. Example: SearchMode Providers gives position 1, which is
            // selected without animation; the handler then stores the mode and moves the pager.
            // Default2 is skipped and leaves the first tab.
            if (viewModel.SearchMode != SearchMode2.Default2)
            {
                SetSelectedTabAndListAdapterContent(viewModel.SearchMode == SearchMode2.Providers ? 1 : 0, false);
            }

            AddVisibilityBindings();
        }

        private void AddVisibilityBindings()
        {
            // A null or empty label gives Gone and any text gives Visible. Example: "" hides the
            // whole state view.
            var resultLabelVisibility = this.CreateBindingSet(
                    () => viewModel.SearchResultStateLabel,
                    () => searchResultStateView.Visibility,
                    BindingMode.OneWay,
                    null,
                    null)
                .Convert(value => string.IsNullOrEmpty(value) ? ViewStates.Gone : ViewStates.Visible);
            AddDisposable(resultLabelVisibility);

            // ReSharper disable once HeapView.CanAvoidClosure
            AddDisposable(this.CreateBindingSet(
                () => viewModel.SearchResultStateLabel,
                () => searchResultStateLabel.Text,
                BindingMode.OneWay,
                null,
                null));

            // IsBusy is read inside the converter. Example: label "x" while busy passes true, and
            // label "x" while idle passes false.
            AddDisposable(this.CreateBindingSet(
                () => viewModel.SearchResultStateLabel,
                () => searchResultStateView.Visibility,
                BindingMode.OneWay,
                null,
                null)
                .Convert(value => ViewStateExtensions.ToVisibilityGoneWhenTrue(viewModel.IsBusy || string.IsNullOrEmpty(value))));

            // ShowClearButton drives the find-me button through ToVisibilityGoneWhenFalse.
            var buttonVisibilityDisposable = this.CreateBindingSet(
                    () => viewModel.ShowClearButton,
                    () => findMeButton.Visibility,
                    BindingMode.OneWay,
                    false,
                    false)
                .Convert(value => ViewStateExtensions.ToVisibilityGoneWhenFalse(value));

            AddDisposable(buttonVisibilityDisposable);

            // Example: ShowClearButton true sets WeightSum to 2.0 and false sets it to 1.0, which
            // changes how the LinearLayout shares space among its weighted children.
            var columnWidth = this.CreateBindingSet(
                    () => viewModel.ShowClearButton,
                    () => searchResultStateView.WeightSum,
                    BindingMode.OneWay,
                    false,
                    false)
                .Convert(value => value ? 2.0F : 1.0F);
            AddDisposable(columnWidth);

            // The IsBusy binding reads the label inside its converter. It passes true when the
            // label is empty or busy is true. Example: busy with label "x" passes true.
            AddDisposable(this.CreateBindingSet(
                () => viewModel.IsBusy,
                () => searchResultStateView.Visibility,
                BindingMode.OneWay,
                false,
                false)
                .Convert(value => ViewStateExtensions.ToVisibilityInvisibleWhenTrue(string.IsNullOrEmpty(viewModel.SearchResultStateLabel) || value)));

            // A null value maps straight to Gone. A true or false value goes to
            // ToVisibilityGoneWhenTrue, so the caption depends on whether a result was reported at
            // all.
            AddDisposable(this.CreateBindingSet(
                () => viewModel.FoundProvidersMatchingCriteria,
                () => searchResultStateCaption.Visibility,
                BindingMode.OneWay,
                default(bool?),
                default(bool?))
                .Convert(value => value.HasValue ? ViewStateExtensions.ToVisibilityGoneWhenTrue(value.Value) : ViewStates.Gone));
        }

        private void AddDisposable(BindingBridge disposable)
        {
            disposables.Add(disposable);
        }

        /// <summary>
        /// Called from Dispose; clearing afterwards keeps a later call from detaching the same
        /// bindings twice.
        /// </summary>
        private void DetachBindings()
        {
            foreach (var disposable in disposables)
            {
                disposable.Detach();
            }

            disposables.Clear();
        }

        /// <summary>
        /// The pager position becomes the selected tab with the default smooth scroll. The
        /// TabSelected handler then sets SearchMode, so swiping also changes the mode.
        /// </summary>
        private void OnPageChangeCallback_PageChanged(object? sender, int position)
        {
            SetSelectedTabAndListAdapterContent(position);
        }

        // ReSharper disable once UnusedParameter.Local
        private void FindMeButton_Click(object? sender, EventArgs e)
        {
            // Always searches with Default2, whatever tab is selected, unlike FilterButton_Click.
            viewModel.SearchCommand.Execute(SearchMode2.Default2);
        }

        private void TabLayout_TabSelected(object? sender, TabLayout.TabSelectedEventArgs e)
        {
            // Acts only when the sender is a TabLayout; the position comes from
            // SelectedTabPosition, not from the event args.
            if (sender is TabLayout tabLayout)
            {
                // Position 0 is Default2 and any other position is Providers.
                var searchModeType = tabLayout.SelectedTabPosition == 0 ? SearchMode2.Default2 : SearchMode2.Providers;
                viewModel.SearchMode = searchModeType;
                // No animation. When the change started from the pager, the pager is already at
                // this position.
                serviceProviderViewPager.SetCurrentItem(tabLayout.SelectedTabPosition, false);
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private void FilterButton_Click(object? sender, EventArgs eventArgs)
        {
            // Same mapping as TabLayout_TabSelected, read from the current tab rather than from
            // the view model's SearchMode.
            var searchMode = serviceProviderTabLayout.SelectedTabPosition == 0 ? SearchMode2.Default2 : SearchMode2.Providers;

            viewModel.SearchCommand.Execute(searchMode);
        }

        private void SetSelectedTabAndListAdapterContent(int position, bool smoothScroll = true)
        {
            // Only the tab is selected here; the pager follows through TabLayout_TabSelected when
            // TabSelected is raised.
            var tabData = serviceProviderTabLayout.GetTabAt(position);

            serviceProviderTabLayout.SelectTab(tabData, smoothScroll);
        }
    }
}

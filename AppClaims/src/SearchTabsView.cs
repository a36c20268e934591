/*
 * Connects a two-tab TabLayout to a ViewPager2 whose pages come from ProviderPagerAdapter2, and
 * binds view model search state to the results area, clear button and no-results header. Tab
 * selection writes SearchMode into the view model and moves the pager. Page changes reported by
 * the registered callback select the matching tab, which feeds back through the same tab handler.
 * The search button runs SearchCommand with the mode of the selected tab, and the clear button
 * runs it with Third. Bindings are collected in a list so Dispose can detach them before it
 * unhooks handlers and releases the views.
 */
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using System;
using System.Collections.Generic;
using View = Android.Views.View;

namespace App.Claims
{
    public class SearchTabsView : ChoiceViewHolder
    {
        private readonly ProviderSearchViewModel2 viewModel;
        /// <summary>
        /// Holds the fragment without keeping it alive; the fragment is needed only once, to build
        /// the pager adapter.
        /// </summary>
        private readonly WeakReference<AndroidX.Fragment.App.Fragment> fragmentReference;

        private Android.Widget.Button resultsButton;
        private Android.Widget.Button clearButton;
        private TabLayout searchTabLayout;
        private ViewPager2 viewPager;
        private Android.Widget.TextView searchResultStateHeader;
        private Android.Widget.TextView searchResultStateText;
        private Android.Widget.LinearLayout resultsContainer;
        private ProviderPagerAdapter2 adapter;

        // Need to be kept as a strong reference
        private readonly PageChangedCallback pageStateChangeCallback = new PageChangedCallback();

        /// <summary>
        /// Every binding created in BindView is added here so Clear can detach all of them
        /// together.
        /// </summary>
        private readonly List<Binding2> viewModelSubscriptions = new List<Binding2>();

        public SearchTabsView(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public SearchTabsView(AndroidX.Fragment.App.Fragment context, ProviderSearchViewModel2 viewModel, View viewContext)
            : base(viewContext)
        {
            this.fragmentReference = new WeakReference<AndroidX.Fragment.App.Fragment>(context);
            this.viewModel = viewModel;
            // Runs at the end of construction, after fragmentReference and viewModel are set,
            // because binding and adapter creation read both.
            this.InflateAndBindElements();
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are detached first so no view model change writes into views that are
            // disposed further down.
            this.Clear();

            this.viewPager?.UnregisterOnPageChangeCallback(this.pageStateChangeCallback);

            if (this.resultsButton != null)
            {
                this.resultsButton.Click -= this.ApplyButtonClicked;
            }

            if (this.searchTabLayout != null)
            {
                this.searchTabLayout.TabSelected -= this.OnSearchTabSelected;
            }

            this.pageStateChangeCallback.PageChanged -= this.OnPageChanged;

            if (this.clearButton != null)
            {
                this.clearButton.Click -= this.OnClearButtonClicked;
            }

            this.resultsButton?.Dispose();
            this.resultsButton = null;

            this.clearButton?.Dispose();
            this.clearButton = null;

            this.searchTabLayout?.Dispose();
            this.searchTabLayout = null;

            if (this.viewPager != null)
            {
                // The adapter is unhooked from the pager before either is disposed, so the pager
                // never holds a released adapter.
                this.viewPager.Adapter = null;
                this.viewPager.Dispose();
                this.viewPager = null;
            }

            this.adapter?.Dispose();
            this.adapter = null;

            this.searchResultStateText?.Dispose();
            this.searchResultStateText = null;

            this.resultsContainer?.Dispose();
            this.resultsContainer = null;

            this.searchResultStateHeader?.Dispose();
            this.searchResultStateHeader = null;

            base.Dispose(disposing);
        }

        private void InflateAndBindElements()
        {
            this.searchTabLayout = this.FindViewById<TabLayout>(Resource.Id.search_method_tabs);
            TabLayoutExtensions.SetTabTitles(this.searchTabLayout, new int[] { 2131953395, 2131953396 });
            this.viewPager = this.FindViewById<ViewPager2>(Resource.Id.search_method_view_pager);
            this.searchResultStateText = this.FindViewById<Android.Widget.TextView>(Resource.Id.providers_list_state_label);
            this.resultsButton = this.FindViewById<Android.Widget.Button>(Resource.Id.search_button);
            this.clearButton = this.FindViewById<Android.Widget.Button>(Resource.Id.providers_list_clear_button);
            this.searchResultStateHeader = this.FindViewById<Android.Widget.TextView>(Resource.Id.no_results_found_label);
            this.resultsContainer = this.FindViewById<Android.Widget.LinearLayout>(Resource.Id.search_results_state_container);

            // If the fragment has already been collected, no adapter is created and the pager
            // stays empty, but the handlers below are still attached.
            if (this.fragmentReference.TryGetTarget(out AndroidX.Fragment.App.Fragment fragment))
            {
                this.adapter = new ProviderPagerAdapter2(fragment, this.viewModel);

                // Turning off saved state stops ViewPager2 from restoring its own page position
                // over the one chosen from SearchMode.
                this.viewPager.SaveEnabled = false;
                this.viewPager.Adapter = this.adapter;
            }

            this.searchTabLayout.TabSelected += this.OnSearchTabSelected;

            this.viewPager.RegisterOnPageChangeCallback(this.pageStateChangeCallback);

            this.pageStateChangeCallback.PageChanged += this.OnPageChanged;

            this.resultsButton.Click += this.ApplyButtonClicked;

            this.clearButton.Click += this.OnClearButtonClicked;

            // Restores the tab from the view model without animation: Second selects position 1
            // and First selects 0, while Third leaves the default tab.
            if (this.viewModel.SearchMode != ProviderSearchKind.Third)
            {
                this.OnSearchTabSelected(this.viewModel.SearchMode == ProviderSearchKind.Second ? 1 : 0, false);
            }

            this.BindView();
        }

        private void BindView()
        {
            // Three bindings set resultsContainer.Visibility from different inputs, so the last
            // one to fire decides the value. This one only checks that the label is non-empty.
            this.AddBinding(BindingExtensions.BindPropertyPair<string, ViewStates>(this, () => this.viewModel.SearchResultStateLabel, () => this.resultsContainer.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(text => string.IsNullOrEmpty(text) ? ViewStates.Gone : ViewStates.Visible));

            this.AddBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.viewModel.SearchResultStateLabel, () => this.searchResultStateText.Text, ListStyle.Third, null, null));

            // Also hides the container while busy, because GetLabelVisibility reads IsBusy when
            // the label changes.
            this.AddBinding(BindingExtensions.BindPropertyPair<string, ViewStates>(this, () => this.viewModel.SearchResultStateLabel, () => this.resultsContainer.Visibility, ListStyle.Third, null, null)
                .ConvertSourceToTarget(this.GetLabelVisibility));

            this.AddBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.viewModel.ShowClearButton, () => this.clearButton.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(visibility => visibility ? ViewStates.Visible : ViewStates.Gone));

            // The weight sum follows the clear button: 2 when it is shown beside the search
            // button, 1 when only one button remains.
            this.AddBinding(BindingExtensions.BindPropertyPair<bool, float>(this, () => this.viewModel.ShowClearButton, () => this.resultsContainer.WeightSum, ListStyle.Third, false, false)
                .ConvertSourceToTarget(visibility => visibility ? 2 : 1));

            // Runs when IsBusy changes and uses Invisible rather than Gone. Example: IsBusy true
            // with a label of "x" makes this binding give Invisible, while the binding above would
            // give Gone.
            this.AddBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.viewModel.IsBusy, () => this.resultsContainer.Visibility, ListStyle.Third, false, false)
                .ConvertSourceToTarget(this.GetHeaderVisibility));

            // A null result, meaning no search yet, hides the header; otherwise the found flag is
            // passed to ToGoneIfTrue.
            this.AddBinding(BindingExtensions.BindPropertyPair<bool?, ViewStates>(this, () => this.viewModel.FoundProvidersMatchingCriteria, () => this.searchResultStateHeader.Visibility, ListStyle.Third, null, null)
                                                .ConvertSourceToTarget(foundProvidersMatchingCriteria => foundProvidersMatchingCriteria.HasValue ? ViewStateExtensions.ToGoneIfTrue(foundProvidersMatchingCriteria.Value) : ViewStates.Gone));
        }

        /// <summary>
        /// A page swipe selects the matching tab with smooth scrolling, which keeps the tab strip
        /// and the pager in step.
        /// </summary>
        private void OnPageChanged(object sender, int position)
        {
            this.OnSearchTabSelected(position, true);
        }

        private void ApplyButtonClicked(object sender, EventArgs e)
        {
            // Any position other than 0 maps to Second, so a third tab would search as Second.
            ProviderSearchKind searchMode = this.searchTabLayout.SelectedTabPosition == 0 ? ProviderSearchKind.First : ProviderSearchKind.Second;

            this.viewModel.SearchCommand.Execute(searchMode);
        }

        /// <summary>
        /// Fires on user or programmatic tab changes. It moves the pager without animation, so a
        /// page change coming back from the pager lands on the position it already shows.
        /// </summary>
        private void OnSearchTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            if (sender is TabLayout tabLayout)
            {
                // Derives the mode from the position the same way ApplyButtonClicked does, so
                // SearchMode and the search command agree.
                ProviderSearchKind mode = tabLayout.SelectedTabPosition == 0 ? ProviderSearchKind.First : ProviderSearchKind.Second;
                this.viewModel.SearchMode = mode;

                this.viewPager.SetCurrentItem(tabLayout.SelectedTabPosition, false);
            }
        }

        private void OnClearButtonClicked(object sender, EventArgs e)
        {
            this.viewModel.SearchCommand.Execute(ProviderSearchKind.Third);
        }

        /// <summary>
        /// Shared by the constructor (no smooth scroll) and OnPageChanged (smooth scroll). Both
        /// pass a position from the pager or SearchMode, which stays within the two tabs.
        /// </summary>
        private void OnSearchTabSelected(int position, bool shouldSmoothScroll = true)
        {
            Google.Android.Material.Tabs.TabLayout.Tab tab = this.searchTabLayout.GetTabAt(position);
            this.searchTabLayout.SelectTab(tab, shouldSmoothScroll);
        }

        private void AddBinding(Binding2 binding)
        {
            this.viewModelSubscriptions.Add(binding);
        }

        /// <summary>
        /// Each binding is detached, then the list is emptied, so a second Dispose call detaches
        /// nothing twice.
        /// </summary>
        private void Clear()
        {
            foreach (Binding2 subscription in this.viewModelSubscriptions)
            {
                subscription.Detach();
            }

            this.viewModelSubscriptions.Clear();
        }

        private Android.Views.ViewStates GetLabelVisibility(string value)
        {
            // Hidden when busy or when the label is null or empty. For example, a label of "x"
            // while busy still gives Gone.
            return ViewStateExtensions.ToGoneIfTrue(this.viewModel.IsBusy || string.IsNullOrEmpty(value));
        }

        private Android.Views.ViewStates GetHeaderVisibility(bool value)
        {
            // Made invisible when the label is empty or the passed busy flag is true, so the
            // container keeps its space in the layout.
            return ViewStateExtensions.ToInvisibleIfTrue(string.IsNullOrEmpty(this.viewModel.SearchResultStateLabel) || value);
        }
    }
}

/*
 * Connects a two-tab provider search screen to its view model: the tabs and a swipeable pager stay
 * in step, and the selected tab decides the search kind. The constructor finds the views, attaches
 * a pager adapter if the activity is still alive, subscribes the tab, page and button handlers,
 * selects the starting tab and then binds view-model properties to view visibility and text.
 * Swiping the pager selects the matching tab, whose handler writes SearchMode and moves the pager
 * to that same position. Dispose detaches the bindings and handlers before releasing the views.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;

namespace App.Claims
{
    public class SearchPanel : ChoiceViewHolder
    {
        /// <summary>
        /// One callback instance is registered on the pager, so Dispose can unregister that same
        /// object.
        /// </summary>
        private readonly PageChangedCallback pageChangedListener = new PageChangedCallback();
        /// <summary>
        /// Held weakly so this holder does not keep the activity alive; it is read only once, while
        /// the adapter is created.
        /// </summary>
        private readonly WeakReference<FragmentActivity> weakContext;
        private readonly ReferringProviderViewModel viewModel;

        private Button clearAllButton;
        private Button searchButton;
        private TabLayout tabLayout;
        private ViewPager2 searchResultsPager;
        private TextView searchLoadingLabel;
        private TextView resultsFoundLabel;
        private LinearLayout searchResultsLabels;
        private HintPagerAdapter searchResultsPagerAdapter;

        /// <summary>
        /// Every binding made in ApplyBindings is kept here so Dispose can detach it.
        /// </summary>
        private readonly List<Binding2> bindings = new List<Binding2>();

        /// <summary>
        /// Runtime wrapping constructor; it sets none of the fields, so weakContext and viewModel
        /// stay null.
        /// </summary>
        public SearchPanel(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {

        }

        public SearchPanel(FragmentActivity context, ReferringProviderViewModel viewModel, View view)
            : base(view)
        {
            this.weakContext = new WeakReference<FragmentActivity>(context);
            this.viewModel = viewModel;
            this.InitializeViews();
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are detached first so they stop writing to views that are about to be
            // disposed.
            this.ClearBindings();
            this.pageChangedListener.PageChanged -= this.OnPageChanged;
            if (this.tabLayout != null) this.tabLayout.TabSelected -= this.OnTabSelected;
            this.searchResultsPager?.UnregisterOnPageChangeCallback(this.pageChangedListener);
            if (this.searchButton != null) this.searchButton.Click -= this.OnSearchButtonClicked;
            if (this.clearAllButton != null) this.clearAllButton.Click -= this.OnClearAllClicked;
            this.clearAllButton?.Dispose();
            this.clearAllButton = null;
            this.searchButton?.Dispose();
            this.searchButton = null;
            this.tabLayout?.Dispose();
            this.tabLayout = null;
            if (this.searchResultsPager != null)
            {
                // The adapter is removed from the pager before either one is disposed.
                this.searchResultsPager.Adapter = null;
                this.searchResultsPager.Dispose();
                this.searchResultsPager = null;
            }
            this.searchResultsPagerAdapter?.Dispose();
            this.searchResultsPagerAdapter = null;
            this.searchLoadingLabel?.Dispose();
            this.searchLoadingLabel = null;
            this.searchResultsLabels?.Dispose();
            this.searchResultsLabels = null;
            this.resultsFoundLabel?.Dispose();
            this.resultsFoundLabel = null;
            base.Dispose(disposing);
        }

        private void InitializeViews()
        {
            this.tabLayout = FindView<TabLayout>(Resource.Id.search_method_tabs);
            TabLayoutExtensions.SetTabTitles(this.tabLayout, new int[] { 2131953395, 2131953396 });
            this.searchResultsPager = FindView<ViewPager2>(Resource.Id.search_method_view_pager);
            this.searchButton = FindView<Button>(Resource.Id.search_button);
            this.searchResultsLabels = FindView<LinearLayout>(Resource.Id.search_results_state_container);
            this.resultsFoundLabel = FindView<TextView>(Resource.Id.providers_list_state_label);
            this.clearAllButton = FindView<Button>(Resource.Id.providers_list_clear_button);
            this.searchLoadingLabel = FindView<TextView>(Resource.Id.no_results_found_label);

            // If the activity has already been collected, no adapter is created and the pager
            // stays empty.
            if (this.weakContext.TryGetTarget(out FragmentActivity context))
            {
                this.searchResultsPagerAdapter = new HintPagerAdapter(context, viewModel);
                // Turning off SaveEnabled stops the pager from saving and restoring its own view
                // state.
                this.searchResultsPager.SaveEnabled = false;
                this.searchResultsPager.Adapter = searchResultsPagerAdapter;
            }

            // This handler is attached before the starting tab is selected, so a tab change here
            // also moves the pager and sets SearchMode.
            tabLayout.TabSelected += OnTabSelected;

            this.searchResultsPager.RegisterOnPageChangeCallback(this.pageChangedListener);
            this.pageChangedListener.PageChanged += this.OnPageChanged;

            this.searchButton.Click += this.OnSearchButtonClicked;
            this.clearAllButton.Click += this.OnClearAllClicked;
            // Second opens tab 1 and First opens tab 0. Third leaves whichever tab the layout
            // selects by default.
            if (viewModel.SearchMode != ProviderSearchKind.Third)
            {
                SelectTab(viewModel.SearchMode == ProviderSearchKind.Second ? 1 : 0, false);
            }
            this.ApplyBindings();
        }

        private void ApplyBindings()
        {
            // Three bindings write searchResultsLabels.Visibility. This one shows the container
            // whenever the state label has text.
            this.AddBinding(BindingExtensions.BindPropertyPair<string, ViewStates>(this, () => viewModel.SearchResultStateLabel, () => searchResultsLabels.Visibility, ListStyle.Third, null, null)
                    .Convert(x => string.IsNullOrEmpty(x) ? ViewStates.Gone : ViewStates.Visible));
            this.AddBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => viewModel.SearchResultStateLabel, () => resultsFoundLabel.Text, ListStyle.Third, null, null));
            // This one also hides the container while the view model is busy.
            this.AddBinding(BindingExtensions.BindPropertyPair<string, ViewStates>(this, () => viewModel.SearchResultStateLabel, () => searchResultsLabels.Visibility, ListStyle.Third, null, null)
                .Convert(x => ViewStateExtensions.ToGoneIfTrue(viewModel.IsBusy || string.IsNullOrEmpty(x))));

            this.AddBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => viewModel.ShowClearButton, () => clearAllButton.Visibility, ListStyle.Third, false, false)
                .Convert(c => ViewStateExtensions.ToGoneIfFalse(c)));
            // The container's weight sum follows the clear button: 2 when it is shown and 1 when
            // it is hidden.
            this.AddBinding(BindingExtensions.BindPropertyPair<bool, float>(this, () => viewModel.ShowClearButton, () => searchResultsLabels.WeightSum, ListStyle.Third, false, false)
                .Convert(c => c ? 2 : 1));

            // Triggered by IsBusy. The container becomes invisible when the label is empty or a
            // search is running, so it keeps its layout space.
            this.AddBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => viewModel.IsBusy, () => searchResultsLabels.Visibility, ListStyle.Third, false, false)
                .Convert(x => ViewStateExtensions.ToInvisibleIfTrue(string.IsNullOrEmpty(viewModel.SearchResultStateLabel) | x)));
            // A null match result hides the label. Otherwise visibility comes from ToGoneIfTrue on
            // the value.
            this.AddBinding(BindingExtensions.BindPropertyPair<bool?, ViewStates>(this, () => viewModel.FoundProvidersMatchingCriteria, () => searchLoadingLabel.Visibility, ListStyle.Third, default(bool?), default(bool?))
                .Convert(x => x.HasValue ? ViewStateExtensions.ToGoneIfTrue(x.GetValueOrDefault()) : ViewStates.Gone));
        }
        private void OnPageChanged(object sender, int e)
        {
            // The new page index is used directly as the tab index. Tab selection then calls
            // SetCurrentItem with the same position, so the round trip settles.
            SelectTab(e, skipAnimation: true);
        }

        private void OnSearchButtonClicked(object sender, EventArgs e)
        {
            // Tab 0 maps to First and every other position maps to Second.
            var selectedMode = tabLayout.SelectedTabPosition == 0 ? ProviderSearchKind.First : ProviderSearchKind.Second;
            viewModel.SearchCommand.Execute(selectedMode);
        }

        private void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            if (sender is TabLayout tabButtons)
            {
                var searchMode = tabButtons.SelectedTabPosition == 0 ? ProviderSearchKind.First : ProviderSearchKind.Second;
                this.viewModel.SearchMode = searchMode;
                // The pager jumps straight to the tab's page with no smooth scroll.
                this.searchResultsPager.SetCurrentItem(tabButtons.SelectedTabPosition, false);
            }
        }

        private void OnClearAllClicked(object sender, EventArgs e)
        {
            // Clearing uses the same search command, with Third as its argument.
            viewModel.SearchCommand.Execute(ProviderSearchKind.Third);
        }

        private void SelectTab(int tabIndex, bool skipAnimation = true)
        {
            // GetTabAt returns null for an index outside the tabs.
            var tab = this.tabLayout.GetTabAt(tabIndex);
            this.tabLayout.SelectTab(tab, skipAnimation);
        }
        private void AddBinding(Binding2 binding)
        {
            this.bindings.Add(binding);
        }
        private void ClearBindings()
        {
            foreach (Binding2 binding in this.bindings)
            {
                // Detaching stops each binding from pushing view-model changes into the views. The
                // list is then emptied, so a second call has nothing to detach.
                binding.Detach();
            }

            this.bindings.Clear();
        }
    }
}

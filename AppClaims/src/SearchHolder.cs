/*
 * Connects a search panel inside a list item to a ProviderViewModel. Two tabs in a TabLayout drive
 * a ViewPager2 of search pages, while a results row, a no-results message and a claim button
 * follow view-model properties through one-way bindings. Construction finds the child views,
 * attaches the pager adapter, wires tab and page events, selects the starting tab and then creates
 * the bindings. Selecting a tab writes SearchMode and moves the pager, and the pager's page-change
 * callback feeds back into UpdateTabsSelection, which also sets result visibility directly.
 * Dispose detaches the bindings and unhooks every handler before releasing the views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Widget;
using Google.Android.Material.Tabs;
using AView = Android.Views.View;

namespace App.Claims
{
    internal class SearchHolder : ItemViewHolder2
    {
        private readonly ProviderViewModel viewModel;

        /// <summary>
        /// Held weakly so the holder does not keep the activity alive; it is read only once, in
        /// SetupControls, to build the pager adapter.
        /// </summary>
        private readonly WeakReference<FragmentActivity> activityRef;

        /// <summary>
        /// One callback instance, created with the holder, so Dispose can unregister the same
        /// object that SetupControls registered.
        /// </summary>
        private readonly PageChangedCallback onPageChangeCallback = new PageChangedCallback();

        /// <summary>
        /// Every binding created in SetupBindings is kept here so ClearBindings can detach all of
        /// them on Dispose.
        /// </summary>
        private readonly List<BindingBridge> bindings = new List<BindingBridge>();

        private Button buttonClaim;

        private Button clearFilterButton;

        private TabLayout tabLayout;

        private ViewPager2 viewPager;

        private Android.Widget.TextView resultsCount, anyResultsMessage;

        private LinearLayout resultsLinearLayout;

        private SearchPagerAdapter tabsAdapter;

        /// <summary>
        /// Runtime constructor for wrapping an existing Java object; it runs no setup, so every
        /// view field stays null and Dispose skips them through its null checks.
        /// </summary>
        public SearchHolder(IntPtr javaRef, JniHandleOwnership transfer) : base(javaRef, transfer)
        {
        }

        public SearchHolder(FragmentActivity activity, ProviderViewModel viewModel, AView itemView) : base(itemView)
        {
            this.activityRef = new WeakReference<FragmentActivity>(activity);
            this.viewModel = viewModel;
            this.SetupControls();
        }

        protected override void Dispose(bool disposing)
        {
            // Bindings are detached first so that no view-model change can write to views that are
            // about to be disposed.
            this.ClearBindings();

            if (this.onPageChangeCallback != null)
            {
                this.onPageChangeCallback.PageChanged -= this.OnCurrentPageChanged;
            }

            if (this.tabLayout != null)
            {
                this.tabLayout.TabSelected -= this.TabLayout_TabSelected;
                this.tabLayout.Dispose();
                this.tabLayout = null;
            }

            if (this.viewPager != null)
            {
                // The callback is unregistered and the adapter cleared before the pager is
                // disposed, so the pager drops its references to this holder and to the adapter.
                this.viewPager.UnregisterOnPageChangeCallback(this.onPageChangeCallback);
                this.viewPager.Adapter = null;
                this.viewPager.Dispose();
                this.viewPager = null;
            }

            if (this.buttonClaim != null)
            {
                this.buttonClaim.Click -= this.OnClaimButtonClicked;
                this.buttonClaim.Dispose();
                this.buttonClaim = null;
            }

            if (this.clearFilterButton != null)
            {
                this.clearFilterButton.Click -= this.ClearFilterButtonClicked;
                this.clearFilterButton.Dispose();
                this.clearFilterButton = null;
            }

            this.tabsAdapter?.Dispose();
            this.tabsAdapter = null;
            this.anyResultsMessage?.Dispose();
            this.anyResultsMessage = null;
            this.resultsLinearLayout?.Dispose();
            this.resultsLinearLayout = null;
            this.resultsCount?.Dispose();
            this.resultsCount = null;
            base.Dispose(disposing);
        }

        private void SetupControls()
        {
            this.GetControl<Android.Widget.TextView>(2131362661).Text = this.ItemView.Context?.GetString(2131953284);
            this.buttonClaim = this.GetControl<Button>(2131363656);
            this.resultsCount = this.GetControl<Android.Widget.TextView>(2131363532);
            this.anyResultsMessage = this.GetControl<Android.Widget.TextView>(2131363184);
            this.clearFilterButton = this.GetControl<Button>(2131363531);
            this.tabLayout = this.GetControl<TabLayout>(2131363668);
            this.viewPager = this.GetControl<ViewPager2>(2131363669);
            this.resultsLinearLayout = this.GetControl<LinearLayout>(2131363672);

            // Tab order sets the position mapping used throughout: position 0 is the Map search,
            // position 1 is the Pharmacy search.
            TabLayoutExtensions.SetTabTitlesFromResources(this.tabLayout, new[] { 2131953445, 2131953442 });
            this.anyResultsMessage.Text = this.anyResultsMessage.Context?.GetString(2131951836);

            // If the activity has already been collected, no adapter is created and the pager
            // stays empty, but events and bindings are still wired.
            if (this.activityRef.TryGetTarget(out FragmentActivity activity))
            {
                // With SaveEnabled off, the pager does not save or restore its own state, so the
                // selected page comes only from SearchMode below.
                this.viewPager.SaveEnabled = false;
                this.tabsAdapter = new SearchPagerAdapter(activity, this.viewModel);
                this.viewPager.Adapter = this.tabsAdapter;
            }

            this.tabLayout.TabSelected += this.TabLayout_TabSelected;
            this.onPageChangeCallback.PageChanged += this.OnCurrentPageChanged;
            this.viewPager.RegisterOnPageChangeCallback(this.onPageChangeCallback);
            // Selects the starting tab from SearchMode without animation before the bindings
            // exist: Pharmacy gives tab 1, any other mode gives tab 0.
            this.UpdateTabsSelection(this.viewModel.SearchMode == SearchKind.Pharmacy ? 1 : 0, false);
            this.SetupBindings();
            this.buttonClaim.Click += this.OnClaimButtonClicked;
            this.clearFilterButton.Click += this.ClearFilterButtonClicked;
        }

        private void SetupBindings()
        {
            // Each binding copies a view-model property into a view property (SourceToTarget). The
            // two trailing arguments give the values used for both sides, for example false or
            // SearchKind.Map.
            this.AddBinding(BindingFactory.CreateBinding<string, string>(
                this,
                () => this.viewModel.SearchResultStateLabel,
                () => this.resultsCount.Text,
                BindingMode.SourceToTarget,
                null,
                null));
            this.AddBinding(BindingFactory.CreateBinding<bool, ViewStates>(
                this,
                () => this.viewModel.ShowClearButton,
                () => this.clearFilterButton.Visibility,
                BindingMode.SourceToTarget,
                false,
                false).ConvertSourceToDestination(show => ViewStateExtensions.ToVisibilityGoneWhenFalse(show)));
            // The layout's weight sum grows from 1 to 2 when the clear button is shown, which
            // presumably leaves room for the extra child.
            this.AddBinding(BindingFactory.CreateBinding<bool, float>(
                this,
                () => this.viewModel.ShowClearButton,
                () => this.resultsLinearLayout.WeightSum,
                BindingMode.SourceToTarget,
                false,
                false).ConvertSourceToDestination(show => show ? 2 : 1));
            // Triggered by changes to the label, but the converter also reads SearchMode and
            // IsBusy, so changes to those alone do not re-run it.
            this.AddBinding(BindingFactory.CreateBinding<string, ViewStates>(
                this,
                () => this.viewModel.SearchResultStateLabel,
                () => this.resultsLinearLayout.Visibility,
                BindingMode.SourceToTarget,
                null,
                null).ConvertSourceToDestination(this.GetResultsLayoutVisibility));
            this.AddBinding(BindingFactory.CreateBinding<SearchKind, ViewStates>(
                this,
                () => this.viewModel.SearchMode,
                () => this.buttonClaim.Visibility,
                BindingMode.SourceToTarget,
                SearchKind.Map,
                SearchKind.Map).ConvertSourceToDestination(mode => ViewStateExtensions.ToVisibilityGoneWhenTrue(mode == SearchKind.Pharmacy)));
            // These two bindings write the same target. Both converters compute the same rule,
            // hidden unless the mode is Map and FoundProvidersMatchingCriteria is explicitly
            // false, so whichever fires last agrees with the other.
            this.AddBinding(BindingFactory.CreateBinding<bool?, ViewStates>(
                this,
                () => this.viewModel.FoundProvidersMatchingCriteria,
                () => this.anyResultsMessage.Visibility,
                BindingMode.SourceToTarget,
                default(bool?),
                default(bool?)).ConvertSourceToDestination(this.GetNoResultsVisibilityByResult));
            this.AddBinding(BindingFactory.CreateBinding<SearchKind, ViewStates>(
                this,
                () => this.viewModel.SearchMode,
                () => this.anyResultsMessage.Visibility,
                BindingMode.SourceToTarget,
                SearchKind.Map,
                SearchKind.Map).ConvertSourceToDestination(this.GetNoResultsVisibilityByMode));
        }

        /// <summary>
        /// Sets result visibility directly for the page being shown, then selects the matching tab;
        /// it runs at construction and on every pager page change.
        /// </summary>
        private void UpdateTabsSelection(int tabPosition, bool smoothScroll = true)
        {
            if (tabPosition == 0)
            {
                var pharmacyName = string.Empty;
                var postCode = string.Empty;
                // Criteria are read only when ClaimFlow is a SearchCriteria; otherwise both stay
                // empty and the fallbacks below decide.
                if (this.viewModel.ClaimFlow is SearchCriteria flowModel)
                {
                    pharmacyName = flowModel.ProviderPharmacy;
                    postCode = flowModel.PostCode;
                }

                var hasPharmacyName = !string.IsNullOrEmpty(pharmacyName);
                var hasPostCode = !string.IsNullOrEmpty(postCode);

                // Any criterion forces the row visible. Example: pharmacy name "A" with no post
                // code gives Visible; with neither, the row is gone while busy or when the label
                // is empty.
                this.resultsLinearLayout.Visibility = hasPharmacyName || hasPostCode
                    ? ViewStates.Visible
                    : ViewStateExtensions.ToVisibilityGoneWhenTrue(this.viewModel.IsBusy || string.IsNullOrEmpty(this.viewModel.SearchResultStateLabel));
                // The message is forced visible only when both criteria are set and there are no
                // results; otherwise it follows FoundProvidersMatchingCriteria, and null hides it.
                this.anyResultsMessage.Visibility = (this.viewModel.SearchResults == null ||
                                                     !this.viewModel.SearchResults.Any()) && hasPharmacyName && hasPostCode
                    ? ViewStates.Visible
                    : this.viewModel.FoundProvidersMatchingCriteria.HasValue
                        ? ViewStateExtensions.ToVisibilityGoneWhenTrue(this.viewModel.FoundProvidersMatchingCriteria.Value)
                        : ViewStates.Gone;
            }
            else
            {
                this.resultsLinearLayout.Visibility = ViewStates.Gone;
                this.anyResultsMessage.Visibility = ViewStates.Gone;
            }

            var tab = this.tabLayout.GetTabAt(tabPosition);
            this.tabLayout.SelectTab(tab, smoothScroll);
        }

        private void TabLayout_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            var tabLayout = sender as TabLayout;
            if (tabLayout != null)
            {
                // Maps the tab position back to the mode, then moves the pager without animation,
                // which raises the page-change callback in turn.
                this.viewModel.SearchMode = tabLayout.SelectedTabPosition == 0 ? SearchKind.Map : SearchKind.Pharmacy;
                this.viewPager.SetCurrentItem(tabLayout.SelectedTabPosition, false);
            }
        }

        private void OnClaimButtonClicked(object sender, EventArgs e)
        {
            // Both buttons run the same SearchCommand and differ only in the SearchKind passed as
            // the parameter.
            this.viewModel.SearchCommand.Execute(SearchKind.Map);
        }

        private void ClearFilterButtonClicked(object sender, EventArgs e)
        {
            this.viewModel.SearchCommand.Execute(SearchKind.ClaimResults);
        }

        private void OnCurrentPageChanged(object sender, int index)
        {
            this.UpdateTabsSelection(index);
        }

        private void AddBinding(BindingBridge binding)
        {
            this.bindings.Add(binding);
        }

        private void ClearBindings()
        {
            // Each binding is detached before the list is emptied; calling this again on an empty
            // list does nothing.
            foreach (var binding in this.bindings)
            {
                binding.Detach();
            }

            this.bindings.Clear();
        }

        private ViewStates GetResultsLayoutVisibility(string stateLabel)
        {
            // Hidden on the Pharmacy tab, while busy, or when the label is null or empty.
            return ViewStateExtensions.ToVisibilityGoneWhenTrue(
                this.viewModel.SearchMode == SearchKind.Pharmacy || this.viewModel.IsBusy || string.IsNullOrEmpty(stateLabel));
        }

        private ViewStates GetNoResultsVisibilityByResult(bool? foundProviders)
        {
            // A null result counts as found (true), so the message stays hidden until a search
            // reports false.
            return ViewStateExtensions.ToVisibilityGoneWhenTrue(
                foundProviders.GetValueOrDefault(true) || this.viewModel.SearchMode != SearchKind.Map);
        }

        private ViewStates GetNoResultsVisibilityByMode(SearchKind mode)
        {
            return ViewStateExtensions.ToVisibilityGoneWhenTrue(
                mode != SearchKind.Map || this.viewModel.FoundProvidersMatchingCriteria.GetValueOrDefault(true));
        }
    }
}

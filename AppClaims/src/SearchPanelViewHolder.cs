/*
 * A view holder for a search panel that finds its child views and links a TabLayout with a
 * ViewPager2. It also keeps view visibility in step with a provider-search view model. The
 * constructor calls Bind, which looks up the views and creates the pager adapter only while the
 * activity is still reachable. Bind then subscribes to tab, page and button events, selects the
 * first tab from vm.SearchMode and registers property bindings. Selecting a tab writes SearchMode
 * and moves the pager, and page changes return through SetTabsLayout. Dispose detaches the
 * bindings and events before it releases each view.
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

namespace App.Claims
{
    /// <summary>
    /// Defines the <see cref="SearchPanelViewHolder" />.
    /// </summary>
    public class SearchPanelViewHolder : ChoiceViewHolder
    {
        /// <summary>
        /// Read by every binding, handler and visibility helper, and passed to the pager adapter,
        /// so visibility always reflects this one instance.
        /// </summary>
        private readonly ProviderSearchViewModel3 vm;
        /// <summary>
        /// Held weakly so the holder does not keep the activity alive; if it is already gone when
        /// Bind runs, the pager gets no adapter.
        /// </summary>
        private readonly WeakReference<FragmentActivity> windowWeakReference;
        /// <summary>
        /// Readonly and set at construction, so it is never null; its PageChanged event carries
        /// pager page changes to OnSearchPageChanged.
        /// </summary>
        private readonly PageChangedCallback viewPagerChangeCallback = new PageChangedCallback();
        /// <summary>
        /// Collects every binding made in BindViewModel so ClearBindings can detach them all.
        /// </summary>
        private readonly List<Binding2> bindings = new List<Binding2>();
        private Button buttonExpand;
        private Button buttonClear;
        private TabLayout resultsTabLayout;
        private ViewPager2 viewPager;
        private TextView resultsLabel;
        private TextView notification;
        private LinearLayout notificationRequiredBar;
        private SearchPagerAdapter2 providersResultsAdapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPanelViewHolder"/> class.
        /// </summary>
        /// <param name="javaReference"></param>
        /// <param name="jniHandleOwnership"></param>
        public SearchPanelViewHolder(IntPtr javaReference, JniHandleOwnership jniHandleOwnership)
            : base(javaReference, jniHandleOwnership)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchPanelViewHolder"/> class.
        /// </summary>
        /// <param name="window">The window.</param>
        /// <param name="vm">The search view model.</param>
        /// <param name="parentView">The parent view.</param>
        public SearchPanelViewHolder(FragmentActivity window, ProviderSearchViewModel3 vm, View parentView)
            : base(parentView)
        {
            // Both fields must be set before Bind, which reads the window reference and the view
            // model.
            this.windowWeakReference = new WeakReference<FragmentActivity>(window);
            this.vm = vm;
            this.Bind();
        }

            protected override void Dispose(bool disposing)
        {
            // Bindings are detached first so later view model changes no longer write into views
            // that are released below.
            this.ClearBindings();

            if (this.viewPagerChangeCallback is not null)
            {
                this.viewPagerChangeCallback.PageChanged -= this.OnSearchPageChanged;
            }

            if (this.resultsTabLayout is not null)
            {
                this.resultsTabLayout.TabSelected -= this.OnTabSelected;
                this.resultsTabLayout.Dispose();
                this.resultsTabLayout = null;
            }

            if (this.viewPager is not null)
            {
                // The callback is unregistered and the adapter removed before the pager itself is
                // disposed.
                this.viewPager.UnregisterOnPageChangeCallback(this.viewPagerChangeCallback);
                this.viewPager.Adapter = null;
                this.viewPager.Dispose();
                this.viewPager = null;
            }

            if (this.buttonExpand is not null)
            {
                this.buttonExpand.Click -= this.OnButtonExpandClicked;
                this.buttonExpand.Dispose();
                this.buttonExpand = null;
            }

            if (this.buttonClear is not null)
            {
                this.buttonClear.Click -= this.OnButtonClearClicked;
                this.buttonClear.Dispose();
                this.buttonClear = null;
            }

            // Disposed only after the pager no longer references it.
            this.providersResultsAdapter?.Dispose();
            this.providersResultsAdapter = null;

            this.resultsLabel?.Dispose();
            this.resultsLabel = null;

            this.notificationRequiredBar?.Dispose();
            this.notificationRequiredBar = null;

            this.notification?.Dispose();
            this.notification = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Finds the views, wires up the events and binds the view model.
        /// </summary>
        private void Bind()
        {
            // Reads a string resource through the item view's context; if that context is null the
            // header text is set to null.
            this.FindViewById<TextView>(Resource.Id.header).Text = this.ItemView.Context?.GetString(2131953238);
            this.resultsLabel = this.FindViewById<TextView>(Resource.Id.providers_list_state_label);
            this.resultsTabLayout = this.FindViewById<TabLayout>(Resource.Id.search_method_tabs);
            // Sets one title for each of the two pager pages; OnTabSelected maps position 0 to
            // First and any other position to Second.
            TabLayoutExtensions.SetTabTitles(this.resultsTabLayout, new[] { 2131953397, 2131953394 });
            this.viewPager = this.FindViewById<ViewPager2>(Resource.Id.search_method_view_pager);
            this.buttonExpand = this.FindViewById<Button>(Resource.Id.search_button);
            this.buttonClear = this.FindViewById<Button>(Resource.Id.providers_list_clear_button);
            this.notification = this.FindViewById<TextView>(Resource.Id.no_results_found_label);
            this.notificationRequiredBar = this.FindViewById<LinearLayout>(Resource.Id.search_results_state_container);
            this.notification.Text = this.notification.Context?.GetString(2131951824);

            if (this.windowWeakReference.TryGetTarget(out var window))
            {
                this.providersResultsAdapter = new SearchPagerAdapter2(window, this.vm);
                this.viewPager.SaveEnabled = false;
                this.viewPager.Adapter = this.providersResultsAdapter;
            }

            this.resultsTabLayout.TabSelected += this.OnTabSelected;

            this.viewPager.RegisterOnPageChangeCallback(this.viewPagerChangeCallback);
            this.buttonExpand.Click += this.OnButtonExpandClicked;
            this.buttonClear.Click += this.OnButtonClearClicked;
            this.viewPagerChangeCallback.PageChanged += this.OnSearchPageChanged;
            // A mode of Second starts on tab 1 and any other mode on tab 0; false is passed on as
            // SelectTab's second argument.
            this.SetTabsLayout(this.vm.SearchMode == PharmacySearchScope.Second ? 1 : 0, false);
            // Bindings are registered last, after every view field they target has been found.
            this.BindViewModel();
        }

        private void BindViewModel()
        {
            // ShowClearButton drives two outputs: true shows the clear button with a weight sum of
            // 2, and false hides it with a weight sum of 1.
            this.AddBinding(BindingExtensions.BindPropertyPair<string, string>(this, () => this.vm.SearchResultStateLabel, () => this.resultsLabel.Text, ListStyle.Third, null, null));
            this.AddBinding(BindingExtensions.BindPropertyPair<bool, ViewStates>(this, () => this.vm.ShowClearButton, () => this.buttonClear.Visibility, ListStyle.Third, false, false)
                .WithConversion(show => ViewStateExtensions.ToGoneIfFalse(show)));
            this.AddBinding(BindingExtensions.BindPropertyPair<bool, float>(this, () => this.vm.ShowClearButton, () => this.notificationRequiredBar.WeightSum, ListStyle.Third, false, false)
                .WithConversion(show => show ? 2f : 1f));
            // The label value triggers this conversion, but GetLabelVisibility also reads
            // SearchMode and IsBusy at the moment it runs.
            this.AddBinding(BindingExtensions.BindPropertyPair<string, ViewStates>(this, () => this.vm.SearchResultStateLabel, () => this.notificationRequiredBar.Visibility, ListStyle.Third, null, null)
                .WithConversion(label => this.GetLabelVisibility(label)));
            this.AddBinding(BindingExtensions.BindPropertyPair<PharmacySearchScope, ViewStates>(this, () => this.vm.SearchMode, () => this.buttonExpand.Visibility, ListStyle.Third, PharmacySearchScope.First, PharmacySearchScope.First)
                .WithConversion(mode => ViewStateExtensions.ToGoneIfTrue(mode == PharmacySearchScope.Second)));
            // Two bindings write notification.Visibility, and both give the same result: visible
            // only when the mode is First and FoundProvidersMatchingCriteria is false.
            this.AddBinding(BindingExtensions.BindPropertyPair<bool?, ViewStates>(this, () => this.vm.FoundProvidersMatchingCriteria, () => this.notification.Visibility, ListStyle.Third, default(bool?), default(bool?))
                .WithConversion(found => this.GetNotificationVisibility(found)));
            this.AddBinding(BindingExtensions.BindPropertyPair<PharmacySearchScope, ViewStates>(this, () => this.vm.SearchMode, () => this.notification.Visibility, ListStyle.Third, PharmacySearchScope.First, PharmacySearchScope.First)
                .WithConversion(mode => this.GetNotificationVisibilityForMode(mode)));
        }

        /// <summary>
        /// Uses the default of true for tabSelectionRequired, so the tab strip follows the pager's
        /// page.
        /// </summary>
        private void OnSearchPageChanged(object sender, int viewPageNumber) => this.SetTabsLayout(viewPageNumber);

        private void OnButtonExpandClicked(object sender, EventArgs e) => this.vm.SearchCommand.Execute(PharmacySearchScope.First);

        /// <summary>
        /// Example: selecting tab 1 sets SearchMode to Second and jumps the pager to page 1 without
        /// animation.
        /// </summary>
        private void OnTabSelected(object sender, TabLayout.TabSelectedEventArgs e)
        {
            if (sender is TabLayout tab)
            {
                this.vm.SearchMode = tab.SelectedTabPosition == 0
                    ? PharmacySearchScope.First
                    : PharmacySearchScope.Second;
                this.viewPager.SetCurrentItem(tab.SelectedTabPosition, false);
            }
        }

        /// <summary>
        /// The clear button runs the same command as the expand button, but with the Third scope.
        /// </summary>
        private void OnButtonClearClicked(object sender, EventArgs e) => this.vm.SearchCommand.Execute(PharmacySearchScope.Third);

        /// <summary>
        /// Sets the bar and the notification visibility directly, outside the bindings, and then
        /// selects the tab at that index.
        /// </summary>
        private void SetTabsLayout(int viewPageNumber, bool tabSelectionRequired = true)
        {
            if (viewPageNumber == 0)
            {
                var providerPharmacy = string.Empty;
                var providerPostCode = string.Empty;

                // Pharmacy and post code are read only when ClaimFlow is an IPharmacySearchStep;
                // otherwise both stay empty.
                if (this.vm.ClaimFlow is IPharmacySearchStep pharmacyStep)
                {
                    providerPharmacy = pharmacyStep.ProviderPharmacy;
                    providerPostCode = pharmacyStep.PostCode;
                }

                // Example: if both fields are empty, the bar is visible when the view model is not
                // busy and the label is non-empty, and gone otherwise; if either field is set, the
                // bar is always visible.
                this.notificationRequiredBar.Visibility = string.IsNullOrEmpty(providerPharmacy) && string.IsNullOrEmpty(providerPostCode)
                    ? ViewStateExtensions.ToGoneIfTrue(this.vm.IsBusy || string.IsNullOrEmpty(this.vm.SearchResultStateLabel))
                    : ViewStates.Visible;

                // Visible when results are null or empty and both fields are set; otherwise a
                // FoundProvidersMatchingCriteria of false shows it, while true or null hides it.
                this.notification.Visibility = (this.vm.SearchResults is null || !this.vm.SearchResults.Any()) && !string.IsNullOrEmpty(providerPharmacy) && !string.IsNullOrEmpty(providerPostCode)
                    ? ViewStates.Visible : this.vm.FoundProvidersMatchingCriteria.HasValue ? ViewStateExtensions.ToGoneIfTrue(this.vm.FoundProvidersMatchingCriteria.Value) : ViewStates.Gone;
            }
            else
            {
                // Any page other than 0 hides both the bar and the notification.
                this.notificationRequiredBar.Visibility = ViewStates.Gone;
                this.notification.Visibility = ViewStates.Gone;
            }

            var tabAt = this.resultsTabLayout.GetTabAt(viewPageNumber);
            this.resultsTabLayout.SelectTab(tabAt, tabSelectionRequired);
        }

        private void AddBinding(Binding2 binding) => this.bindings.Add(binding);

        /// <summary>
        /// Detaches each binding and then empties the list, so a second call does nothing.
        /// </summary>
        private void ClearBindings()
        {
            foreach (var binding in this.bindings)
            {
                binding.Detach();
            }

            this.bindings.Clear();
        }

        /// <summary>
        /// Example: with mode First, not busy and a label of "3 results" the result is Visible; an
        /// empty label, a busy view model or mode Second gives Gone.
        /// </summary>
        private ViewStates GetLabelVisibility(string label)
            => ViewStateExtensions.ToGoneIfTrue(this.vm.SearchMode == PharmacySearchScope.Second || this.vm.IsBusy || string.IsNullOrEmpty(label));

        /// <summary>
        /// A null value counts as true here, so an unknown result keeps the notification hidden.
        /// </summary>
        private ViewStates GetNotificationVisibility(bool? found)
            => ViewStateExtensions.ToGoneIfTrue(found.GetValueOrDefault(true) || this.vm.SearchMode != PharmacySearchScope.First);

        private ViewStates GetNotificationVisibilityForMode(PharmacySearchScope mode)
            => ViewStateExtensions.ToGoneIfTrue(mode != PharmacySearchScope.First || this.vm.FoundProvidersMatchingCriteria.GetValueOrDefault(true));
    }
}

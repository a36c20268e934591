namespace App.Claims
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Core.Content;
    using AndroidX.Fragment.App;
    using AndroidX.RecyclerView.Widget;
    using CommunityToolkit.Mvvm.ComponentModel;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Adapter for the referring provider search results and their header.
    /// </summary>
    public class ReferringProviderAdapter2 : BindingAdapter<ProviderDetails, ItemViewHolder2>
    {
        /// <summary>
        /// The position of the header in the list.
        /// </summary>
        private const int HeaderPosition = 0;

        /// <summary>
        /// The view type of the header.
        /// </summary>
        private const int HeaderViewType = 0;

        /// <summary>
        /// The view type of a search result.
        /// </summary>
        private const int ItemViewType = 1;

        /// <summary>
        /// The current activity.
        /// </summary>
        private readonly WeakReference<FragmentActivity> activityReference;

        /// <summary>
        /// Referring find a provider view model.
        /// </summary>
        private readonly ReferringProviderSearchViewModel viewModel;

        /// <summary>
        /// The colour of a provider that can be chosen.
        /// </summary>
        private readonly Color enabledColour;

        /// <summary>
        /// The colour of a provider that cannot be chosen.
        /// </summary>
        private readonly Color disabledColour;

        /// <summary>
        /// Determines the currently selected index.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferringProviderAdapter"/> class.
        /// </summary>
        /// <param name="referringFindAProviderViewModel">The referring find a provider view model.</param>
        /// <param name="activity">The current activity.</param>
        public ReferringProviderAdapter2(ReferringProviderSearchViewModel referringFindAProviderViewModel, FragmentActivity activity)
        {
            this.activityReference = new WeakReference<FragmentActivity>(activity);
            this.viewModel = referringFindAProviderViewModel;
            // These subscriptions are removed in Dispose. If the adapter is not disposed, the view
            // model holds a reference to it.
            this.viewModel.ProviderChosen += this.OnProviderChosen;
            this.viewModel.PropertyChanged += this.OnViewModelPropertyChanged;
            this.ViewHolderFactory = this.CreateViewHolder;
            // A transparent background on enabled rows lets the layout's own background show
            // through.
            this.enabledColour = new Color(ContextCompat.GetColor(activity, Android.Resource.Color.Transparent));
            this.disabledColour = new Color(ContextCompat.GetColor(activity, Resource.Color.mybupaGreyFive));
            // This must run after the handlers above are attached. DataSource is the same list the
            // bind code reads through the view model.
            this.SetDataSource();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferringProviderAdapter"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">How the JNI object peer is to be managed.</param>
        public ReferringProviderAdapter2(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Gets the count of items in the adapter.
        /// </summary>
        public override int ItemCount
        {
            // The extra slot is the header, so an empty result list still shows one row.
            get
            {
                // Header (+1)
                return this.DataSource.Count + 1;
            }
        }

        /// <summary>
        /// Gets the item view type for the header or items.
        /// </summary>
        /// <param name="position">The item position.</param>
        /// <returns>The item view type.</returns>
        public override int GetItemViewType(int position)
        {
            return position == HeaderPosition ? HeaderViewType : ItemViewType;
        }

        /// <summary>
        /// Binds the referring search result viewholder.
        /// </summary>
        /// <param name="holder">The holder to bind.</param>
        /// <param name="position">The position in the list.</param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (HeaderPosition != position)
            {
                if (!(holder is ItemViewHolder2 itemViewHolder))
                {
                    return;
                }

                // Position 0 is the header, so result n sits at position n + 1.
                var offsetPosition = position - 1;
                // The row reads from the view model's current list, not DataSource. If the list is
                // null or shorter than expected, ElementAtOrDefault gives null and the row stays
                // unbound instead of throwing.
                var dataSourceItem = this.viewModel.SearchReferringResults?.ElementAtOrDefault(offsetPosition);
                if (dataSourceItem is null)
                {
                    return;
                }

                var nameTextView = itemViewHolder.FindView<CheckedTextView>(Resource.Id.lhreferring_providerNameTagsTextView);
                var addressTextView = itemViewHolder.FindView<CheckedTextView>(Resource.Id.lhreferring_providerAddressTagsTextView);
                var radioButtonView = itemViewHolder.FindView<RadioButton>(Resource.Id.lhreferring_provider_child_radiobutton);
                var topSeparatorView = itemViewHolder.FindView<View>(Resource.Id.lhreferring_provider_top_divider);
                var bottomSeparatorView = itemViewHolder.FindView<View>(Resource.Id.lhreferring_provider_bottom_divider);

                nameTextView.Text = dataSourceItem.Initials + " " + StringExtensions2.ToPascalCase(dataSourceItem.ProviderName, false);
                addressTextView.Text = $"{StringExtensions2.ToPascalCase(dataSourceItem.Address1, false)}, {StringExtensions2.ToPascalCase(dataSourceItem.Address2, false)}{(string.IsNullOrEmpty(dataSourceItem.Address3) ? string.Empty : ", " + StringExtensions2.ToPascalCase(dataSourceItem.Address3, false))}{(string.IsNullOrEmpty(dataSourceItem.State) ? string.Empty : ", " + dataSourceItem.State.ToUpper())}{(string.IsNullOrEmpty(dataSourceItem.Postcode) ? string.Empty : ", " + dataSourceItem.Postcode)}";

                // A row can be chosen only once the provider's suspension has expired. Every
                // setting below must be written on each bind because views are recycled.
                var isRowEnabled = HistoryExtensions.IsSuspensionExpired(dataSourceItem);
                radioButtonView.Enabled = isRowEnabled;
                // Dividers show only on disabled rows, to set the greyed block apart. Enabled rows
                // hide them.
                topSeparatorView.Visibility = bottomSeparatorView.Visibility = isRowEnabled ? ViewStates.Gone : ViewStates.Visible;
                itemViewHolder.ItemView.SetBackgroundColor(isRowEnabled ? this.enabledColour : this.disabledColour);
                itemViewHolder.ItemView.Enabled = isRowEnabled;

                // Disabled rows are always shown unchecked. Only enabled rows are rechecked.
                if (!radioButtonView.Enabled)
                {
                    radioButtonView.Checked = addressTextView.Checked = nameTextView.Checked = false;
                    return;
                }

                // Name, address and radio button share one checked state. IDs are compared
                // ignoring case, and a null selection never matches a provider.
                radioButtonView.Checked = addressTextView.Checked = nameTextView.Checked = string.Equals(this.viewModel.SelectedReferringProvider?.ProviderId, dataSourceItem.ProviderId, System.StringComparison.OrdinalIgnoreCase);
                if (!radioButtonView.Checked)
                {
                    return;
                }

                // This only records the checked row. Nothing here clears it when a row binds
                // unchecked, so the value stays put until another row binds as checked.
                this.selectedIndex = position;
            }
        }

        /// <summary>
        ///  Releases the unmanaged resources used by the <see cref="ReferringProviderAdapter"/> object and, optionally, releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        ///  <strong>true</strong> to release both managed and unmanaged resources; <strong>false</strong> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops the view model from keeping this adapter alive. The null check
            // covers the JNI constructor, which never sets viewModel.
            if (this.viewModel is not null)
            {
                this.viewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
                this.viewModel.ProviderChosen -= this.OnProviderChosen;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the data source.
        /// </summary>
        private void SetDataSource()
        {
            this.DataSource = this.viewModel.SearchReferringResults;
        }

        /// <summary>
        /// Creates the referring header or search result viewholder.
        /// </summary>
        /// <param name="parent">The item parent.</param>
        /// <param name="headerOrItem">Whether the view is a header or an item.</param>
        /// <returns>The viewholder.</returns>
        private ItemViewHolder2 CreateViewHolder(ViewGroup parent, int headerOrItem)
        {
            // The activity is held weakly so the adapter does not keep it alive. Once the activity
            // has been collected, no view holder can be created and null is returned.
            if (!this.activityReference.TryGetTarget(out var activity))
            {
                return null;
            }

            if (HeaderViewType == headerOrItem)
            {
                var referringHeaderView = LayoutInflater.From(activity)?.Inflate(Resource.Layout.ay, parent, false);
                var headerTitleTextView = referringHeaderView?.FindViewById<TextView>(Resource.Id.headerTitleTextView);
                if (headerTitleTextView is not null)
                {
                    // Strings come from the application context, not the activity, so they can
                    // still be read if the activity's context changes.
                    headerTitleTextView.Text = Application.Context?.GetString(Resource.String.find_a_provider_referring_results_message);
                }

                var headerSubTitleTextView = referringHeaderView?.FindViewById<TextView>(Resource.Id.headerSubTitleTextView);
                if (headerSubTitleTextView is not null)
                {
                    headerSubTitleTextView.Text = Application.Context?.GetString(Resource.String.find_a_provider_referring_select_provider_title);
                }

                // The header gets its own holder type, which receives the view model. Only result
                // rows get the click handler.
                return new SearchPanel2(activity, this.viewModel, referringHeaderView);
            }

            var referringSearchResultView = LayoutInflater.From(activity)?.Inflate(Resource.Layout.bh, parent, false);
            return new ItemViewHolder2(referringSearchResultView)
            {
                ItemClicked = this.OnItemClicked
            };
        }

        /// <summary>
        /// Refreshes the previously and the currently selected items.
        /// </summary>
        /// <param name="index">The updated index.</param>
        private void RefreshSelection(int index)
        {
            const int offsetIndexByHeader = 1;
            // Position 0 is the header, and an index of 0 also means nothing has been selected
            // yet, so neither is redrawn.
            if (index > 0)
            {
                this.NotifyItemChanged(index);
            }

            if (this.viewModel.SelectedReferringProvider is null)
            {
                return;
            }

            // This match uses ordinal, case-sensitive equality, but the binding check uses
            // OrdinalIgnoreCase. A provider whose IDs differ only by case is drawn as checked but
            // never found here, so its row is not refreshed.
            var originalSelectedResponse = this.viewModel.SearchReferringResults?.FirstOrDefault(e => e.ProviderId == this.viewModel.SelectedReferringProvider?.ProviderId);
            if (originalSelectedResponse is null)
            {
                return;
            }

            // IndexOf gives a data index, and adding one for the header turns it into an adapter
            // position. For example, the third result (index 2) is at position 3.
            var originalSelectedResponseIndex = this.viewModel.SearchReferringResults.IndexOf(originalSelectedResponse) + offsetIndexByHeader;
            if (originalSelectedResponseIndex > 0)
            {
                this.NotifyItemChanged(originalSelectedResponseIndex);
            }
        }

        /// <summary>
        /// Sets the selected provider when a new provider is chosen from the list of results.
        /// </summary>
        /// <param name="position">The position of the chosen item.</param>
        /// <param name="view">The view itself.</param>
        private void OnItemClicked(int position, View view)
        {
            // Turns the adapter position back into a data index. Position 1 becomes index 0.
            this.viewModel.SetSelectedProviderCommand.Execute(position - 1);
        }

        /// <summary>
        /// Updates the provider result when there's a change in the list.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The provider being updated.</param>
        private void OnProviderChosen(object sender, ProviderDetails e)
        {
            // Contains and IndexOf depend on ProviderDetails equality. A provider that is not in
            // the current results is ignored.
            if (e is null || this.viewModel.SearchReferringResults is null || !this.viewModel.SearchReferringResults.Contains(e))
            {
                return;
            }

            // Adds one for the header row.
            var updatedProviderIndex = this.viewModel.SearchReferringResults.IndexOf(e) + 1;
            this.NotifyItemChanged(updatedProviderIndex);
        }

        /// <summary>
        /// Updates the provider result when the selected provider has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The property change arguments.</param>
        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(this.viewModel.SelectedReferringProvider))
            {
                return;
            }

            // selectedIndex still holds the row that was checked at the last bind, so
            // RefreshSelection redraws the old row and then the newly selected one, and both radio
            // buttons update.
            this.RefreshSelection(this.selectedIndex);
        }
    }
}

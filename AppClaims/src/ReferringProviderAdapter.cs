/*
 * Shows referring-provider search results from a view model in a RecyclerView, with one extra
 * header row at adapter position 0, so a result's list index is always its position minus one. A
 * click on a row goes to the view model's selection command. The view model then reports back
 * through ProviderSelected or a change to SelectedReferringProvider, and both redraw the affected
 * rows. _selectedPosition is written while the checked row binds, so the next selection change can
 * also redraw the row that was checked before. Providers that fail the availability check are
 * greyed, disabled and never checked. Dispose removes the event subscriptions made in the
 * constructor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    public class ReferringProviderAdapter : BindingRecyclerAdapter<HealthProvider, ChoiceViewHolder>
    {
        /// <summary>
        /// When the activity has been collected, CreateHolder returns null instead of inflating a
        /// view.
        /// </summary>
        private readonly WeakReference<FragmentActivity> _activity;
        private readonly ReferringProviderViewModel _viewModel;
        private readonly Android.Graphics.Color _availableBackgroundColor;
        private readonly Android.Graphics.Color _unavailableBackgroundColor;
        /// <summary>
        /// Adapter position, header included, of the last row bound as checked. It starts at 0,
        /// which RefreshSelection treats as no earlier row.
        /// </summary>
        private int _selectedPosition;

        public ReferringProviderAdapter(ReferringProviderViewModel viewModel, FragmentActivity activity)
        {
            _activity = new WeakReference<FragmentActivity>(activity);
            _viewModel = viewModel;
            _viewModel.ProviderSelected += OnProviderSelected;
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            ViewHolderFactory = CreateHolder;
            _availableBackgroundColor = new Android.Graphics.Color(ContextCompat.GetColor(activity, Android.Resource.Color.Transparent));
            _unavailableBackgroundColor = new Android.Graphics.Color(ContextCompat.GetColor(activity, Resource.Color.graySolid));
            // DataSource is assigned once here, while binding reads SearchReferringResults from
            // the view model each time.
            SetDataSource();
        }

        public ReferringProviderAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
        
        /// <summary>
        /// The extra item is the header, so an empty list still shows one row. With 3 results there
        /// are 4 items, and positions 1 to 3 map to indices 0 to 2.
        /// </summary>
        public override int ItemCount => DataSource.Count + 1;

        public override int GetItemViewType(int position)
        {
            // Handle header
            if (position == 0)
            {
                // View type 0 is the header and 1 is a provider row; CreateHolder switches on the
                // same values.
                return 0;
            }

            return 1;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Handle header
            if (position == 0)
            {
                return;
            }

            if (holder is not ChoiceViewHolder viewHolder)
            {
                return;
            }

            var index = position - 1;

            // If the results are null or the index is past their end, the row keeps whatever it
            // showed before.
            if (_viewModel.SearchReferringResults?.ElementAtOrDefault(index) is not { } provider)
            {
                return;
            }

            var nameView = viewHolder?.FindView<CheckedTextView>(Resource.Id.provider_name);
            var addressView = viewHolder?.FindView<CheckedTextView>(Resource.Id.provider_address);
            var selectButton = viewHolder?.FindView<RadioButton>(Resource.Id.add_provider);
            var separatorView = viewHolder?.FindView<View>(Resource.Id.addProviderSeparator);
            var borderView = viewHolder?.FindView<View>(Resource.Id.border);

            nameView.Text = provider.Initials + " " + StringExtensions.ToPascalCase(provider.ProviderName);
            // Address1 and Address2 are always joined by a space. Address3, State (upper-cased)
            // and Postcode each add a leading space only when not empty, e.g. "1 Main St Suburb
            // NSW 2000".
            addressView.Text = string.Concat(new[] {
                StringExtensions.ToPascalCase(provider.Address1),
                " ",
                StringExtensions.ToPascalCase(provider.Address2),
                !string.IsNullOrEmpty(provider.Address3) ? " " + StringExtensions.ToPascalCase(provider.Address3) : string.Empty,
                !string.IsNullOrEmpty(provider.State) ? " " + provider.State?.ToUpper() : string.Empty,
                !string.IsNullOrEmpty(provider.Postcode) ? " " + provider.Postcode : string.Empty
            });

            // This result enables or disables the radio button, the whole row, its background
            // colour and the separator/border views.
            var isAvailable = MembershipExtensions3.IsSuspensionLapsed(provider);

            selectButton.Enabled = isAvailable;

            // The separator and border show only on unavailable rows.
            separatorView.Visibility = borderView.Visibility = !isAvailable ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.ItemView.SetBackgroundColor(isAvailable ? _availableBackgroundColor : _unavailableBackgroundColor);
            viewHolder.ItemView.Enabled = isAvailable;

            // Unavailable providers are always shown unchecked, whatever the recycled row showed before.
            if (!selectButton.Enabled)
            {
                nameView.Checked = addressView.Checked = selectButton.Checked = false;
                return;
            }

            // Ids are compared ignoring case; both text views share the result.
            nameView.Checked = addressView.Checked = string.Equals(_viewModel.SelectedReferringProvider?.ProviderId, provider.ProviderId, StringComparison.OrdinalIgnoreCase);

            selectButton.Checked = nameView.Checked || addressView.Checked;
            
            if (!selectButton.Checked)
            {
                return;
            }

            // Only a checked row records its position, so a later selection change can redraw it
            // as unchecked.
            _selectedPosition = position;
        }

        protected override void Dispose(bool disposing)
        {
            // Adapters made through the handle constructor have no view model and leave here
            // without unsubscribing.
            if (_viewModel == null)
            {
                return;
            }

            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            _viewModel.ProviderSelected -= OnProviderSelected;

            base.Dispose(disposing);
        }

        private void SetDataSource()
        {
            DataSource = _viewModel.SearchReferringResults;
        }

        /// <summary>
        /// The header layout gets the no-results title and subtitle and is wrapped in a
        /// SearchPanel. Every other view type gets a ChoiceViewHolder whose clicks go to
        /// OnItemClicked.
        /// </summary>
        private ChoiceViewHolder CreateHolder(ViewGroup parent, int viewType)
        {
            if (!_activity.TryGetTarget(out var activity))
            {
                return null;
            }

            // Handle header
            if (viewType == 0)
            {
                // Find empty view
                var headerView = LayoutInflater.From(activity)?.Inflate(Resource.Layout.layout_search_provider_results_empty_header_item, parent, false);

                var titleView = headerView?.FindViewById<TextView>(Resource.Id.providerResultsEmptyTitle);

                if (titleView is not null)
                {
                    titleView.Text = Application.Context?.GetString(Resource.String.provider_results_no_results_found);
                }

                var subtitleView = headerView?.FindViewById<TextView>(Resource.Id.providerResultsEmptySubtitle);

                if (subtitleView is not null)
                {
                    subtitleView.Text = Application.Context?.GetString(Resource.String.provider_results_no_results_found_label);
                }

                return new SearchPanel(activity, _viewModel, headerView);
            }

            return new ChoiceViewHolder(LayoutInflater.From(activity)?.Inflate(Resource.Layout.layout_search_provider_results_item, parent, false)) { OnItemClick = OnItemClicked };
        }

        private void RefreshSelection(int previousPosition)
        {
            // A value of 0 means the header or no earlier selection, so nothing is redrawn.
            if (previousPosition > 0)
            {
                NotifyItemChanged(previousPosition);
            }

            // Update the view of selected provider if needed
            if (_viewModel.SelectedReferringProvider == null)
            {
                return;
            }

            // The provider is found by exact ProviderId equality, and its index gets +1 for the
            // header. For index 2 the adapter redraws position 3.
            var selectedProvider = _viewModel.SearchReferringResults?.FirstOrDefault(x => x.ProviderId == _viewModel.SelectedReferringProvider?.ProviderId);

            if (selectedProvider == null)
            {
                return;
            }

            var selectedPosition = _viewModel.SearchReferringResults.IndexOf(selectedProvider) + 1;

            if (selectedPosition > 0)
            {
                NotifyItemChanged(selectedPosition);
            }
        }

        private void OnItemClicked(int position, View view)
        {
            // The adapter position is turned back into a result index, so position 1 selects index
            // 0.
            _viewModel.SetSelectedProviderCommand.Execute(position - 1);
        }

        private void OnProviderSelected(object sender, HealthProvider provider)
        {
            // The Contains check guarantees IndexOf finds the provider, so the position below is
            // at least 1 and never points at the header.
            if (provider == null || _viewModel.SearchReferringResults == null || !_viewModel.SearchReferringResults.Contains(provider))
            {
                return;
            }

            // + 1 for the header item
            var position = _viewModel.SearchReferringResults.IndexOf(provider) + 1;

            NotifyItemChanged(position);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the selected provider triggers a redraw; other property changes are
            // ignored.
            if (e.PropertyName != nameof(_viewModel.SelectedReferringProvider))
            {
                return;
            }

            RefreshSelection(_selectedPosition);
        }
    }
}

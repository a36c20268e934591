/*
 * Drives the provider-selection list and a two-page pager for a claim step. ProviderSearchAdapter
 * shows one header row at position 0 and then one row per entry of the view model's SearchResults,
 * so every result's adapter position is its list index plus one. It listens to the view model's
 * ProviderChanged and PropertyChanged events and redraws only the affected rows. Taps on rows go
 * back to the view model through SetSelectedProviderCommand. ProviderPagerAdapter2 returns two
 * fragments that it builds once, in its constructor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager2.Adapter;
using CommunityToolkit.Mvvm.ComponentModel;

namespace App.Claims
{
	public class ProviderSearchAdapter : BindingRecyclerAdapter<HealthProvider, ChoiceViewHolder>
	{
		/// <summary>
		/// Held weakly so the adapter does not keep the fragment alive; BuildViewHolder returns
		/// null once the fragment has been collected.
		/// </summary>
		readonly WeakReference<Fragment> fragment;
		readonly ProviderSearchViewModel2 viewModel;
		readonly Color enabledColor;
		readonly Color disabledColor;
		/// <summary>
		/// Adapter position of the row last bound as checked, used later as the previous row to
		/// redraw when the selection changes.
		/// </summary>
		int selectedPosition;

		public ProviderSearchAdapter(ProviderSearchViewModel2 viewModel, Fragment fragment)
		{
			this.fragment = new WeakReference<Fragment>(fragment);
			this.viewModel = viewModel;
			// Both subscriptions are removed in Dispose.
			this.viewModel.ProviderChanged += OnProviderChanged;
			this.viewModel.PropertyChanged += OnViewModelPropertyChanged;
			ViewHolderFactory = BuildViewHolder;
			enabledColor = new Color(ContextCompat.GetColor(fragment.Context, Android.Resource.Color.Transparent));
			disabledColor = new Color(ContextCompat.GetColor(fragment.Context, 2131099742));
			SetDataSource();
		}

		public ProviderSearchAdapter(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override int ItemCount
		{
			// One extra item for the header row, e.g. 3 search results give 4 items.
			get { return DataSource.Count + 1; }
		}

		public override int GetItemViewType(int position)
		{
			// Type 0 is the header and 1 is a result row; BuildViewHolder branches on the same
			// values.
			return position != 0 ? 1 : 0;
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			// The header row needs no binding here.
			if (position == 0 || holder is not ChoiceViewHolder vh)
			{
				return;
			}

			// Shifts past the header; ElementAtOrDefault yields null if the results shrank below
			// this position.
			var item = viewModel.SearchResults.ElementAtOrDefault(position - 1);
			if (item == null)
			{
				return;
			}

			var providerName = vh.FindView<CheckedTextView>(Resource.Id.provider_name_label);
			var providerAddress = vh.FindView<CheckedTextView>(Resource.Id.provider_address_label);
			var selection = vh.FindView<RadioButton>(Resource.Id.provider_radio_button);
			var existProviderAccountInfo = vh.FindView<View>(Resource.Id.cant_claim_label);
			var border = vh.FindView<View>(Resource.Id.cant_claim_icon);

			providerName.Text = item.Initials + " " + StringExtensions.ToPascalCase(item.ProviderName, false);

			// Optional parts get their separator only when present, e.g. empty Address3, State
			// "ab", Postcode "1234" gives "Line1 Line2 AB 1234".
			var address = string.Concat(
				StringExtensions.ToPascalCase(item.Address1, false),
				" ",
				StringExtensions.ToPascalCase(item.Address2, false),
				string.IsNullOrEmpty(item.Address3) ? string.Empty : ", " + StringExtensions.ToPascalCase(item.Address3, false),
				string.IsNullOrEmpty(item.State) ? string.Empty : " " + item.State.ToUpper(),
				string.IsNullOrEmpty(item.Postcode) ? string.Empty : " " + item.Postcode);

			providerAddress.Text = address;
			// A row that fails this check is greyed, cannot be clicked or selected, and shows the
			// cant_claim label and icon.
			bool allowSelection = MembershipExtensions3.IsSuspensionLapsed(item);
			selection.Enabled = allowSelection;
			var visibility = allowSelection ? ViewStates.Gone : ViewStates.Visible;
			border.Visibility = visibility;
			existProviderAccountInfo.Visibility = visibility;

			vh.ItemView.SetBackgroundColor(allowSelection ? enabledColor : disabledColor);
			vh.ItemView.Enabled = allowSelection;

			// Rows are recycled, so both branches set every Checked flag instead of keeping old
			// values.
			if (selection.Enabled)
			{
				// Compares ProviderId case-insensitively against the view model's current
				// selection.
				var isSelected = string.Equals(viewModel.SelectedProvider?.ProviderId, item.ProviderId, StringComparison.OrdinalIgnoreCase);
				providerAddress.Checked = isSelected;
				providerName.Checked = isSelected;
				selection.Checked = isSelected;
				if (selection.Checked)
				{
					selectedPosition = position;
				}
			}
			else
			{
				providerAddress.Checked = false;
				providerName.Checked = false;
				selection.Checked = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes so the view model no longer refers to this adapter after disposal.
			viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			viewModel.ProviderChanged -= OnProviderChanged;
			base.Dispose(disposing);
		}

		void SetDataSource()
		{
			DataSource = viewModel.SearchResults;
		}

		/// <summary>
		/// Type 0 builds the SearchTabsView header from the fragment and view model; any other type
		/// builds a result row wired to OnItemClicked.
		/// </summary>
		ChoiceViewHolder BuildViewHolder(ViewGroup parent, int viewType)
		{
			if (!fragment.TryGetTarget(out var target))
			{
				return null;
			}

			if (viewType == 0)
			{
				var header = LayoutInflater.From(target.Context)?.Inflate(Resource.Layout.ClaimNewSelectProviderStepHeaderDescriptionLayout, parent, false);
				return new SearchTabsView(target, viewModel, header);
			}

			var v = LayoutInflater.From(target.Context)?.Inflate(Resource.Layout.ClaimProviderSearchResults, parent, false);
			return new ChoiceViewHolder(v) { ItemClicked = OnItemClicked };
		}

		void NotifyProviderSelection(int previousPosition)
		{
			// Values of 0 or less are skipped, so the header is never redrawn for the old
			// selection.
			if (previousPosition > 0)
			{
				NotifyItemChanged(previousPosition);
			}

			if (viewModel.SelectedProvider == null)
			{
				return;
			}

			var selected = viewModel.SearchResults.FirstOrDefault(p => p.ProviderId == viewModel.SelectedProvider.ProviderId);
			if (selected == null)
			{
				return;
			}

			// Adds one for the header row.
			var index = viewModel.SearchResults.IndexOf(selected) + 1;
			if (index > 0)
			{
				NotifyItemChanged(index);
			}
		}

		void OnItemClicked(int index, View view)
		{
			// Turns the adapter position into a result index, e.g. a tap on position 3 selects
			// result 2.
			viewModel.SetSelectedProviderCommand.Execute(index - 1);
		}

		void OnProviderChanged(object sender, HealthProvider provider)
		{
			// Ignores a cleared selection or a provider not in the current results.
			if (provider == null || !viewModel.SearchResults.Contains(provider))
			{
				return;
			}

			var index = viewModel.SearchResults.IndexOf(provider) + 1;
			NotifyItemChanged(index);
		}

		void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only this one property name causes the old and new selected rows to be redrawn.
			if (e.PropertyName == StringTable3.Get(2060))
			{
				NotifyProviderSelection(selectedPosition);
			}
		}
	}

    /// <summary>
    /// The two page fragments are created once in the constructor, and CreateFragment returns those
    /// same instances: position 0 gives the first, any other position the second.
    /// </summary>
    public class ProviderPagerAdapter2 : FragmentStateAdapter
	{
		readonly ProviderDetailsFragment findNearbyTabFragment;
		readonly ProviderNumberFragment2 recentProvidersTabFragment;

		public ProviderPagerAdapter2(Fragment fragment, ProviderSearchViewModel2 viewModel) : base(fragment.ChildFragmentManager, fragment.Lifecycle)
		{
			// Each fragment gets the view model's ProviderName or ProviderNumber as it is at
			// construction.
			findNearbyTabFragment = new ProviderDetailsFragment(viewModel.ProviderName);
			recentProvidersTabFragment = new ProviderNumberFragment2(viewModel.ProviderNumber);
		}

		public ProviderPagerAdapter2(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

        public override int ItemCount => 2;


        public override Fragment CreateFragment(int position)
		{
			switch (position)
			{
				case 0:
					return findNearbyTabFragment;
				default:
					return recentProvidersTabFragment;
			}
		}
	}
}

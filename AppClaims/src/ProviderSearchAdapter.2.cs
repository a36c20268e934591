/*
 * Shows the view model's SearchResults in a RecyclerView with one fixed header row at position 0,
 * so each adapter position is one more than its result index. Binding fills in the name and
 * address text. A row whose suspension has not expired is drawn grey, disabled and unchecked. An
 * enabled row is checked when its ProviderId matches the selected provider's, ignoring case. A tap
 * sends the result index to SetSelectedProviderCommand, and the SelectedProviderChanged and
 * ShouldShowItemSelected notifications then rebind only the affected rows. Dispose removes the two
 * subscriptions made in the constructor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;

namespace App.Claims;

/// <summary>
/// Defines the <see cref="ProviderSearchAdapter" />.
/// </summary>
public class ProviderSearchAdapter : BindingAdapter<ProviderDetails, ItemViewHolder2>
{
	/// <summary>
	/// Held weakly; once the fragment has been collected, creating a view holder returns null.
	/// </summary>
	private readonly WeakReference<Fragment> fragment;
	private readonly ISearchViewModel viewModel;
	private readonly Color addProviderBackground;
	private readonly Color providerBackground;
	/// <summary>
	/// Adapter position, not result index, of the row last bound as checked. It starts at 0, which
	/// OnShouldShowItemSelectedChanged treats as no row because 0 is the header.
	/// </summary>
	private int lastSelectedProviderPosition;

	/// <summary>
	/// Initializes a new instance of the <see cref="ProviderSearchAdapter"/> class.
	/// </summary>
	/// <param name="vm">the viewmodel.</param>
	/// <param name="fragment">the fragment.</param>
	public ProviderSearchAdapter(ISearchViewModel vm, Fragment fragment)
	{
		this.fragment = new WeakReference<Fragment>(fragment);
		this.viewModel = vm;
		this.viewModel.SelectedProviderChanged += this.ViewModelSelectedProviderChanged;
		this.viewModel.PropertyChanged += this.ViewModelPropertyChanged;
		this.OnDynamicViewHolder = this.ProviderSearchAdapter_OnDynamicViewHolder;
		// Both colours are resolved once from the fragment's context: transparent for enabled rows
		// and grey for disabled ones.
		this.addProviderBackground = new Color(AndroidX.Core.Content.ContextCompat.GetColor(fragment.Context, Android.Resource.Color.Transparent));
		this.providerBackground = new Color(AndroidX.Core.Content.ContextCompat.GetColor(fragment.Context, Bravavel.Core.Resource.Color.Grey_123));
		// ItemCount reads DataSource.Count, so it follows the view model's SearchResults list plus
		// the header.
		this.SetData();
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ProviderSearchAdapter"/> class.
	/// </summary>
	/// <param name="handle">the handle.</param>
	/// <param name="transfer">the transfer.</param>
	public ProviderSearchAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		: base(handle, transfer)
	{
	}

	/// <inheritdoc />
	public override int ItemCount => this.DataSource.Count + 1;

	/// <inheritdoc />
	public override int GetItemViewType(int position)
	{
		// The header is type 0 and result rows are type 1;
		// ProviderSearchAdapter_OnDynamicViewHolder inflates a different layout for each.
		return position == 0 ?
			0 :
			1;
	}

	/// <inheritdoc />
	public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
	{
		// The header has nothing to bind, and a holder of any other type is left untouched.
		if (position == 0 || holder is not ItemViewHolder2 viewHolder)
		{
			return;
		}

		// For example, position 3 maps to SearchResults[2].
		int adjustedPosition = position - 1;
		// ElementAtOrDefault yields null rather than throwing if the list is shorter than the
		// position, and the row is then left as it was.
		var search = this.viewModel.SearchResults.ElementAtOrDefault(adjustedPosition);
		if (search is null)
		{
			return;
		}

		var itemText = viewHolder.FindViewById<CheckedTextView>(Resource.Id.checkedTextView_item_text);
		var addressText = viewHolder.FindViewById<CheckedTextView>(Resource.Id.checkedTextView_item_address);
		var radio = viewHolder.FindViewById<RadioButton>(Resource.Id.radio_search_result);
		var spacer = viewHolder.FindViewById<View>(Resource.Id.view_item_left_spacer);
		var disabledIcon = viewHolder.FindViewById<View>(Resource.Id.view_item_disabled_icon);
		itemText.Text = search.Initials + " " + StringExtensions2.ToPascalCase(search.ProviderName, false);
		// Address1 and Address2 are always included. Address3, State and Postcode are appended
		// only when non-empty, with State upper-cased.
		addressText.Text =
			$"{StringExtensions2.ToPascalCase(search.Address1, false)} " +
			$"{StringExtensions2.ToPascalCase(search.Address2, false)}" +
			$"{(string.IsNullOrEmpty(search.Address3) ? string.Empty : ResourceStrings.GetString(24977) + StringExtensions2.ToPascalCase(search.Address3, false))}" +
			$"{(string.IsNullOrEmpty(search.State) ? string.Empty : $" {search.State.ToUpper()}")}" +
			$"{(string.IsNullOrEmpty(search.Postcode) ? string.Empty : $" {search.Postcode}")}";

		// A row is disabled while the provider's suspension has not expired.
		bool isDisabled = !HistoryExtensions.IsSuspensionExpired(search);
		radio.Enabled = !isDisabled;
		spacer.Visibility = disabledIcon.Visibility = isDisabled ? ViewStates.Visible : ViewStates.Gone;
		viewHolder.ItemView.SetBackgroundColor(isDisabled ? this.providerBackground : this.addProviderBackground);
		viewHolder.ItemView.Enabled = !isDisabled;

		// Disabled rows are always shown unchecked; only enabled rows are rechecked.
		if (!radio.Enabled)
		{
			radio.Checked = itemText.Checked = addressText.Checked = false;
			return;
		}

		// If no provider is selected, the null-conditional gives null and the row is unchecked.
		radio.Checked = itemText.Checked = addressText.Checked =
			string.Equals(this.viewModel.SelectedProvider?.ProviderId, search.ProviderId, StringComparison.OrdinalIgnoreCase);

		if (radio.Checked)
		{
			// Remembered so that a later ShouldShowItemSelected change can rebind this row.
			this.lastSelectedProviderPosition = position;
		}
	}

	/// <inheritdoc />
	protected override void Dispose(bool disposing)
	{
		this.viewModel.PropertyChanged -= this.ViewModelPropertyChanged;
		this.viewModel.SelectedProviderChanged -= this.ViewModelSelectedProviderChanged;
		base.Dispose(disposing);
	}

	/// <summary>
	/// Sets the data for the adapter.
	/// </summary>
	private void SetData()
	{
		this.DataSource = this.viewModel.SearchResults;
	}

	/// <summary>
	/// Provides the view holder for a position.
	/// </summary>
	/// <param name="parent">the parent.</param>
	/// <param name="viewType">the viewType.</param>
	/// <returns>the view holder for the position.</returns>
	private ItemViewHolder2 ProviderSearchAdapter_OnDynamicViewHolder(ViewGroup parent, int viewType)
	{
		if (!this.fragment.TryGetTarget(out var fragment) || fragment is null)
		{
			return null;
		}

		if (viewType == 0)
		{
			var addHeaderView = LayoutInflater.From(fragment.Context)?.Inflate(Resource.Layout.check_provider_add_previous_provider_item, parent, false);
			return new SearchResultsView(fragment, this.viewModel, addHeaderView);
		}

		var previousProviderItemView = LayoutInflater.From(fragment.Context)?.Inflate(Resource.Layout.check_provider_match_search_result_item, parent, false);
		return new ItemViewHolder2(previousProviderItemView)
		{
			OnItemClick = this.ViewHolder_OnItemClick,
		};
	}

	/// <summary>
	/// The ViewHolder_OnItemClick.
	/// </summary>
	/// <param name="position">the position.</param>
	/// <param name="focusedView">the view.</param>
	private void ViewHolder_OnItemClick(int position, View focusedView)
	{
		// Converts the adapter position to a result index; tapping position 1 executes the command
		// with 0.
		this.viewModel.SetSelectedProviderCommand.Execute(position - 1);
	}

	/// <summary>
	/// Handle the view model's selected provider.
	/// </summary>
	/// <param name="sender">the sender.</param>
	/// <param name="e">the event args.</param>
	private void ViewModelSelectedProviderChanged(object sender, ProviderDetails e)
	{
		// Ignores a cleared selection or a provider that is not in the current results.
		if (e is null || !this.viewModel.SearchResults.Contains(e))
		{
			return;
		}

		// Result index 0 is adapter position 1.
		var selectedIndex = this.viewModel.SearchResults.IndexOf(e) + 1;
		this.NotifyItemChanged(selectedIndex);
	}

	/// <summary>
	/// Handle the view model's property change event.
	/// </summary>
	/// <param name="sender">the sender object.</param>
	/// <param name="e">the PropertyChangedEventArgs.</param>
	private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName != nameof(ISearchViewModel.ShouldShowItemSelected))
		{
			return;
		}

		// Rebinds both the previously checked row and the current selection, so the old check can
		// clear and the new one can appear.
		this.OnShouldShowItemSelectedChanged(this.lastSelectedProviderPosition);
	}

	/// <summary>
	/// Handles the ShouldShowItemSelected event.
	/// </summary>
	/// <param name="position">The position.</param>
	private void OnShouldShowItemSelectedChanged(int position)
	{
		if (position > 0)
		{
			this.NotifyItemChanged(position);
		}

		if (this.viewModel.SelectedProvider is null)
		{
			return;
		}

		var selectedItem = this.viewModel.SearchResults.FirstOrDefault(this.IsSelectedItem);
		if (selectedItem is null)
		{
			return;
		}

		var index = this.viewModel.SearchResults.IndexOf(selectedItem) + 1;

		// IndexOf returns -1 when the item is missing, which becomes 0 and is skipped so the
		// header is not rebound.
		if (index > 0)
		{
			this.NotifyItemChanged(index);
		}
	}

	private bool IsSelectedItem(ProviderDetails item)
	{
		// This is an exact, case-sensitive match. It is only called after SelectedProvider has
		// been checked for null.
		return item.ProviderId == this.viewModel.SelectedProvider.ProviderId;
	}
}

/*
 * Shows a header panel as row 0 and then one row per provider search result, so row p shows
 * SearchResults[p - 1]. The constructor subscribes to the view model's ProviderSelected and
 * PropertyChanged events, and Dispose removes those subscriptions. A selection change redraws the
 * previously checked row and the newly selected row, and a change to the results rebinds the data
 * source and redraws every row. Each row that binds as checked records its position so the next
 * selection change can clear it. A click converts the row position back to a result index and
 * passes it to the view model's command.
 */
namespace App.Claims;

using System;
using System.ComponentModel;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.ApplicationModel;

public class ProviderListAdapter : BindingRecyclerAdapter<HealthProvider, ChoiceViewHolder>
{
	/// <summary>
	/// Held weakly so the adapter does not keep the activity alive; BuildViewHolder returns null
	/// once the activity has been collected.
	/// </summary>
	private readonly WeakReference<FragmentActivity> activityReference;

	private readonly ProviderSearchViewModel3 viewModel;

	private readonly global::Android.Graphics.Color selectableBackgroundColor;

	private readonly global::Android.Graphics.Color unavailableBackgroundColor;

	/// <summary>
	/// Position of the last row bound as checked. It stays 0 (the header) until some row is
	/// checked, and RefreshSelection ignores 0; it is not reset when that row later binds
	/// unchecked.
	/// </summary>
	private int selectedPosition;

	public ProviderListAdapter(ProviderSearchViewModel3 searchViewModel, FragmentActivity activity)
	{
		activityReference = new WeakReference<FragmentActivity>(activity);
		viewModel = searchViewModel;
		// Holders are created through BuildViewHolder, which chooses the header or result layout
		// by view type.
		ViewHolderFactory = BuildViewHolder;
		viewModel.ProviderSelected += OnProviderSelected;
		viewModel.PropertyChanged += OnViewModelPropertyChanged;
		selectableBackgroundColor = new global::Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(activity, 17170445));
		unavailableBackgroundColor = new global::Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(activity, 2131099742));
		BindDataSource();
	}

	public ProviderListAdapter(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	public override int ItemCount
	{
		get
		{
			// In the Second mode only the header row is shown; otherwise there is one row per
			// result plus the header, so 3 results give 4 rows.
			if (viewModel.SearchMode != PharmacySearchScope.Second)
			{
				return DataSource.Count + 1;
			}
			return 1;
		}
	}

	public override int GetItemViewType(int position)
	{
		// Row 0 is view type 0 (header); every other row is type 1 (result).
		return (position != 0) ? 1 : 0;
	}

	public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
	{
		// The header row binds nothing here.
		if (position == 0 || !(holder is ChoiceViewHolder choiceViewHolder))
		{
			return;
		}
		int index = position - 1;
		// ElementAtOrDefault returns null when the index is out of range, so a row whose result is
		// gone keeps its previous contents.
		HealthProvider provider = viewModel.SearchResults.ElementAtOrDefault(index);
		if (provider == null)
		{
			return;
		}
		CheckedTextView nameView = choiceViewHolder.FindView<CheckedTextView>(Resource.Id.provider_name_label);
		CheckedTextView addressView = choiceViewHolder.FindView<CheckedTextView>(Resource.Id.provider_address_label);
		RadioButton radioButton = choiceViewHolder.FindView<RadioButton>(Resource.Id.provider_radio_button);
		View firstUnavailableView = choiceViewHolder.FindView<View>(Resource.Id.cant_claim_label);
		View secondUnavailableView = choiceViewHolder.FindView<View>(Resource.Id.cant_claim_icon);
		// The unknown-pharmacy entry shows two fixed resource strings instead of provider fields.
		if (provider is UnknownPharmacyProvider)
		{
			nameView.Text = global::Android.App.Application.Context.GetString(2131953240);
			addressView.Text = global::Android.App.Application.Context.GetString(2131953239);
		}
		else
		{
			nameView.Text = string.Concat(provider.Initials, StringTable3.Get(2721), StringExtensions.ToPascalCase(provider.ProviderName, false));
			// Address1 and Address2 always appear. Address3, the upper-cased State and Postcode
			// are appended, each with its separator, only when they are non-empty.
			addressView.Text = string.Concat(
				StringExtensions.ToPascalCase(provider.Address1, false),
				StringTable3.Get(2721),
				StringExtensions.ToPascalCase(provider.Address2, false),
				!string.IsNullOrEmpty(provider.Address3) ? string.Concat(StringTable3.Get(2749), StringExtensions.ToPascalCase(provider.Address3, false)) : string.Empty,
				!string.IsNullOrEmpty(provider.State) ? string.Concat(StringTable3.Get(2721), provider.State.ToUpper()) : string.Empty,
				!string.IsNullOrEmpty(provider.Postcode) ? string.Concat(StringTable3.Get(2721), provider.Postcode) : string.Empty);
		}
		// A selectable row gets an enabled radio button, hidden "can't claim" views and the
		// selectable background; otherwise the radio is disabled, both views are shown and the
		// unavailable background is used.
		bool selectable = MembershipExtensions3.IsSuspensionLapsed(provider);
		radioButton.Enabled = selectable;
		ViewStates visibility = selectable ? ViewStates.Gone : ViewStates.Visible;
		secondUnavailableView.Visibility = visibility;
		firstUnavailableView.Visibility = visibility;
		choiceViewHolder.ItemView.SetBackgroundColor(selectable ? selectableBackgroundColor : unavailableBackgroundColor);
		choiceViewHolder.ItemView.Enabled = selectable;
		// Disabled rows are always shown unchecked; only enabled rows are compared with the
		// selection. Provider IDs are compared case-insensitively here, but IsSelectedProvider
		// uses an exact match.
		bool isChecked = selectable && string.Equals(viewModel.SelectedProvider?.ProviderId, provider.ProviderId, StringComparison.OrdinalIgnoreCase);
		addressView.Checked = isChecked;
		nameView.Checked = isChecked;
		radioButton.Checked = isChecked;
		// Remembered so the next selection change can redraw this row as unchecked.
		if (isChecked)
		{
			selectedPosition = position;
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Unsubscribing stops the view model from calling back into a disposed adapter.
		viewModel.PropertyChanged -= OnViewModelPropertyChanged;
		viewModel.ProviderSelected -= OnProviderSelected;
		base.Dispose(disposing);
	}

	private void BindDataSource()
	{
		DataSource = viewModel.SearchResults;
	}

	private ChoiceViewHolder BuildViewHolder(ViewGroup parent, int viewType)
	{
		if (activityReference.TryGetTarget(out var target))
		{
			// Type 0 gets the search panel holder with the view model; every other type gets a
			// clickable result row.
			if (viewType == 0)
			{
				LayoutInflater layoutInflater = LayoutInflater.From(target);
				return new SearchPanelViewHolder(target, viewModel, (layoutInflater != null) ? layoutInflater.Inflate(Resource.Layout.ClaimPharmacySelectProviderStepHeaderLayout, parent, attachToRoot: false) : null);
			}
			LayoutInflater inflater = LayoutInflater.From(target);
			return new ChoiceViewHolder((inflater != null) ? inflater.Inflate(Resource.Layout.ClaimProviderSearchResults, parent, attachToRoot: false) : null)
			{
				ItemClicked = OnProviderClicked
			};
		}
		return null;
	}

	/// <summary>
	/// Example: the selection moves from result 2 (row 3) to result 0. NotifyItemChanged(3) redraws
	/// the old row, then the new provider is found at index 0 and row 1 is redrawn.
	/// </summary>
	private void RefreshSelection(int previousPosition)
	{
		if (previousPosition > 0)
		{
			NotifyItemChanged(previousPosition);
		}
		if (viewModel.SelectedProvider != null)
		{
			HealthProvider provider = viewModel.SearchResults.FirstOrDefault(IsSelectedProvider);
			if (provider != null)
			{
				// Adds 1 for the header; IndexOf gives -1 when the item is missing, making newPosition 0,
				// which the next check rejects.
				int newPosition = viewModel.SearchResults.IndexOf(provider) + 1;
				if (newPosition > 0)
				{
					NotifyItemChanged(newPosition);
				}
			}
		}
	}

	private void OnProviderClicked(int position, View view)
	{
		// Removes the header offset: row 1 selects result index 0.
		viewModel.SetSelectedProviderCommand.Execute(position - 1);
	}

	private void OnProviderSelected(object sender, HealthProvider provider)
	{
		// The Contains check keeps a missing provider from mapping to row 0, the header.
		if (provider != null && viewModel.SearchResults.Contains(provider))
		{
			int position = viewModel.SearchResults.IndexOf(provider) + 1;
			NotifyItemChanged(position);
		}
	}

	private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "SelectedProvider")
		{
			RefreshSelection(selectedPosition);
		}
		else if (e.PropertyName == "SearchResults")
		{
			// The results list may be a new collection, so the data source is rebound and every
			// row redrawn; in the Second mode ItemCount leaves only the panel row.
			BindDataSource();
			NotifyDataSetChanged();
		}
	}

	/// <summary>
	/// Requires a non-null SelectedProvider, which RefreshSelection checks before calling this. The
	/// IDs are compared exactly.
	/// </summary>
	private bool IsSelectedProvider(HealthProvider provider)
	{
		return provider.ProviderId == viewModel.SelectedProvider.ProviderId;
	}
}

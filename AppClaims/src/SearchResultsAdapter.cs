/*
 * Shows a search header as row 0, followed by one text row per search result from the pharmacy
 * item view model. Changes to the result collection and cleared-results events become range
 * notifications shifted by one past the header. Clicking a row runs the view model's selection
 * command. A procedure result also completes the supplied TaskCompletionSource, while any other
 * result redraws the list. Every created holder is tracked so that Dispose can detach its click
 * handler and dispose it.
 */
namespace App.Claims;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Microsoft.Maui.ApplicationModel;

public class SearchResultsAdapter : RecyclerView.Adapter
{
	/// <summary>
	/// Completed with true when a procedure result is clicked; TrySetResult does not throw if the
	/// task is already completed.
	/// </summary>
	private readonly TaskCompletionSource<bool> selectionCompleted;

	private readonly PharmacyItemSearchViewModel viewModel;

	/// <summary>
	/// Holds every holder this adapter created, so that Dispose can release them.
	/// </summary>
	private readonly List<RecyclerView.ViewHolder> createdViewHolders = new List<RecyclerView.ViewHolder>();

	public SearchResultsAdapter(PharmacyItemSearchViewModel searchViewModel, TaskCompletionSource<bool> selectionCompletion)
	{
		viewModel = searchViewModel;
		selectionCompleted = selectionCompletion;
		viewModel.SearchResults.CollectionChanged += OnSearchResultsChanged;
		viewModel.ResultsCleared += OnResultsCleared;
	}

	public SearchResultsAdapter(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	public override int ItemCount
	{
		get
		{
			// The header is always present, so empty results still give 1 row.
			return viewModel.SearchResults.Count + 1;
		}
	}

	public override int GetItemViewType(int position)
	{
		return (position != 0) ? 1 : 0;
	}

	public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
	{
		LayoutInflater layoutInflater = LayoutInflater.From(parent.Context);
		RecyclerView.ViewHolder viewHolder;
		if (viewType == 0)
		{
			viewHolder = new SearchViewHolder((layoutInflater != null) ? layoutInflater.Inflate(Resource.Layout.PharmacyItemSearchHeaderLayout, parent, attachToRoot: false) : null, viewModel);
		}
		else
		{
			// Result rows are plain TextViews built in code, with their appearance, colours,
			// background and padding taken from resources.
			TextView textView = new TextView(parent.Context);
			textView.SetTextAppearance(16843679);
			// Falls back to the application context when the parent has none, and padding falls
			// back to 0 when Resources is null.
			global::Android.Content.Context context = parent.Context ?? global::Android.App.Application.Context;
			textView.SetTextColor(ContextCompat.GetColorStateList(context, 2131100771));
			textView.SetBackgroundResource(2131099883);
			int horizontalPadding = context.Resources?.GetDimensionPixelSize(2131166183) ?? 0;
			int verticalPadding = context.Resources?.GetDimensionPixelSize(2131166180) ?? 0;
			textView.SetPadding(horizontalPadding, verticalPadding, horizontalPadding, verticalPadding);
			textView.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			viewHolder = new ChoiceViewHolder(textView)
			{
				ItemClicked = OnItemClicked
			};
		}
		createdViewHolders.Add(viewHolder);
		return viewHolder;
	}

	public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
	{
		int index = position - 1;
		// The header row maps to index -1, which gives null here, so it binds nothing.
		PharmacyItemSearchViewModel.SearchResultItem searchResult = viewModel.SearchResults.ElementAtOrDefault(index);
		if (searchResult == null)
		{
			return;
		}
		ChoiceViewHolder choiceViewHolder = holder as ChoiceViewHolder;
		if (choiceViewHolder != null && choiceViewHolder.ItemView is TextView textView)
		{
			// Procedure results are parsed as HTML in compact mode; all other results show their
			// text as is.
			if (!(searchResult is PharmacyItemSearchViewModel.ProcedureSearchResult procedureResult))
			{
				textView.Text = searchResult.Text;
				return;
			}
			global::Android.Text.ISpanned value = global::Android.Text.Html.FromHtml(procedureResult.Text, global::Android.Text.FromHtmlOptions.ModeCompact);
			textView.SetText(value, TextView.BufferType.Normal);
		}
	}

	protected override void Dispose(bool disposing)
	{
		// Clearing ItemClicked first means a disposed holder cannot call back into OnItemClicked.
		foreach (Java.Lang.Object item in createdViewHolders)
		{
			if (item is ChoiceViewHolder choiceViewHolder)
			{
				choiceViewHolder.ItemClicked = null;
			}
			item.Dispose();
		}
		createdViewHolders.Clear();
		viewModel.SearchResults.CollectionChanged -= OnSearchResultsChanged;
		viewModel.ResultsCleared -= OnResultsCleared;
		base.Dispose(disposing);
	}

	private void OnResultsCleared(object sender, int removedCount)
	{
		// Removes the cleared rows directly after the header: clearing 5 results removes rows 1 to
		// 5.
		NotifyItemRangeRemoved(1, removedCount);
	}

	private void OnSearchResultsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// The notification is posted to the main thread, and the captured event arguments are read
		// there.
		MainThread.BeginInvokeOnMainThread(delegate
		{
			switch (e.Action)
			{
			// Only Add and Remove send notifications; other actions such as Reset, Replace or Move
			// send nothing from here.
			case NotifyCollectionChangedAction.Add:
			case NotifyCollectionChangedAction.Remove:
			{
				if (e.OldItems != null)
				{
					// Old items are removed before new ones are inserted, both shifted by one
					// past the header row.
					NotifyItemRangeRemoved(e.OldStartingIndex + 1, e.OldItems.Count);
				}
				if (e.NewItems != null)
				{
					// Example: one item added at index 2 inserts row 3.
					NotifyItemRangeInserted(e.NewStartingIndex + 1, e.NewItems.Count);
				}
				break;
			}
			}
		});
	}

	private void OnItemClicked(int position, View view)
	{
		// The kind is read from the clicked row, with the header offset removed, before the
		// command executes.
		bool isProcedure = viewModel.SearchResults.ElementAtOrDefault(position - 1)?.ResultType == PharmacyItemSearchViewModel.SearchResultKind.Procedure;
		viewModel.SearchResultSelectedCommand.Execute(position - 1);
		if (isProcedure)
		{
			selectionCompleted.TrySetResult(result: true);
		}
		else
		{
			// Non-procedure selections leave the task pending and redraw every row.
			NotifyDataSetChanged();
		}
	}
}

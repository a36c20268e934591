/*
 * Keeps an unfiltered list of treatment items and a results list, and refilters the results in the
 * background whenever the search term changes. Setting the term cancels the running search and
 * starts a new pass. The filter query is deferred, so matching actually runs while
 * RefreshResultsAsync walks it, and each clear and add is sent to the main thread. Matching runs
 * from MatchesSearchTerm through MatchesTwoPartSearch down to the procedure code and description
 * checks. Setting Data copies its items straight into Results without filtering.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims;

public sealed class SearchViewModel : MessengerViewModelBase, ISearchableResults<TreatmentItem2>
{
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    /// <summary>
    /// Replaced on every new search. The previous source is cancelled first, so an older pass stops
    /// adding items once it observes its token.
    /// </summary>
    private CancellationTokenSource searchCancellation;
    private ObservableCollection<TreatmentItem2> data;
    private ObservableCollection<TreatmentItem2> results;
    private string searchTerm = string.Empty;

    public SearchViewModel(Lazy<IMainThreadDispatcher> mainThreadDispatcher)
    {
        this.mainThreadDispatcher = mainThreadDispatcher;
    }

    public string SearchTerm
    {
        get
        {
            return searchTerm;
        }
        set
        {
            // SetProperty returns false when the value is unchanged, so assigning the same term
            // again starts no search.
            if (!SetProperty(ref searchTerm, value, StringTable3.Get(48937)))
            {
                return;
            }

            // Cancelling before StartSearch replaces the field stops the old pass from
            // interleaving its adds with the new one.
            searchCancellation?.Cancel();
            StartSearch();
        }
    }

    public ObservableCollection<TreatmentItem2> Results => results ??= new ObservableCollection<TreatmentItem2>();

    public ObservableCollection<TreatmentItem2> Data
    {
        get
        {
            return data ??= new ObservableCollection<TreatmentItem2>();
        }

        set
        {
            // Assigning the same collection again leaves Results untouched.
            if (data == value)
            {
                return;
            }

            // Results is refilled with every item, unfiltered, whatever the current search term
            // is.
            Results.Clear();
            foreach (var item in value)
            {
                Results.Add(item);
            }

            data = value;
        }
    }

    private void StartSearch()
    {
        searchCancellation = new CancellationTokenSource();
        var token = searchCancellation.Token;
        // Passing the token to Task.Run means the delegate never runs if the search is cancelled
        // before the task starts.
        _ = Task.Run(async () =>
        {
            await RefreshResultsAsync(token);
        }, token);
    }

    private async Task RefreshResultsAsync(
        CancellationToken token)
    {
        try
        {
            token.ThrowIfCancellationRequested();
            // The returned sequence is lazy. The token checks inside it fire only during the
            // foreach below, and the OperationCanceledException they throw is swallowed here.
            var filtered = await FilterResultsAsync(token);
            token.ThrowIfCancellationRequested();

            // Null means FilterResultsAsync caught a cancellation while building the query.
            if (filtered == null)
            {
                return;
            }

            // The token is checked again inside the dispatched action, so a pass cancelled while
            // waiting for the main thread cannot clear items already added by a newer search.
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(
                () =>
                {
                    if (!token.IsCancellationRequested)
                    {
                        ClearResults();
                    }
                });
            foreach (var item in filtered)
            {
                token.ThrowIfCancellationRequested();
                // Each add is dispatched and awaited one at a time, so results appear in Data
                // order.
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(
                    () =>
                    {
                        if (!token.IsCancellationRequested)
                        {
                            Results.Add(item);
                        }
                    });
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (AggregateException)
        {
        }
    }

    private Task<IEnumerable<TreatmentItem2>> FilterResultsAsync(
        CancellationToken token)
    {
        // The completion source is always finished before returning, so callers get an already
        // completed task.
        var completion
            = new TaskCompletionSource<IEnumerable<TreatmentItem2>>();

        try
        {
            token.ThrowIfCancellationRequested();
            // A blank term yields the Data collection itself rather than a copy.
            var filtered = string.IsNullOrWhiteSpace(SearchTerm)
                ? Data
                : Data.TakeWhile(
                            delegate (TreatmentItem2 item)
                            {
                                // This throws on cancellation, so the return only runs while the
                                // token is still live.
                                token.ThrowIfCancellationRequested();
                                return !token.IsCancellationRequested;
                            })
                        .Where(
                            item => Evaluate(
                                item,
                                candidate => MatchesSearchTerm(candidate, SearchTerm), token));

            completion.SetResult(filtered);
            token.ThrowIfCancellationRequested();
        }
        catch (OperationCanceledException)
        {
            completion.SetResult(null);
        }
        catch (AggregateException)
        {
            completion.SetResult(null);
        }

        return completion.Task;
    }

    private bool Evaluate<T>(
        T item,
        Predicate<T> predicate,
        CancellationToken token)
    {
        token.ThrowIfCancellationRequested();
        return predicate(item);
    }

    private bool MatchesSearchTerm(
        TreatmentItem2 item,
        string term)
    {
        if (string.IsNullOrWhiteSpace(term))
        {
            return true;
        }

        // Numeric terms match only on procedure code. For example, "0120" parses to 120 and
        // matches any code containing "120".
        var isNumber = int.TryParse(term, out var number);
        if (isNumber)
        {
            return MatchesProcedureCode(item, number);
        }

        var procedureCode = item
                           .ProcedureCode
                           .ToLowerInvariant();

        var description = item
                          .Description
                          .ToLowerInvariant();

        // Terms without the looked-up marker are a plain case-insensitive substring test on code
        // or description.
        if (!term.Contains(StringTable3.Get(48934)))
        {
            return procedureCode.Contains(term.ToLowerInvariant())
                   || description.Contains(term.ToLowerInvariant());
        }

        // For "120 crown", firstPart is "120" and secondPart is "crown". Everything after the
        // first space is kept and trimmed.
        var separatorIndex = term.IndexOf(' ');
        var firstPart = term.Substring(0, separatorIndex);

        var secondPart = term.Substring(
                firstPart.Length,
                term.Length - firstPart.Length)
            .Trim();
        return MatchesTwoPartSearch(
            item,
            firstPart,
            secondPart,
            term);
    }

    private bool MatchesTwoPartSearch(
        TreatmentItem2 item,
        string firstPart,
        string secondPart,
        string fullTerm)
    {
        var procedureCode = item
                           .ProcedureCode
                           .ToLowerInvariant();

        var description = item
                          .Description
                          .ToLowerInvariant();

        // When only spaces follow the first word, that word alone is matched against the code if
        // it is numeric, otherwise against the description.
        if (string.IsNullOrWhiteSpace(secondPart))
        {
            var firstIsNumber = int.TryParse(
                firstPart,
                out var number);

            return firstIsNumber
                ? MatchesProcedureCode(item, number)
                : description
                     .Contains(
                         firstPart
                             .ToLowerInvariant());
        }

        var isNumber = int.TryParse(
            firstPart,
            out var firstNumber);

        // For "120 crown", the item matches if its code contains "120" and its description
        // contains "crown". Otherwise the whole phrase must appear in the description.
        if (isNumber)
        {
            var codeMatches = MatchesProcedureCode(
                item,
                firstNumber);

            var descriptionMatches = MatchesDescription(
                item,
                secondPart);

            if (codeMatches && descriptionMatches)
            {
                return true;
            }

            return MatchesDescription(
                item,
                fullTerm);
        }

        isNumber = int.TryParse(
            secondPart,
            out var secondNumber);

        // This handles the reversed order, as in "crown 120".
        if (isNumber)
        {
            var codeMatches = MatchesProcedureCode(
                item,
                secondNumber);

            var descriptionMatches = MatchesDescription(
                item,
                firstPart);

            if (codeMatches && descriptionMatches)
            {
                return true;
            }

            return MatchesDescription(
                item,
                fullTerm);
        }

        // When neither part is numeric, the code must start with the first part and the
        // description must contain the second part. Otherwise the full term must appear in the
        // description.
        var codeStartsWith = procedureCode.StartsWith(
            firstPart,
            StringComparison.OrdinalIgnoreCase);
        var descriptionContains = description.Contains(secondPart);
        return codeStartsWith && descriptionContains
                ? true
                : description.Contains(
                    fullTerm.ToLowerInvariant());
    }

    private bool MatchesProcedureCode(
        TreatmentItem2 item,
        int number)
    {
        // The number is converted back to text, so leading zeros typed by the user are dropped
        // before the substring test.
        var matches = item
            .ProcedureCode
            .Contains(number.ToString());

        return matches;
    }

    private bool MatchesDescription(
        TreatmentItem2 item,
        string text)
    {
        // Both sides are lowercased, which makes this test case-insensitive.
        var matches = item
            .Description
            .ToLowerInvariant()
            .Contains(
                text.ToLowerInvariant());

        return matches;
    }

    private void ClearResults()
    {
        Results.Clear();
    }
}

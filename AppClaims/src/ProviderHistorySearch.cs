/*
 * Loads the providers a member has used before for a given suffix, and keeps the last non-empty
 * list so a repeated request for the same suffix skips the network. GetResultsAsync tells the
 * parent page model a search started, fetches past providers from the claim API, and refreshes
 * them through the provider API in parallel. From a finally block it then reports the end of the
 * search with the count. Errors are logged and returned as a failure result, with cancellation
 * flagged separately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims;

/// <inheritdoc/>
internal sealed class ProviderHistorySearch : ISearchResultsSource
{
    private readonly Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi> claimApi;
    private readonly Lazy<IExceptionLogger> logService;
    private readonly Lazy<IMembershipSession> sessionData;
    private readonly Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProviderApi> providerApi;
    /// <summary>
    /// Held weakly so this source does not keep the page model alive; once it is collected, the
    /// start and end notifications are skipped.
    /// </summary>
    private readonly WeakReference<ISearchLifecycle> parentPageModel;
    /// <summary>
    /// Suffix the cached list belongs to; set only when a non-empty result is stored.
    /// </summary>
    private long? lastSuffix;
    private readonly List<HealthProvider> providers = new List<HealthProvider>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ProviderHistorySearch"/> class.
    /// </summary>
    /// <param name="parentPageModel">The parent page model.</param>
    /// <param name="claimApi">Claim API.</param>
    /// <param name="logService">Exception logger.</param>
    /// <param name="sessionData">Membership session.</param>
    /// <param name="providerApi">ProviderApi.</param>
    public ProviderHistorySearch(
        ISearchLifecycle parentPageModel,
        Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IClaimApi> claimApi,
        Lazy<IExceptionLogger> logService,
        Lazy<IMembershipSession> sessionData,
        Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IProviderApi> providerApi)
    {
        this.parentPageModel = new WeakReference<ISearchLifecycle>(parentPageModel);
        this.claimApi = claimApi;
        this.logService = logService;
        this.sessionData = sessionData;
        this.providerApi = providerApi;
    }

    /// <inheritdoc/>
    public async Task<OperationResult> GetResultsAsync(long suffix, CancellationToken cancellationToken)
    {
        // An empty earlier result is never cached, so a second call with the same suffix queries
        // again instead of returning nothing.
        if (this.providers.Any() && this.lastSuffix == suffix)
        {
            return OperationResult.WithProviders(this.providers);
        }

        bool cancelled = false;
        var exception = string.Empty;
        var exceptionType = false;
        HealthProvider[]? result = null;

        try
        {
            await this.SearchStartedAsync();

            long? membershipId = this.sessionData.Value.MembershipId;
            // A missing session suffix becomes 0, and a missing membership id also becomes 0 in
            // the call below.
            int suffixValue = this.sessionData.Value.Suffix ?? 0;

            var providersResult = await this.claimApi.Value.GetPastProvidersUsedByMemberAsync(
                membershipId.GetValueOrDefault(), suffixValue, suffix, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            if (providersResult != null && providersResult.Any())
            {
                // Lookups run concurrently; if any one throws, the whole search goes to the
                // general catch and the cache keeps its previous contents.
                result = await Task.WhenAll(providersResult.Select(p => this.LookupProviderAsync(p, cancellationToken)));
                cancellationToken.ThrowIfCancellationRequested();
                // The cache is replaced only after every lookup has finished and cancellation has
                // been checked.
                this.providers.Clear();
                this.providers.AddRange(result);
                this.lastSuffix = suffix;
            }

            return OperationResult.WithProviders((result ?? Array.Empty<HealthProvider>()).ToList());
        }
        catch (OperationCanceledException)
        {
            cancelled = true;
        }
        catch (Exception ex)
        {
            await this.logService.Value.LogHandledExceptionAsync(ex);
            exception = ex.Message;
            // The flag is true for every exception other than Refit.ApiException.
            exceptionType = ex is not Refit.ApiException;
        }
        finally
        {
            // The count is null when nothing was fetched or the search failed.
            await this.SearchEndedAsync(result?.Length);
        }

        return OperationResult.Failure(exception, cancelled, exceptionType);
    }

    private async Task<HealthProvider> LookupProviderAsync(HealthProvider provider, CancellationToken cancellationToken)
    {
        // A provider with suspended or ceased history is returned unchanged; any other provider is
        // replaced by the provider API's record for its ProviderId.
        if (provider.SuspendedCeasedHistory != null && provider.SuspendedCeasedHistory.Any())
        {
            return provider;
        }

        return await this.providerApi.Value.GetProviderByIdAsync(provider.ProviderId, cancellationToken);
    }

    private async Task SearchStartedAsync()
    {
        if (this.parentPageModel.TryGetTarget(out var parent))
        {
            await parent.SearchStartedAsync();
        }
    }

    private async Task SearchEndedAsync(int? count)
    {
        if (this.parentPageModel.TryGetTarget(out var parent))
        {
            await parent.SearchEndedAsync(this, count);
        }
    }
}

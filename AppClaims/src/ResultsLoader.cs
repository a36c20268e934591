/*
 * Fetches the providers the member has claimed with for a given version and caches the last
 * non-empty list along with its version. Each fetch is bracketed by SearchStartedAsync and
 * SearchEndedAsync on a host that is held weakly. Errors are logged and returned as
 * ProviderLookupResult.Failure.
 */
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;

namespace App.Claims;

/// <summary>
/// Loads the providers the member has claimed with before.
/// </summary>
internal sealed class ResultsLoader : IProviderNumberViewModel
{
    /// <summary>
    /// The reference is weak so the loader never keeps its host alive; once the host is collected,
    /// the start and end notices are skipped.
    /// </summary>
    private readonly WeakReference<ISearchStateHost> parent;
    private readonly Lazy<IClaimApi> claimApi;
    private readonly Lazy<ILoggingService> loggingService;
    private readonly Lazy<MembershipService> membershipService;
    private readonly Lazy<IProviderApi> providerApi;
    private readonly List<ProviderDetails> providers = new List<ProviderDetails>();
    private long? lastVersion;

    public ResultsLoader(ISearchStateHost parent, Lazy<IClaimApi> claimApi, Lazy<ILoggingService> loggingService, Lazy<MembershipService> membershipService, Lazy<IProviderApi> providerApi)
    {
        this.parent = new WeakReference<ISearchStateHost>(parent);
        this.claimApi = claimApi;
        this.loggingService = loggingService;
        this.membershipService = membershipService;
        this.providerApi = providerApi;
    }

    public async Task<ProviderLookupResult> GetResultsAsync(long latestVersion, CancellationToken cancellationToken)
    {
        // A cache hit needs a non-empty list and the same version, and it skips the host notices.
        // Empty answers are never cached, so they are fetched again on every call.
        if (this.providers.Any() && this.lastVersion == latestVersion)
        {
            return ProviderLookupResult.FromProviders(this.providers);
        }

        var isCancelled = false;
        var exceptionMessage = string.Empty;
        var isUnexpectedException = false;
        ProviderDetails[] result = null;

        try
        {
            if (this.parent.TryGetTarget(out var host))
            {
                await host.SearchStartedAsync();
            }

            // A missing MembershipId is sent as 0, and a null Suffix is also sent as 0.
            var pastProviders = await this.claimApi.Value.GetPastProvidersUsedByMemberAsync(
                this.membershipService.Value.MembershipId.GetValueOrDefault(), this.membershipService.Value.Suffix ?? 0, latestVersion, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            if (pastProviders != null && pastProviders.Any())
            {
                // Providers with a non-empty SuspendedCeasedHistory are kept as returned, and the
                // rest are re-read by id concurrently; WhenAll keeps the input order. For example,
                // three past providers, one of them with history, lead to two GetProviderByIdAsync
                // calls.
                result = await Task.WhenAll(pastProviders.Select(provider => provider.SuspendedCeasedHistory != null && provider.SuspendedCeasedHistory.Any()
                    ? Task.FromResult(provider)
                    : this.providerApi.Value.GetProviderByIdAsync(provider.ProviderId, cancellationToken)));
                cancellationToken.ThrowIfCancellationRequested();
                // The cache is replaced only after the cancellation check, so a cancelled run
                // leaves the previous list and version in place.
                this.providers.Clear();
                this.providers.AddRange(result);
                this.lastVersion = latestVersion;
            }

            return ProviderLookupResult.FromProviders((result ?? Array.Empty<ProviderDetails>()).ToList());
        }
        catch (OperationCanceledException)
        {
            isCancelled = true;
        }
        catch (Exception ex)
        {
            await this.loggingService.Value.LogHandledExceptionAsync(ex);
            exceptionMessage = ex.Message;
            // A Refit ApiException counts as an expected failure; any other exception type is
            // flagged as unexpected.
            isUnexpectedException = ex is not Refit.ApiException;
        }
        finally
        {
            if (this.parent.TryGetTarget(out var host))
            {
                // This runs after success, failure and cancellation; result?.Length is null
                // whenever the per-provider step never completed.
                await host.SearchEndedAsync(this, result?.Length);
            }
        }

        return ProviderLookupResult.Failure(exceptionMessage, isCancelled, isUnexpectedException);
    }
}

/*
 * Supplies extras usage summaries for one or many item codes. Each summary is built by fetching
 * entitlements for the current membership and then adding icon and description metadata from a
 * shared benefit list. Both the benefit list and each per-code summary come through the cache
 * service, and the factories given to it here call the claim API. Each request runs on a
 * background task tied to a service-wide token that a logout message cancels, while the caller
 * waits up to three minutes or until its own token fires. A refresh first expires the per-code
 * cache entry, then reads the summary the factory produced through a completion carried in the
 * request.
 */
using System.Collections.Concurrent;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims;

#pragma warning disable SA1600

internal sealed class ExtrasUsageService : IExtrasUsageService, IDisposable
{
    private readonly Lazy<ICacheService2> apiCacheProviderLazy;
    private readonly Lazy<IClaimApi> claimApi;
    private readonly Lazy<IMembershipSession> memberDataService;
    private readonly Lazy<IExceptionLogger> exceptionLoggingService;
    private readonly Lazy<IMessenger> messenger;
    /// <summary>
    /// Shared by every request and cancelled by the logout handler, which stops jobs in flight and
    /// any job whose Task.Run has not started yet.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource = new
        CancellationTokenSource();

    public ExtrasUsageService(
        Lazy<ICacheService2> apiCacheProviderLazy,
        Lazy<IClaimApi> claimApi,
        Lazy<IMembershipSession> memberDataService,
        Lazy<IExceptionLogger> exceptionLoggingService,
        Lazy<IMessenger> messenger)
    {
        this.apiCacheProviderLazy = apiCacheProviderLazy;
        this.claimApi = claimApi;
        this.memberDataService = memberDataService;
        this.exceptionLoggingService = exceptionLoggingService;
        this.messenger = messenger;
        // Registering in the constructor means logouts are heard from creation until Dispose
        // unregisters the service.
        this.messenger.Value.Register<PlainWrapper>(
            this,
            this.OnLogoutMessage);
    }

    ~ExtrasUsageService()
    {
        // With disposing false nothing is released; unregistering from the messenger happens only
        // through Dispose().
        this.Dispose(false);
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    public Task<ServiceSummary> GetExtrasUsageAsync(int itemCode)
    {
        return this.GetExtrasUsageAsync(itemCode, false);
    }

    public Task<ServiceSummary> GetExtrasUsageAsync(
        int itemCode,
        bool attempRefresh)
    {
        return this.GetExtrasUsageAsync(
            itemCode,
            attempRefresh,
            CancellationToken.None);
    }

    public async Task<ServiceSummary> GetExtrasUsageAsync(
        int itemCode,
        bool attempRefresh,
        CancellationToken cancellationToken)
    {
        // Expiring the entry before the lookup makes the cache call the factory again; the
        // caller's token is checked only after the invalidation finishes.
        if (attempRefresh)
        {
            await this.InvalidateAsync(itemCode);

            cancellationToken.ThrowIfCancellationRequested();
        }

        // The job reports through this completion source so the caller can race it against the
        // timeout instead of awaiting the background task directly.
        var completionSource = new TaskCompletionSource<ServiceSummary>();
        var token = this.cancellationTokenSource.Token;

        Task.Run(
            async () =>
            {
                try
                {
                    var cacheKey = this.GetConcurrentJobsCacheKey(itemCode);

                    // The benefit metadata list is cached under its own key and shared by every
                    // item code.
                    var limitsMetadata = await this.apiCacheProviderLazy.Value.GetAsync<IList<ClaimBenefit>>(
                        StringTable3.Get(64052),
                        this.GetLimitsMetadataAsync,
                        token);

                    token.ThrowIfCancellationRequested();

                    // Passing attempRefresh creates a completion inside the request, which the
                    // factory completes with the summary it builds.
                    var paramenter = new EntitlementRequest(
                        itemCode,
                        limitsMetadata,
                        attempRefresh);

                    var result = await this.apiCacheProviderLazy.Value.GetAsync<EntitlementRequest, ServiceSummary>(
                        cacheKey,
                        paramenter,
                        this.UpdateClaimLimitsMetadataWithMetadataAsync,
                        token);

                    // When refreshing, the awaited value is the one the factory set on the
                    // completion rather than what GetAsync returned.
                    if (paramenter.Completion != null)
                    {
                        result = await paramenter.Completion.Task;
                    }

                    completionSource.TrySetResult(result);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    // Other errors reach the caller first and are logged afterwards; a
                    // cancellation from logout leaves the completion source unset, so the caller's
                    // wait ends on the timeout or its own token.
                    completionSource.TrySetException(e);
                    await this.exceptionLoggingService.Value.LogHandledExceptionAsync(e);
                }
            },
            token).ConfigureAwait(false);

        // The delay also ends when the caller's token fires, so cancellation and the three-minute
        // limit share one race; a job still running after three minutes yields null.
        var timeout = Task.Delay(TimeSpan.FromMinutes(3), cancellationToken);

        var completed = await Task.WhenAny(completionSource.Task, timeout);

        // If the caller cancelled, this throws even when the job had already finished.
        cancellationToken.ThrowIfCancellationRequested();

        if (completed != completionSource.Task)
        {
            return null;
        }

        return await completionSource.Task;
    }

    public Task<IEnumerable<ServiceSummary>> GetExtrasUsageAsync(
        IEnumerable<int> itemCode)
    {
        return this.GetExtrasUsageAsync(itemCode, false);
    }

    public Task<IEnumerable<ServiceSummary>> GetExtrasUsageAsync(
        IEnumerable<int> itemCode,
        bool attempRefresh)
    {
        return this.GetExtrasUsageAsync(
            itemCode,
            attempRefresh,
            CancellationToken.None);
    }

    public async Task<IEnumerable<ServiceSummary>> GetExtrasUsageAsync(
        IEnumerable<int> itemCode,
        bool attempRefresh,
        CancellationToken cancellationToken)
    {
        var completionSource = new TaskCompletionSource<IEnumerable<ServiceSummary>>();
        var token = this.cancellationTokenSource.Token;
        // The codes are copied once so the result below can be built in the same order as the
        // input.
        var itemCodes = itemCode.ToArray();

        Task.Run(
            async () =>
            {
                try
                {
                    var limitsMetadata = await this.apiCacheProviderLazy.Value.GetAsync<IList<ClaimBenefit>>(
                        StringTable3.Get(64888),
                        this.GetLimitsMetadataAsync,
                        token);

                    token.ThrowIfCancellationRequested();

                    // Concurrent because the per-code lambdas below run in parallel and each adds
                    // its own entry.
                    ConcurrentDictionary<int, ServiceSummary> claims = new ();

                    await Task.WhenAll(
                        itemCodes.Select(
                            async x =>
                            {
                                // Unlike the single-code overload, invalidation here runs per code
                                // inside the parallel work and after the metadata fetch.
                                if (attempRefresh)
                                {
                                    await this.InvalidateAsync(x);
                                }

                                var cacheKey = this.GetConcurrentJobsCacheKey(x);

                                var paramenter = new EntitlementRequest(
                                    x,
                                    limitsMetadata,
                                    attempRefresh);

                                var response = await this.apiCacheProviderLazy.Value.GetAsync<EntitlementRequest, ServiceSummary>(
                                    cacheKey,
                                    paramenter,
                                    this.UpdateClaimLimitsMetadataWithMetadataAsync,
                                    token);

                                if (paramenter.Completion != null)
                                {
                                    response = await paramenter.Completion.Task;
                                }

                                // TryAdd keeps the first entry, so a repeated code is fetched
                                // twice but stored once.
                                claims.TryAdd(x, response);
                            }));

                    token.ThrowIfCancellationRequested();

                    // Rebuilds the results in input order; codes [7, 3, 7] give the summaries for
                    // 7, 3, 7, and an empty input yields an empty list.
                    var result = itemCodes.Select(
                                x =>
                            claims[x]).ToList();

                    completionSource.TrySetResult(result);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception e)
                {
                    completionSource.TrySetException(e);
                    await this.exceptionLoggingService.Value.LogHandledExceptionAsync(e);
                }
            },
            token).ConfigureAwait(false);

        var timeout = Task.Delay(TimeSpan.FromMinutes(3), cancellationToken);

        var completed = await Task.WhenAny(completionSource.Task, timeout);

        cancellationToken.ThrowIfCancellationRequested();

        if (completed != completionSource.Task)
        {
            return null;
        }

        return await completionSource.Task;
    }

    public async Task InvalidateAsync(int itemCode)
    {
        var cacheKey = this.GetConcurrentJobsCacheKey(itemCode);
        // Only marks the entry expired; the next GetAsync for this key runs the factory.
        await this.apiCacheProviderLazy.Value.SetExpiredAsync(new[] { cacheKey });
    }

    public async Task InvalidateAsync(IEnumerable<int> itemCode)
    {
        // Null or empty input returns without calling the cache.
        if (itemCode == null || EnumerableExtensions.IsNullOrEmpty(itemCode))
        {
            return;
        }

        // Keys here are formed inline from two table strings followed by each code.
        await this.apiCacheProviderLazy.Value.SetExpiredAsync(itemCode.Select(x => $"{StringTable3.Get(64070)}{StringTable3.Get(64054)}{x}").ToArray());
    }

    /// <summary>
    /// Two table strings followed by the item code, so each code has its own cache entry.
    /// </summary>
    private string GetConcurrentJobsCacheKey(int itemCode)
    {
        return $"{StringTable3.Get(64540)}{StringTable3.Get(64542)}{itemCode}";
    }

    private async Task<IList<ClaimBenefit>> GetLimitsMetadataAsync(
        CancellationToken arg)
    {
        return await this.claimApi.Value.GetLimitsMetadataAsync(arg);
    }

    /// <summary>
    /// Cache factory for one item code; it completes param.Completion on each return path so
    /// refreshing callers receive the same value.
    /// </summary>
    private async Task<ServiceSummary> UpdateClaimLimitsMetadataWithMetadataAsync(
        EntitlementRequest param,
        CancellationToken cancellationToken)
    {
        var response = this.memberDataService.Value.MembershipId;

        // Without a membership id there is nothing to fetch, so null is returned and also handed
        // to any waiting completion.
        if (!response.HasValue)
        {
            param.Completion?.TrySetResult(null);
            return null;
        }

        // Period carries the item code given to the request.
        var entitlementApiResponse = await
            this.claimApi.Value.GetEntitlementsAsync(
                response.Value,
                param.Period,
                cancellationToken);

        var claimLimit =
            ServiceSummary.CreateFrom(
                    this.GetItemCodeMetadata(entitlementApiResponse, param.Entitlements));

        // Checked after building, so a cancelled fetch neither completes the waiter nor returns a
        // summary.
        cancellationToken.ThrowIfCancellationRequested();

        param.Completion?.TrySetResult(claimLimit);

        return claimLimit;
    }

    private ServiceBenefits GetItemCodeMetadata(
        ServiceBenefits usage,
        IList<ClaimBenefit> limitsMetadata)
    {
        // Missing metadata or usage leaves the usage unchanged, possibly null.
        if (limitsMetadata == null || usage == null)
        {
            return usage;
        }

        // An entry with null Codes acts as the default for services that no other entry matches.
        var metadata = limitsMetadata.FirstOrDefault(x => x.Codes == null);

        foreach (var item in usage.Services)
        {
            this.UpdateItemCodeMetadata(item, limitsMetadata, metadata);
        }

        return usage;
    }

    private void UpdateItemCodeMetadata(
        Service2 usage,
        IList<ClaimBenefit> limitsMetadata,
        ClaimBenefit metadata)
    {
        // The first matching entry wins; with no match the default entry is used, and with neither
        // the service and its children are left untouched.
        var childMetadata = limitsMetadata.FirstOrDefault(x => x.MatchesService(usage));

        childMetadata ??= metadata;

        if (childMetadata == null)
        {
            return;
        }

        // If the chosen entry has no icon, the default entry's icon is used, which may still be
        // null.
        usage.Icon = childMetadata?.Icon ?? metadata?.Icon;

        // Description is only overwritten by a non-empty value, so existing text survives.
        if (!string.IsNullOrEmpty(childMetadata.Description))
        {
            usage.ServiceDescription = childMetadata.Description;
        }

        if (usage.Services == null)
        {
            return;
        }

        // Children are matched against the full list with the same default rather than inheriting
        // this service's match.
        foreach (var item in usage.Services)
        {
            this.UpdateItemCodeMetadata(item, limitsMetadata, metadata);
        }
    }

    private void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.messenger.Value.UnregisterAll(this);
        }
    }

    private void OnLogoutMessage(object recipient, PlainWrapper message)
    {
        // Cancels the shared token seen by every running job.
        this.cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Argument passed through the cache to the factory; though a readonly struct, the completion
    /// it holds is a reference shared with the caller's copy.
    /// </summary>
    private readonly struct EntitlementRequest
    {
        private readonly int itemCode;
        private readonly IList<ClaimBenefit> limitsMetadata;
        private readonly TaskCompletionSource<ServiceSummary> completionSource;

        public EntitlementRequest(
            int itemCode,
            IList<ClaimBenefit> limitsMetadata,
            bool completionSource)
        {
            this.itemCode = itemCode;
            this.limitsMetadata = limitsMetadata;
            // A completion exists only when a refresh was requested; otherwise callers use the
            // value the cache returns.
            this.completionSource = completionSource ? new TaskCompletionSource<ServiceSummary>() : null;
        }

        public int Period => this.itemCode;

        public IList<ClaimBenefit> Entitlements => this.limitsMetadata;

        public TaskCompletionSource<ServiceSummary> Completion =>
            this.completionSource;
    }
}

/*
 * Fetches entitlement usage for one or more limit codes through a cache keyed by a per-code URL,
 * and fills in icons and descriptions from a separately cached list of service definitions. Each
 * public lookup runs the work on a background task and races it against a three-minute delay. If
 * the delay wins, the single-code lookup returns null and the multi-code lookup returns an empty
 * sequence. The background work uses a token from a shared source, which is swapped and cancelled
 * whenever an AuthorityChangedMessage arrives. Forced lookups expire cache entries first and take
 * their result from a completion that the entitlements loader sets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims
{
    internal sealed class ExtrasUsageService : IExtrasUsageService, IDisposable
    {
        private readonly Lazy<ICacheService> claimsAccessorLazy;
        private readonly Lazy<IClaimApi> claimApiLazy;
        private readonly Lazy<MembershipService> membershipServiceLazy;
        private readonly Lazy<ILoggingService> loggingServiceLazy;
        private readonly Lazy<ISharedMessenger> sharedMessengerLazy;
        /// <summary>
        /// Not readonly because OnAuthorityChanged replaces it with a new source; lookups read its
        /// token once, when they start.
        /// </summary>
        private CancellationTokenSource instanceCancelTokenSource = new CancellationTokenSource();

        public ExtrasUsageService(
            Lazy<ICacheService> claimsAccessorLazy,
            Lazy<IClaimApi> claimApiLazy,
            Lazy<MembershipService> membershipServiceLazy,
            Lazy<ILoggingService> loggingServiceLazy,
            Lazy<ISharedMessenger> sharedMessengerLazy)
        {
            this.claimsAccessorLazy = claimsAccessorLazy;
            this.claimApiLazy = claimApiLazy;
            this.membershipServiceLazy = membershipServiceLazy;
            this.loggingServiceLazy = loggingServiceLazy;
            this.sharedMessengerLazy = sharedMessengerLazy;
            // The messenger lazy is resolved here, unlike the others, which are resolved on first
            // use; the registration lasts until Dispose unregisters it.
            this.sharedMessengerLazy.Value.Register<AuthorityChangedMessage>(this, this.OnAuthorityChanged);
        }

        ~ExtrasUsageService()
        {
            // The finalizer passes false, so the messenger is not touched during finalization;
            // only Dispose unregisters.
            this.CleanUp(false);
        }

        public void Dispose()
        {
            this.CleanUp(true);
            GC.SuppressFinalize(this);
        }

        public Task<ExtendedServiceInfo> GetExtrasUsageAsync(int limitCode)
        {
            return this.GetExtrasUsageAsync(limitCode, false);
        }

        public Task<ExtendedServiceInfo> GetExtrasUsageAsync(int limitCode, bool forced)
        {
            return this.GetExtrasUsageAsync(limitCode, forced, CancellationToken.None);
        }

        public async Task<ExtendedServiceInfo> GetExtrasUsageAsync(int limitCode, bool forced, CancellationToken cancelToken)
        {
            if (forced)
            {
                // Forced lookups expire this code's cache entry before the background work starts,
                // and the caller's token is checked only after that step.
                await this.InvalidateAsync(limitCode);
                cancelToken.ThrowIfCancellationRequested();
            }

            // The completion lets the method wait on work that runs detached under Task.Run, so it
            // can race that work against the timeout below.
            var completion = new TaskCompletionSource<ExtendedServiceInfo>();
            var instanceToken = this.instanceCancelTokenSource.Token;

            // Cancelled background work never sets the completion, so the caller only gets an
            // answer through the timeout path (null), or through its own token; a failure is
            // passed on to the caller.
            Task.Run(
                async () =>
                {
                    try
                    {
                        var requestUrl = this.GetServicesRequestUrl(limitCode);
                        // The definitions list is loaded through the cache with
                        // GetLimitsMetadataAsync as the loader and is used to decorate the
                        // entitlements.
                        var limitsMetadata = await this.claimsAccessorLazy.Value.GetAsync<IList<ServiceDefinition>>(ResourceStrings.GetString(41534), this.GetLimitsMetadataAsync, instanceToken);
                        instanceToken.ThrowIfCancellationRequested();

                        var request = new UsageRequest(limitCode, limitsMetadata, forced);
                        var result = await this.claimsAccessorLazy.Value.GetAsync<UsageRequest, ExtendedServiceInfo>(requestUrl, request, this.GetEntitlementsAsync, instanceToken);
                        // Completion exists only for forced requests; UsageRequest is a struct,
                        // but the copy passed to GetAsync shares the same TaskCompletionSource, so
                        // the value set by GetEntitlementsAsync is awaited here.
                        if (request.Completion != null)
                        {
                            result = await request.Completion.Task;
                        }

                        completion.TrySetResult(result);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        completion.TrySetException(ex);
                        await this.loggingServiceLazy.Value.LogHandledExceptionAsync(ex);
                    }
                },
                instanceToken).ConfigureAwait(false);

            // The delay is tied to the caller's token, so cancelling it ends the wait early, and
            // the next line then throws OperationCanceledException instead of returning null.
            var timeout = Task.Delay(TimeSpan.FromMinutes(3), cancelToken);
            var finished = await Task.WhenAny(completion.Task, timeout);
            cancelToken.ThrowIfCancellationRequested();

            if (finished == completion.Task)
            {
                return await completion.Task;
            }

            return null;
        }

        public Task<IEnumerable<ExtendedServiceInfo>> GetExtrasUsageAsync(IEnumerable<int> limitCodes)
        {
            return this.GetExtrasUsageAsync(limitCodes, false);
        }

        public Task<IEnumerable<ExtendedServiceInfo>> GetExtrasUsageAsync(IEnumerable<int> limitCodes, bool forced)
        {
            return this.GetExtrasUsageAsync(limitCodes, forced, CancellationToken.None);
        }

        public async Task<IEnumerable<ExtendedServiceInfo>> GetExtrasUsageAsync(IEnumerable<int> limitCodes, bool forced, CancellationToken cancelToken)
        {
            var completion = new TaskCompletionSource<IEnumerable<ExtendedServiceInfo>>();
            var instanceToken = this.instanceCancelTokenSource.Token;
            // The codes are copied to an array once, so the input is enumerated only once and the
            // results keep its order.
            var codes = limitCodes.ToArray();

            Task.Run(
                async () =>
                {
                    try
                    {
                        // In this overload the definitions are fetched before any forced
                        // invalidation, and invalidation happens per code inside the parallel loop
                        // below.
                        var limitsMetadata = await this.claimsAccessorLazy.Value.GetAsync<IList<ServiceDefinition>>(ResourceStrings.GetString(41781), this.GetLimitsMetadataAsync, instanceToken);
                        instanceToken.ThrowIfCancellationRequested();

                        // A concurrent dictionary is needed because the per-code lambdas run in
                        // parallel; if a code appears twice, TryAdd keeps the first result and
                        // both positions read the same entry.
                        var results = new ConcurrentDictionary<int, ExtendedServiceInfo>();
                        await Task.WhenAll(codes.Select(async code =>
                        {
                            if (forced)
                            {
                                await this.InvalidateAsync(code);
                            }

                            var requestUrl = this.GetServicesRequestUrl(code);
                            var request = new UsageRequest(code, limitsMetadata, forced);
                            var result = await this.claimsAccessorLazy.Value.GetAsync<UsageRequest, ExtendedServiceInfo>(requestUrl, request, this.GetEntitlementsAsync, instanceToken);
                            if (request.Completion != null)
                            {
                                result = await request.Completion.Task;
                            }

                            results.TryAdd(code, result);
                        }));

                        instanceToken.ThrowIfCancellationRequested();
                        // Results are listed in the order of the input codes, so for codes [7, 3]
                        // the first entry is the result for 7; an empty input gives an empty list.
                        completion.TrySetResult(codes.Select(code => results[code]).ToList());
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception ex)
                    {
                        completion.TrySetException(ex);
                        await this.loggingServiceLazy.Value.LogHandledExceptionAsync(ex);
                    }
                },
                instanceToken).ConfigureAwait(false);

            var timeout = Task.Delay(TimeSpan.FromMinutes(3), cancelToken);
            var finished = await Task.WhenAny(completion.Task, timeout);
            cancelToken.ThrowIfCancellationRequested();

            if (finished != completion.Task)
            {
                // On timeout this overload returns an empty sequence rather than null, so callers
                // can enumerate the result without a null check.
                return Enumerable.Empty<ExtendedServiceInfo>();
            }

            return await completion.Task;
        }

        public async Task InvalidateAsync(int limitCode)
        {
            var requestUrl = this.GetServicesRequestUrl(limitCode);
            await this.claimsAccessorLazy.Value.SetExpiredAsync(new[] { requestUrl });
        }

        public async Task InvalidateAsync(IEnumerable<int> limitCodes)
        {
            // A null or empty input returns without touching the cache.
            if (limitCodes == null || ArrayUtil.IsEmpty(limitCodes))
            {
                return;
            }

            // These keys must stay in step with GetServicesRequestUrl, or the entries expired here
            // would not be the ones the lookups read.
            var requestUrls = limitCodes.Select(lc => $"member-service/v1/members/entitlement-limits/{lc}").ToArray();
            await this.claimsAccessorLazy.Value.SetExpiredAsync(requestUrls);
        }

        private string GetServicesRequestUrl(int limitCode)
        {
            return $"member-service/v1/members/entitlement-limits/{limitCode}";
        }

        private async Task<IList<ServiceDefinition>> GetLimitsMetadataAsync(CancellationToken cancelToken)
        {
            return await this.claimApiLazy.Value.GetLimitsMetadataAsync(cancelToken);
        }

        private async Task<ExtendedServiceInfo> GetEntitlementsAsync(UsageRequest request, CancellationToken cancelToken)
        {
            // Without a membership id, the request's completion is set to null, so a forced caller
            // waiting on it gets null instead of waiting for the timeout.
            var membershipId = this.membershipServiceLazy.Value.MembershipId;
            if (!membershipId.HasValue)
            {
                request.Completion?.TrySetResult(null);
                return null;
            }

            // Period holds the limit code given to UsageRequest, so the code is what is sent to
            // the entitlements call.
            var entitlements = await this.claimApiLazy.Value.GetEntitlementsAsync(membershipId.Value, request.Period, cancelToken);
            var result = ExtendedServiceInfo.FromBase(this.mapIconsAndDescriptions(entitlements, request.Definitions));
            // If cancellation is requested here, the method throws before setting the completion,
            // and the mapped result is dropped.
            cancelToken.ThrowIfCancellationRequested();
            request.Completion?.TrySetResult(result);

            return result;
        }

        private void CleanUp(bool disposing)
        {
            if (disposing)
            {
                this.sharedMessengerLazy.Value.Unregister<AuthorityChangedMessage>(this);
            }
        }

        /// <summary>
        /// Cancelling the shared source stops every pending lookup; a fresh source replaces it,
        /// so lookups started afterwards run normally.
        /// </summary>
        private void OnAuthorityChanged(object recipient, AuthorityChangedMessage message)
        {
            // Because the token is read once when a lookup starts, a lookup that began before this
            // swap keeps the old token and is cancelled by the next line.
            var previous = Interlocked.Exchange(ref this.instanceCancelTokenSource, new CancellationTokenSource());
            previous.Cancel();
        }

        private Entitlements mapIconsAndDescriptions(Entitlements entitlements, IList<ServiceDefinition> limitData)
        {
            // With no definitions or no entitlements, the input is returned unchanged.
            if (limitData == null || entitlements == null)
            {
                return entitlements;
            }

            // The first definition with no Codes serves as the fallback for services that match no
            // other definition.
            var fallback = limitData.FirstOrDefault(l => l.Codes == null);

            foreach (var service in entitlements.Services)
            {
                this.mapIconAndDescription(service, limitData, fallback);
            }

            return entitlements;
        }

        private void mapIconAndDescription(ClaimDetails service, IList<ServiceDefinition> limitData, ServiceDefinition fallback)
        {
            // The first matching definition wins; if none matches and there is no fallback, the
            // service is left untouched.
            var metadata = limitData.FirstOrDefault(l => l.Matches(service));
            var source = metadata ?? fallback;
            if (source == null)
            {
                return;
            }

            // The icon falls back per field: a match whose Icon is null takes the fallback's icon;
            // e.g. a match with Icon null and Description "D" plus a fallback with Icon "F" gives
            // icon "F" and description "D".
            service.Icon = metadata?.Icon ?? fallback?.Icon;
            // The description comes only from the chosen source, and an empty one keeps the
            // service's existing description.
            if (!string.IsNullOrEmpty(source.Description))
            {
                service.ServiceDescription = source.Description;
            }

            if (service.Services == null)
            {
                return;
            }

            // Sub-services are handled recursively with the same definitions and fallback.
            foreach (var sub in service.Services)
            {
                this.mapIconAndDescription(sub, limitData, fallback);
            }
        }

        #region GetExtrasUsageAsync arguments
        /// <summary>
        /// Carries the limit code, the definitions and, for forced lookups only, a completion
        /// through the cache's GetAsync to GetEntitlementsAsync.
        /// </summary>
        private readonly struct UsageRequest
        {
            private readonly int targetLimitCode;
            private readonly IList<ServiceDefinition> limitsMetadata;
            private readonly TaskCompletionSource<ExtendedServiceInfo> isEntitlementResolved;

            public UsageRequest(int targetLimitCode, IList<ServiceDefinition> limitsMetadataHandle, bool forced)
            {
                this.targetLimitCode = targetLimitCode;
                this.limitsMetadata = limitsMetadataHandle;
                // Non-forced requests get no completion, so callers use the value GetAsync returns
                // directly.
                this.isEntitlementResolved = forced ? new TaskCompletionSource<ExtendedServiceInfo>() : null;
            }

            public int Period
            {
                get
                {
                    return this.targetLimitCode;
                }
            }
            public IList<ServiceDefinition> Definitions
            {
                get
                {
                    return this.limitsMetadata;
                }
            }
            public TaskCompletionSource<ExtendedServiceInfo> Completion
            {
                get
                {
                    return this.isEntitlementResolved;
                }
            }
        }
        #endregion
    }
}

/*
 * Gets extras usage for one service id or a sequence of ids, each with optional forceRefresh and a
 * cancellation token. InvalidateAsync takes the same single id or sequence of ids.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IExtrasUsageService
    {
        Task<ExtendedServiceInfo> GetExtrasUsageAsync(int serviceId);

        Task<ExtendedServiceInfo> GetExtrasUsageAsync(int serviceId, bool forceRefresh);

        Task<ExtendedServiceInfo> GetExtrasUsageAsync(int serviceId, bool forceRefresh, CancellationToken cancellationToken);

        /// <summary>
        /// The multi-id overloads return a sequence of ExtendedServiceInfo rather than a map keyed
        /// by id.
        /// </summary>
        Task<IEnumerable<ExtendedServiceInfo>> GetExtrasUsageAsync(IEnumerable<int> serviceIds);

        Task<IEnumerable<ExtendedServiceInfo>> GetExtrasUsageAsync(IEnumerable<int> serviceIds, bool forceRefresh);

        Task<IEnumerable<ExtendedServiceInfo>> GetExtrasUsageAsync(IEnumerable<int> serviceIds, bool forceRefresh, CancellationToken cancellationToken);

        Task InvalidateAsync(int serviceId);

        Task InvalidateAsync(IEnumerable<int> serviceIds);
    }
}

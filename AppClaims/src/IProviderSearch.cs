/*
 * Searches providers, doctors, suburbs and suburb boundaries, and each query has an overload with
 * and without a CancellationToken. Provider type, radius and result limit are nullable, so a query
 * can leave them unset.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;

namespace App.Claims
{
    public interface IProviderSearch
    {
        Task<IList<ProviderFilter2>> GetProviderFiltersAsync(bool forceRefresh);

        Task<IList<ProviderFilter2>> GetProviderFiltersAsync(bool forceRefresh, CancellationToken cancellationToken);

        Task<IList<Practice>> GetProvidersAsync(
            ProviderCategory category,
            ProviderType? type,
            Position position,
            double? radius,
            int? maxResults);

        Task<IList<Practice>> GetProvidersAsync(
            ProviderCategory category,
            ProviderType? type,
            Position position,
            double? radius,
            int? maxResults,
            CancellationToken cancellationToken);

        Task<IList<Practice>> GetDoctorsAsync(Position position, double? radius);

        Task<IList<Practice>> GetDoctorsAsync(Position position, double? radius, CancellationToken cancellationToken);

        /// <summary>
        /// Suburb search takes a free-text query and a state string.
        /// </summary>
        Task<IList<SuburbInfo>> SearchForSuburbAsync(string query, string state);

        Task<IList<SuburbInfo>> SearchForSuburbAsync(string query, string state, CancellationToken cancellationToken);

        /// <summary>
        /// Each boundary result is a list of position lists, with one inner list for each run of
        /// points.
        /// </summary>
        Task<List<List<Position>>> SearchForBoundariesAsync(string suburb);

        Task<List<List<Position>>> SearchForBoundariesAsync(string suburb, CancellationToken cancellationToken);
    }
}

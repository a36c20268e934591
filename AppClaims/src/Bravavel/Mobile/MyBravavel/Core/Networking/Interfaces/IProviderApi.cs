/*
 * Declares Refit provider lookups: the list of provider types, one provider by its number in the
 * path, and a search whose name, postcode and modality go into the query string because they are
 * marked [Query].
 */
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    public interface IProviderApi : IBffApiClientInterface
    {
        [Get("/api/provider/providerTypes")]
        Task<CatalogItem[]> GetAncillaryProviderTypes(CancellationToken token);

        [Get("/api/provider/{providerNumber}")]
        Task<HealthProvider> GetProviderByIdAsync(
            string providerNumber,
            CancellationToken token);

        [Get("/api/provider/search")]
        Task<HealthProvider[]> GetProvidersByNameAsync(
            [Query] string name,
            [Query] string postcode,
            [Query] long modality,
            CancellationToken token);
    }
}

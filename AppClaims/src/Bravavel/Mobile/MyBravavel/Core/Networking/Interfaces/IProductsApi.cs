/*
 * Declares one Refit GET that asks whether a product option is complex. Only ancillaryProdOptId is
 * a route placeholder; membershipId and suffix are not, and a JSON null reply yields null.
 */
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    public interface IProductsApi : IBffApiClientInterface
    {
        [Get("/api/product/IsComplexProduct/{ancillaryProdOptId}")]
        Task<bool?> IsComplexExtrasProductByAncillaryprodoptidAsync(
            [MemberNumber] long membershipId,
            [MemberSuffix] int suffix,
            string ancillaryProdOptId,
            CancellationToken token);
    }
}

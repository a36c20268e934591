/*
 * Declares one Refit multipart POST that sends the claim request as a part named jsonData,
 * alongside the receipt file parts, using the shared MultiPart.Boundary, and returns the server's
 * ClaimResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Oshc;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    internal interface IOshcApi : IBffApiClientInterface
    {
        [Multipart(MultiPart.Boundary)]
        [Post("/api/membership/{memberNumber}/oshcClaim")]
        Task<ClaimResponse> PostOshcClaimAsync(
            [MemberNumber] long memberNumber,
            [MemberSuffix] int suffix,
            [AliasAs("jsonData")] OshcClaimRequest request,
            FileInfoPart[] receiptImage,
            CancellationToken token);
    }
}

/*
 * Declares the Refit contract for membership endpoints. Refit fills each route placeholder from
 * the parameter with the same name, so renaming only one side breaks the binding. It deserialises
 * each reply into the declared return type and throws on a failed status. Most routes are keyed by
 * member number plus suffix, and each call takes a CancellationToken that Refit passes to the
 * request.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Refit;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces
{
    public interface IMembershipApi : IBffApiClientInterface
    {
        [Get("/api/membership/{memberNumber}/suffix/{suffix}/snapshot")]
        Task<MembershipInfo> GetMembershipSnapshotAsync(
            [MemberNumber] long memberNumber,
            [MemberSuffix] int suffix,
            CancellationToken token);

        [Get("/api/membership/{memberNumber}/suffix/{suffix}/lastClaimBankDetails")]
        Task<BankAccountDetails> LastAncillaryClaimBankAsync(
            long memberNumber,
            int suffix,
            CancellationToken token);

        [Get("/api/membership/{memberNumber}/suffix/{suffix}/digitalCard")]
        Task<CardDetails2> GetDigitalCardAsync(
            [MemberNumber] long memberNumber,
            [MemberSuffix] int suffix,
            CancellationToken token);

        [Get("/api/membership/{memberNumber}/suffix/{suffix}/messages/home")]
        Task<AppNotification[]> GetHomePageMessagesAsync(
            long memberNumber,
            int suffix,
            CancellationToken token);

        /// <summary>
        /// The reply body comes back as a raw Stream rather than a parsed model, so the caller
        /// reads it and disposes it.
        /// </summary>
        [Get("/api/membership/{memberNumber}/suffix/{suffix}/iosWalletCard")]
        Task<Stream> GetDigitalPassAsync(
            long memberNumber,
            int suffix,
            CancellationToken token);

        [Get("/api/membership/{memberNumber}/suffix/{suffix}/passSerialNumbers/latest")]
        Task<SerialRecord[]> GetPassSerialNumbersAsync(
            long memberNumber,
            int suffix,
            CancellationToken token);

        /// <summary>
        /// This route has no {suffix} placeholder, so suffix does not go into the path.
        /// </summary>
        [Get("/api/membership/{memberNumber}/enrolmentYear")]
        Task<int?> GetEnrolmentYearAsync(
            [MemberNumber] long memberNumber,
            [MemberSuffix] int suffix,
            CancellationToken token);

        /// <summary>
        /// The route names its first placeholder membershipNumber, so this parameter name must stay
        /// in step with it. The trailing 0 is a fixed path segment.
        /// </summary>
        [Put("/api/membership/{membershipNumber}/person/{personId}/flag/0")]
        Task OptOutOfUsingClaimsDataAsync(long membershipNumber, long personId, CancellationToken token);
    }
}

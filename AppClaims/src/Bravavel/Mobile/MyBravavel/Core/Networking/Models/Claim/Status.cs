/*
 * Claim statuses numbered 0–7. Membership has its own Status, so qualify the name when both
 * namespaces are imported.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum Status
    {
        Unknown = 0,
        Submitted = 1,
        ReceiptsRequested = 2,
        Paid = 3,
        Rejected = 4,
        ReferredForManualAssessment = 5,
        ReceiptsReceived = 6,
        Processed = 7
    }
}

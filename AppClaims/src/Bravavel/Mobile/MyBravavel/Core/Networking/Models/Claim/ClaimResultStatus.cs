/*
 * Claim outcome codes numbered 0–9 explicitly; Unknown is 0, and the three Duplicate values are
 * separate codes, 6 to 8.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ClaimResultStatus
    {
        Unknown = 0,
        Paid = 1,
        ActionRequired = 2,
        NoBenefitsPayable = 3,
        AssessmentRequired = 4,
        Processed = 5,
        DuplicateForBenefitPaid = 6,
        DuplicateForAssessmentRequired = 7,
        DuplicateForReceiptRequired = 8,
        ReceiptsReceived = 9,
    }
}

/*
 * Service message codes numbered 0–13 explicitly; GovernmentRemoved is 0, so an unset field reads
 * as that message rather than as no message.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ServiceMessageType
    {
        GovernmentRemoved = 0,
        BravavelRemoved = 1,
        WaitingPeriodApplies = 2,
        LimitReached = 3,
        LimitReduced = 4,
        SubLimitApplies = 5,
        AccidentOnly = 6,
        MembersFirstLimitApplies = 7,
        LimitApplies = 8,
        NaturalTherapiesRemovedGroup = 9,
        DentalNonPlatinum = 10,
        DentalPlatinumApplies = 11,
        MembersFirstUltimateExcludedLimit = 12,
        YearlyLimitExceeded = 13
    }
}

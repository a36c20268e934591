/*
 * Cover states numbered 0–13 with None as 0. Each value has an explicit number, so reordering the
 * lines leaves the numeric codes unchanged.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum LevelOfCoverType
    {
        None = 0,
        BenefitsApply = 1,
        InWaitingPeriodBenefitsApply = 2,
        InWaitingPeriodNoBenefitsApply = 3,
        NotCoveredYet = 4,
        Suspended = 5,
        Ceased = 6,
        Excluded = 7,
        NotSelected = 8,
        Deceased = 9,
        NotDefined = 10,
        BenefitsApplyAccidentOnly = 11,
        FutureCeased = 12,
        FutureCoverChange = 13
    }
}

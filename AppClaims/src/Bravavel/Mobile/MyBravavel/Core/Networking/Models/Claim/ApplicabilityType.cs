/*
 * Applicability values numbered 0–4 explicitly; All is 0, the default value.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    public enum ApplicabilityType
    {
        All = 0,
        MemberFirst = 1,
        NonMemberFirst = 2,
        SingleMembership = 3,
        NonSingleMembership = 4
    }
}

/*
 * Membership states with upper-case EnumMember names; by order Covered is 0, so an unset value
 * reads as Covered.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum MembershipStatus
    {
        [EnumMember(Value = "COVERED")]
        Covered,
        [EnumMember(Value = "SUSPENDED")]
        Suspended,
        [EnumMember(Value = "CEASED")]
        Ceased
    }
}

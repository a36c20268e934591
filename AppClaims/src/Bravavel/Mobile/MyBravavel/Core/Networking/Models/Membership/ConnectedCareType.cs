/*
 * Only DomesticGp and InternationalGp carry EnumMember names; the other three fall back to their
 * member names when written as text.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum ConnectedCareType
    {
        [EnumMember(Value = "DomesticGp")]
        DomesticGp,
        [EnumMember(Value = "InternationalGp")]
        InternationalGp,
        Wellnessandprevention,
        HealthCoachingandsupport,
        ChemistDelivery
    }
}

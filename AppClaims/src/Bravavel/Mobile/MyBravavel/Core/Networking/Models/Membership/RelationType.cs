/*
 * Relation values with upper-case EnumMember text such as OVER_16_DEPENDANT; numbers follow order,
 * Unknown 0 to Dependent 9. The two age-split Dependant names and Dependent are separate values
 * with separate text.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum RelationType
    {
        [EnumMember(Value = "UNKNOWN")]
        Unknown,
        [EnumMember(Value = "CONTRIBUTOR")]
        Contributor,
        [EnumMember(Value = "PARTNER")]
        Partner,
        [EnumMember(Value = "DAUGHTER")]
        Daughter,
        [EnumMember(Value = "SON")]
        Son,
        [EnumMember(Value = "HUSBAND")]
        Husband,
        [EnumMember(Value = "WIFE")]
        Wife,
        [EnumMember(Value = "OVER_16_DEPENDANT")]
        Over16Dependant,
        [EnumMember(Value = "BELOW_16_DEPENDANT")]
        Below16Dependant,
        [EnumMember(Value = "DEPENDENT")]
        Dependent
    }
}

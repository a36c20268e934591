/*
 * Family types whose EnumMember values give upper-case text names such as SINGLE_PARENT; their
 * numbers come from order, Single 0 to SingleParentPlus 5.
 */
using System;
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum FamilyType
    {
        [EnumMember(Value = "SINGLE")]
        Single,
        [EnumMember(Value = "COUPLE")]
        Couple,
        [EnumMember(Value = "FAMILY")]
        Family,
        [EnumMember(Value = "SINGLE_PARENT")]
        SingleParent,
        [EnumMember(Value = "FAMILY_PLUS")]
        FamilyPlus,
        [EnumMember(Value = "SINGLE_PARENT_PLUS")]
        SingleParentPlus
    }
}

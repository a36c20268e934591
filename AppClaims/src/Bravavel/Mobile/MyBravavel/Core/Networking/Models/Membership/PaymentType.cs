/*
 * Payment types with upper-case EnumMember text such as DIRECT_DEBIT. Numbers follow order,
 * DirectDebit 0 to SuperGroup 4, so inserting a member shifts the later ones.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum PaymentType
    {
        [EnumMember(Value = "DIRECT_DEBIT")]
        DirectDebit,
        [EnumMember(Value = "INVOICE")]
        Invoice,
        [EnumMember(Value = "SALARY")]
        Salary,
        [EnumMember(Value = "MANUAL")]
        Manual,
        [EnumMember(Value = "SUPER_GROUP")]
        SuperGroup
    }
}

/*
 * Premium frequencies whose EnumMember text equals each member name; numbers follow order,
 * Unspecified 0 to Yearly 6. Its text names differ from PaymentFrequencyType's, for example Yearly
 * versus Annually.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum PremiumPaymentFrequency
    {
        [EnumMember(Value = "Unspecified")]
        Unspecified,
        [EnumMember(Value = "Weekly")]
        Weekly,
        [EnumMember(Value = "Fortnightly")]
        Fortnightly,
        [EnumMember(Value = "Monthly")]
        Monthly,
        [EnumMember(Value = "Quarterly")]
        Quarterly,
        [EnumMember(Value = "HalfYearly")]
        HalfYearly,
        [EnumMember(Value = "Yearly")]
        Yearly
    }
}

/*
 * Frequencies whose EnumMember text equals each member name; numbers follow order, Unknown 0 to
 * Individual 7. Individual has no counterpart in PremiumPaymentFrequency, where Semiannually and
 * Annually also have different names.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public enum PaymentFrequencyType
    {
        [EnumMember(Value = "Unknown")]
        Unknown,
        [EnumMember(Value = "Weekly")]
        Weekly,
        [EnumMember(Value = "Fortnightly")]
        Fortnightly,
        [EnumMember(Value = "Monthly")]
        Monthly,
        [EnumMember(Value = "Quarterly")]
        Quarterly,
        [EnumMember(Value = "Semiannually")]
        Semiannually,
        [EnumMember(Value = "Annually")]
        Annually,
        [EnumMember(Value = "Individual")]
        Individual
    }
}

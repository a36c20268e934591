/*
 * Card kinds with upper-case EnumMember text such as MASTER_CARD; Unknown is declared last, so it
 * is 5, while Amex, the first, is the default 0.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public enum CardType
    {
        [EnumMember(Value = "AMEX")]
        Amex,
        [EnumMember(Value = "VISA_CARD")]
        VisaCard,
        [EnumMember(Value = "BANK_CARD")]
        BankCard,
        [EnumMember(Value = "DINERS_CLUB")]
        DinersClub,
        [EnumMember(Value = "MASTER_CARD")]
        MasterCard,
        [EnumMember(Value = "UNKNOWN")]
        Unknown
    }
}

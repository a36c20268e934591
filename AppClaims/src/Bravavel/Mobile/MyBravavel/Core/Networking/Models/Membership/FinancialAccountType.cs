/*
 * Account kinds with upper-case EnumMember names such as CREDIT_CARD; by order, Bank is 0 and
 * BankCheque is 3.
 */
using System.Runtime.Serialization;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership
{
    public enum FinancialAccountType
    {
        [EnumMember(Value = "BANK")]
        Bank,
        [EnumMember(Value = "CREDIT_CARD")]
        CreditCard,
        [EnumMember(Value = "MONEY_ORDER")]
        MoneyOrder,
        [EnumMember(Value = "BANK_CHEQUE")]
        BankCheque
    }
}

/*
 * Has the same names and numbers as PaymentOptionType, so casting between the two maps each name
 * to its twin.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public enum ProcessDirectDebitPaymentTypes
    {
        Cheque = 0,
        BankAccount = 1,
        PaymentCard = 2,
        AdjustmentBalance = 3,
        PayPal = 4,
        Unknown = 5
    }
}

/*
 * Option types numbered 0–5; Unknown is 5, so an unset value reads as Cheque.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public enum PaymentOptionType
    {
        Cheque = 0,
        BankAccount = 1,
        PaymentCard = 2,
        AdjustmentBalance = 3,
        PayPal = 4,
        Unknown = 5
    }
}

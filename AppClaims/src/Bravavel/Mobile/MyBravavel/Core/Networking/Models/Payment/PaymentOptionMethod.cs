/*
 * Here Unknown is 3, so the default 0 is DirectDebit.
 */
namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public enum PaymentOptionMethod
    {
        DirectDebit = 0,
        SinglePayment = 1,
        Refund = 2,
        Unknown = 3
    }
}

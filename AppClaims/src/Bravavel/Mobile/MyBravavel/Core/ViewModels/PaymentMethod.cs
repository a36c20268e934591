/*
 * How a payment is made: by direct credit, which is zero, or by cheque.
 */
namespace Bravavel.Mobile.MyBravavel.Core.ViewModels
{
    public enum PaymentMethod
    {
        DirectCredit,
        Cheque,
    }
}

/*
 * Declares a sealed payment request that adds no members to PaymentTransaction.
 */
namespace App.Claims
{
    public sealed class BankPaymentRequest : PaymentTransaction
    {
    }
}

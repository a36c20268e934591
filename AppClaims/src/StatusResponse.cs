/*
 * Adds nothing to PaymentDetails2; it only gives that type another name.
 */
namespace App.Claims
{
    public sealed class StatusResponse : PaymentDetails2
    {
    }
}

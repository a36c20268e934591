/*
 * Lists two authentication modes, Pin and Biometric, in that order.
 */
namespace App.Claims
{
    public enum AuthMode
    {
        Pin,
        Biometric,
    }
}

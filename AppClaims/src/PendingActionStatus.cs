/*
 * Two-value status that a pending account action records.
 */
namespace App.Claims
{
    public enum PendingActionStatus
    {
        Authenticating,
        ActionStarted,
    }
}

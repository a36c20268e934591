/*
 * Outcome of a retried operation: it succeeded, failed or was cancelled.
 */
namespace App.Claims
{
    public enum RetryOutcome
    {
        Succeeded,
        Failed,
        Cancelled,
    }
}

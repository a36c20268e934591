/*
 * Outcome of handling a callback: success, cancellation or failure.
 */
namespace App.Claims
{
    public enum CallbackResult
    {
        Success = 0,
        Cancelled = 1,
        Failure = 2,
    }
}

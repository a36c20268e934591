/*
 * Outcome of processing a queue: completed, pending or failed; Completed is zero.
 */
namespace App.Claims
{
    public enum ProcessResult
    {
        Completed,
        Pending,
        Failed,
    }
}

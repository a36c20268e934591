namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Result of processing the queue.
    /// </summary>
    public enum QueueResult
    {
        /// <summary>
        /// Queued is 0, so a default QueueResult reads as Queued.
        /// </summary>
        Queued,
        Duplicate,
        Rejected,
    }
}

namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// State of a job.
    /// </summary>
    internal enum JobState
    {
        /// <summary>
        /// Pending is 0, the default value of an uninitialized JobState field.
        /// </summary>
        Pending,
        Running,
        Succeeded,
        Failed,
    }
}

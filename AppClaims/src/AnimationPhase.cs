namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Phase of an animation.
    /// </summary>
    public enum AnimationPhase
    {
        /// <summary>
        /// Values run from 0 in declaration order, so reordering changes every number.
        /// </summary>
        NotStarted,
        Starting,
        Running,
        Stopping,
        Finished,
    }
}

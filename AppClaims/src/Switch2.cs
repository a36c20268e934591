namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Switch state.
    /// </summary>
    public enum Switch2
    {
        /// <summary>
        /// Off is 0 and On is 1, matching false and true numerically.
        /// </summary>
        Off,
        On,
    }
}

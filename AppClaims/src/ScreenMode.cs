namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Mode of a screen.
    /// </summary>
    internal enum ScreenMode
    {
        /// <summary>
        /// Idle is 0, the value a new ScreenMode field starts with.
        /// </summary>
        Idle,
        Loading,
        Failed,
    }
}

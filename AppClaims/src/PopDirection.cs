namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Direction of a pop animation.
    /// </summary>
    public enum PopDirection
    {
        /// <summary>
        /// Up is 0, so an unset PopDirection reads as Up.
        /// </summary>
        Up,
        Down,
    }
}

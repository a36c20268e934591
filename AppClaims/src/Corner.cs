namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Corner of a view.
    /// </summary>
    public enum Corner
    {
        /// <summary>
        /// Values are implicit, 0 to 3, so inserting a member renumbers those after it.
        /// </summary>
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight,
    }
}

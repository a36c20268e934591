namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Edge of a view.
    /// </summary>
    public enum Edge
    {
        /// <summary>
        /// Values run 0 to 3 clockwise from Top, so order fixes each number.
        /// </summary>
        Top,
        Right,
        Bottom,
        Left,
    }
}

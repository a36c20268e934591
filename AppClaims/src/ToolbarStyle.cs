namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Style of the toolbar.
    /// </summary>
    public enum ToolbarStyle
    {
        /// <summary>
        /// Light is 0, so an unset ToolbarStyle reads as Light.
        /// </summary>
        Light,
        Dark,
    }
}

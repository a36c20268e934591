namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Size of a panel.
    /// </summary>
    public enum PanelSize
    {
        /// <summary>
        /// Small is 0, and sizes ascend in declaration order up to Large.
        /// </summary>
        Small,
        Medium,
        Large,
    }
}

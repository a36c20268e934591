namespace App.Claims
{
    /// <summary>
    /// Spacing of a view; Compact is the default.
    /// </summary>
    public enum ViewDensity
    {
        Compact,
        Regular,
        Spacious,
        Normal = Compact,
        Floating = Regular,
        Docked = Spacious,
    }
}

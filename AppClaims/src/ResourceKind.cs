namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Kind of resource.
    /// </summary>
    internal enum ResourceKind
    {
        /// <summary>
        /// Icon is 1, so 0 is a value that no member names.
        /// </summary>
        Icon = 1,
    }
}

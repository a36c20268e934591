/*
 * Five priorities from Lowest (0) to Highest (4), with Normal at 2.
 */
namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Priority.
    /// </summary>
    public enum Priority
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest,
    }
}

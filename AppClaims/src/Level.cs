/*
 * Three-step scale whose members take implicit values 0, 1 and 2.
 */
namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Level.
    /// </summary>
    public enum Level
    {
        Low,
        Medium,
        High,
    }
}

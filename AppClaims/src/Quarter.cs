/*
 * Four quarters from First to Fourth, with implicit values 0 to 3.
 */
namespace App.Claims
{
#pragma warning disable SA1602 // Enumeration items should be documented
    /// <summary>
    /// Quarter.
    /// </summary>
    public enum Quarter
    {
        First,
        Second,
        Third,
        Fourth,
    }
}

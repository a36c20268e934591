/*
 * Holds the value that marks a cancelled browser session.
 */
namespace App.Claims
{
    public static class NativeBrowser
    {
        public const string CancelledValue = "cancelled";
    }
}

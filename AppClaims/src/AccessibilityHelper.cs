namespace App.Claims
{
    /// <summary>
    /// Pieces for the texts screen readers speak.
    /// </summary>
    internal static class AccessibilityHelper
    {
        public const string Comma = ", ";

        public const string FullStop = ". ";

        public static string GetResourceString(int resourceId) => Android.App.Application.Context.GetString(resourceId);
    }
}

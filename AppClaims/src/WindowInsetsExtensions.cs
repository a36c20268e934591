/*
 * Reads bottom and top pixel insets for the keyboard and the system bars from WindowInsetsCompat,
 * returning 0 when the insets object is null.
 */
using AndroidX.Core.Graphics;
using AndroidX.Core.View;

namespace App.Claims
{
    public static class WindowInsetsExtensions
    {
        public static int GetImeBottomInset(this WindowInsetsCompat windowInsets)
        {
            // The Ime insets give the on-screen keyboard's height at the bottom, or 0 while it is
            // hidden.
            var imeInsets = windowInsets?.GetInsets(WindowInsetsCompat.Type.Ime());

            return imeInsets?.Bottom ?? default;
        }

        public static int GetSystemBarsBottomInset(this WindowInsetsCompat windowInsets)
        {
            Insets navigationBarInsets = windowInsets?.GetInsets(WindowInsetsCompat.Type.SystemBars());

            return navigationBarInsets?.Bottom ?? default;
        }

        public static int GetSystemBarsTopInset(this WindowInsetsCompat windowInsets)
        {
            Insets statusBarInsets = windowInsets?.GetInsets(WindowInsetsCompat.Type.SystemBars());

            return statusBarInsets?.Top ?? default;
        }
    }
}

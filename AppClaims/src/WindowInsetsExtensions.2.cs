using AndroidX.Core.Graphics;
using AndroidX.Core.View;

namespace App.Claims
{
    /// <summary>
    /// WindowInsets extension class.
    /// </summary>
    public static class WindowInsetsExtensions
    {
        /// <summary>
        /// Gets keyboard height.
        /// </summary>
        /// <returns>keyboard height.</returns>
        public static int GetImeBottomInset(this WindowInsetsCompat windowInsets)
        {
            // A null inset object yields 0, so callers can pass insets before the window has any.
            Insets insets = windowInsets?.GetInsets(WindowInsetsCompat.Type.Ime());

            return insets?.Bottom ?? default;
        }

        /// <summary>
        /// Gets System bar bottom inset height.
        /// </summary>
        /// <returns>System bar bottom inset height.</returns>
        public static int GetSystemBarsBottomInset(this WindowInsetsCompat windowInsets)
        {
            // Covers status and navigation bars together; the bottom side is the navigation bar
            // height where it sits below.
            Insets insets = windowInsets?.GetInsets(WindowInsetsCompat.Type.SystemBars());

            return insets?.Bottom ?? default;
        }

        /// <summary>
        /// Gets System bar top inset height.
        /// </summary>
        /// <returns>System bar top inset height.</returns>
        public static int GetSystemBarsTopInset(this WindowInsetsCompat windowInsets)
        {
            Insets insets = windowInsets?.GetInsets(WindowInsetsCompat.Type.SystemBars());

            return insets?.Top ?? default;
        }
    }
}

namespace App.Claims
{
    using Google.Android.Material.AppBar;

    /// <summary>
    /// Extension methods for <see cref="AppBarLayout"/> class.
    /// </summary>
    public static class AppBarExtensions
    {
        /// <summary>
        /// Is collapsed.
        /// </summary>
        /// <param name="instance">App bar layout.</param>
        /// <returns>Return bool value.</returns>
        public static bool IsCollapsed(this AppBarLayout instance)
        {
            // Check for collapsing.
            int offset = instance.Height - instance.Bottom;
            // Height minus Bottom is zero only when the bar's bottom edge equals its height, i.e.
            // its top sits at 0. For example, Height 200 and Bottom 200 gives 0 and returns false.
            if (offset != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}

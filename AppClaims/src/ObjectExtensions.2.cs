namespace App.Claims
{
    /// <summary>
    /// Object extensions.
    /// </summary>
    internal static class ObjectExtensions
    {
        /// <summary>
        /// An object extension method that returns the empty display image when '@this' is not null.
        /// </summary>
        /// <param name="this">The @this to act on.</param>
        /// <param name="isNullOrEmpty">(Optional) True if is null or empty, false if not.</param>
        /// <returns>
        /// The empty display image address, or null if '@this' is null.
        /// </returns>
        public static string GetNullMessage(this object @this, bool isNullOrEmpty = true)
        {
            // The flag is ignored; only the null check decides the result.
            return @this != null ? "https://cdn.example/s1/wvbt/assets/images/empty_display_image.png" : null;
        }
    }
}

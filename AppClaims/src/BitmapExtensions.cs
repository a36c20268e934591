namespace App.Claims
{
    using Android.Graphics;

    /// <summary>
    /// Extension for bitmaps.
    /// </summary>
    public static class BitmapExtensions
    {
        /// <summary>
        /// Add's padding to an existing bitmap.
        /// </summary>
        /// <param name="source"> Bitmap to add padding to.</param>
        /// <param name="padding"> Padding size.</param>
        /// <param name="paddingColor"> Padding colour.</param>
        /// <returns>Bitmap with added padding.</returns>
        public static Bitmap AddColoredPadding(this Bitmap source, int padding, Android.Graphics.Color paddingColor)
        {
            try
            {
                // The output is padding pixels larger on each side. For example, a 100x50 source
                // with padding 8 gives 116x66 in the same config.
                var destinationBitmap = Bitmap.CreateBitmap(source.Width + padding * 2, source.Height + padding * 2, source.GetConfig());
                var canvas = new Canvas(destinationBitmap);
                // The whole canvas is filled first, so only the border stays in paddingColor once
                // the source is drawn at (padding, padding).
                canvas.DrawColor(paddingColor);
                canvas.DrawBitmap(source, padding, padding, null);
                return destinationBitmap;
            }
            finally
            {
                // The source is always recycled, even if creation throws, so callers must not use
                // the source bitmap after this call.
                source.Recycle();
            }
        }
    }
}

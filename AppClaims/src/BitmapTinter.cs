/*
 * Outlines a bitmap by stamping solid-colour copies of it around the edges and drawing the
 * original over them.
 */
using Android.Graphics;

namespace App.Claims
{
    internal static class BitmapTinter
    {
        public static Bitmap AddOutline(Bitmap source, int width, Color color)
        {
            // Each side grows by width: a 100x50 source with width 3 gives a 106x56 result.
            var result = Bitmap.CreateBitmap(source.Width + (2 * width), source.Height + (2 * width), Bitmap.Config.Argb8888);
            var canvas = new Canvas(result);
            var outlinePaint = new Paint();
            outlinePaint.SetColorFilter(new PorterDuffColorFilter(color, PorterDuff.Mode.SrcIn));
            // Nine SrcIn-tinted copies go at offsets 0, width and 2*width on each axis; the
            // original, drawn last at the centre, covers all of them except their rim.
            for (var x = 0; x <= 2 * width; x += width)
            {
                for (var y = 0; y <= 2 * width; y += width)
                {
                    canvas.DrawBitmap(source, x, y, outlinePaint);
                }
            }

            canvas.DrawBitmap(source, width, width, null);
            return result;
        }
    }
}

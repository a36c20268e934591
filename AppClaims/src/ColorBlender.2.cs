using Android.Graphics;

namespace App.Claims
{
    /// <summary>
    /// Color blender
    /// </summary>
    public class ColorBlender
    {
        /// <summary>
        /// Blend colors
        /// </summary>
        /// <param name="color1">A color int</param>
        /// <param name="color2">A color int</param>
        /// <param name="factor">A value ranging from 0 to 1</param>
        /// <returns>A color that blends the first two colors by the given ratio.</returns>
        public static Color BlendColors(int color1, int color2, float factor)
        {
            // Alpha is always 255, so any alpha in either input is dropped and the result is
            // opaque.
            const int alpha = 0xff;
            var components = new int[3];

            for (var i = 0; i < components.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        components[i] = Blend(Color.GetRedComponent(color1), Color.GetRedComponent(color2), factor);
                        break;
                    case 1:
                        components[i] = Blend(Color.GetGreenComponent(color1), Color.GetGreenComponent(color2), factor);
                        break;
                    case 2:
                        components[i] = Blend(Color.GetBlueComponent(color1), Color.GetBlueComponent(color2), factor);
                        break;
                }
            }

            // A factor outside 0 to 1 can push a channel below 0 or above 255 before it reaches
            // Color.Argb.
            return Color.Argb(alpha, components[0], components[1], components[2]);
        }

        /// <summary>
        /// Blend components.
        /// </summary>
        /// <param name="d1">A primary factor.</param>
        /// <param name="d2">A secondary factor.</param>
        /// <param name="ratio">A ratio factor.</param>
        /// <returns>A blended component.</returns>
        private static int Blend(float d1, float d2, float ratio)
        {
            // Linear mix: factor weights d1, the rest d2. Example: d1=200, d2=100, ratio 0.25
            // gives 50+75=125. Math.Round on a float widens to double and rounds halves to even,
            // so 127.5 becomes 128 and 126.5 becomes 126.
            return (int)System.Math.Round(d1 * ratio + d2 * (1-ratio));
        }
    }

}

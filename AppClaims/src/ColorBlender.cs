/*
 * Mixes two packed colors channel by channel, weighting the first by ratio and the second by one
 * minus ratio, and returns an opaque color.
 */
using System;
using Android.Graphics;

namespace App.Claims
{
    public class ColorBlender
    {
        public static Android.Graphics.Color Blend(int color1, int color2, float ratio)
        {
            int[] components = new int[3];
            components[0] = ColorBlender.BlendComponent(Android.Graphics.Color.GetRedComponent(color1), Android.Graphics.Color.GetRedComponent(color2), ratio);
            components[1] = ColorBlender.BlendComponent(Android.Graphics.Color.GetGreenComponent(color1), Android.Graphics.Color.GetGreenComponent(color2), ratio);
            components[2] = ColorBlender.BlendComponent(Android.Graphics.Color.GetBlueComponent(color1), Android.Graphics.Color.GetBlueComponent(color2), ratio);
            // Alpha is fixed at 255, so any transparency in either input is dropped.
            return Android.Graphics.Color.Argb(255, components[0], components[1], components[2]);
        }

        private static int BlendComponent(float value1, float value2, float ratio)
        {
            // Example: value1 200, value2 100, ratio 0.25 gives 50 + 75 = 125; Math.Round rounds
            // midpoints to even, so 126.5 becomes 126.
            return (Convert.ToInt32(global::System.Math.Round((double)(((value1 * ratio) + ((value2 * (1 - ratio))))))));
        }
    }
}

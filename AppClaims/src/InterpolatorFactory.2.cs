/*
 * Turns an integer code into a new time interpolator for animations. Each call allocates a fresh
 * instance, so no interpolator object is shared between callers.
 */
using Android.Animation;
using Android.Views.Animations;
using AndroidX.Interpolator.View.Animation;

namespace App.Claims
{
    // <summary>
    // Interpolator factory.
    // </summary>
    internal sealed class InterpolatorFactory
    {
        // <summary>
        // based on valueOf argument returns its corresponding interpolator
        // </summary>
        // <returns>The interpolator.</returns>
        // <param name="value">Value.</param>
        public static ITimeInterpolator Create(int value)
        {
            // Codes 0 through 10 each pick one interpolator, built with its default settings. Code
            // 8 and any code outside that range both give a linear interpolator, so -1 or 11
            // yields the same linear timing as 8.
            switch (value)
            {
                case 0:
                    return new AccelerateDecelerateInterpolator();
                case 1:
                    return new AccelerateInterpolator();
                case 2:
                    return new AnticipateInterpolator();
                case 3:
                    return new AnticipateOvershootInterpolator();
                case 4:
                    return new BounceInterpolator();
                case 5:
                    return new DecelerateInterpolator();
                case 6:
                    return new FastOutLinearInInterpolator();
                case 7:
                    return new FastOutSlowInInterpolator();
                case 8:
                    return new LinearInterpolator();
                case 9:
                    return new LinearOutSlowInInterpolator();
                case 10:
                    return new OvershootInterpolator();
                default:
                    return new LinearInterpolator();
            }
        }
    }
}

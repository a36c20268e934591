/*
 * Maps an integer index to a newly created Android time interpolator, one per call, so code can
 * pick an animation curve by number.
 */
using Android.Animation;
using Android.Views.Animations;
using AndroidX.Interpolator.View.Animation;

namespace App.Claims
{
    internal sealed class InterpolatorFactory
    {
        /// <summary>
        /// Creates the interpolator for the given index.
        /// </summary>
        /// <param name="index"> The interpolator index.</param>
        /// <returns>The interpolator; a linear one for an unknown index.</returns>
        public static ITimeInterpolator CreateInterpolator(int index)
        {
            // Indices 0 to 10 each select a curve with default parameters; index 8 and every other
            // value, such as -1 or 11, give a linear interpolator.
            switch (index)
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
                    // Indices 6, 7 and 9 use the AndroidX curve classes rather than framework
                    // classes.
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

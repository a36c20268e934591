namespace App.Claims
{
    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using AndroidX.Core.Content;

    /// <summary>
    /// Extension methods for <see cref="Context"/> class.
    /// </summary>
    public static partial class DisplayExtensions
    {
        /// <summary>
        /// Get color from argb code.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <param name="colorResource">Color resource.</param>
        /// <returns>Indicates a Color.</returns>
        public static Android.Graphics.Color GetColor(this Context context, int colorResource)
        {
            // ContextCompat resolves the colour for the context's theme and returns packed ARGB,
            // which is wrapped here as a Color.
            return new Android.Graphics.Color(ContextCompat.GetColor(context, colorResource));
        }

        /// <summary>
        /// Get device width and height.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>Indicates a point.</returns>
        public static Point GetActivityScreenSize(this Activity context)
        {
            // Above Q, the window metrics API is used; older versions, or null metrics, fall
            // through to the display size.
            if (Build.VERSION.SdkInt > BuildVersionCodes.Q)
            {
                var bounds = context.WindowManager?.CurrentWindowMetrics.Bounds;
                if (bounds != null)
                {
                    return new Point(bounds.Width(), bounds.Height());
                }
            }

            var size = new Point();
            // If the WindowManager or display is null, this returns (0,0).
            context.WindowManager?.DefaultDisplay?.GetSize(size);
            return size;
        }

        /// <summary>
        /// Get device dimemsions.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>Indicates a point.</returns>
        public static Point GetContextScreenSize(this Context context)
        {
            // A null context falls back to the application context, which has no activity window.
            context ??= Application.Context;
            // The system service is cast through JavaCast, because the returned Java object is not
            // directly an IWindowManager.
            var windowManager = context.GetSystemService(Context.WindowService)?.JavaCast<IWindowManager>();

            if (Build.VERSION.SdkInt > BuildVersionCodes.Q)
            {
                var dimension = windowManager?.CurrentWindowMetrics;

                if (dimension != null)
                {
                    return new Point(dimension.Bounds.Width(), dimension.Bounds.Height());
                }
            }

            var size = new Point();
            // If the service or display is unavailable, this returns (0,0).
            windowManager?.DefaultDisplay?.GetSize(size);
            return size;
        }
    }
}

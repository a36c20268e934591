// Stand-in for further members of Android's Graphics, OS, Content and Views types that the app's
// spinner and circle views call; plain, nothing drawn, state kept in memory.
namespace Android.Graphics
{
    public partial class RectF
    {
        public void Set(RectF src) => Set(src.Left, src.Top, src.Right, src.Bottom);
    }

    public partial class SweepGradient : Shader
    {
        /// <summary>
        /// Keeps none of its arguments, unlike Android's gradient shader, so nothing is painted
        /// from it.
        /// </summary>
        public SweepGradient(float cx, float cy, int[] colors, float[] positions) { }
    }
}

namespace Android.OS
{
    public partial class Handler
    {
        public bool SendEmptyMessageDelayed(int what, long delayMillis) => SendMessageDelayed(new Message { What = what }, delayMillis);
    }
}

namespace Android.Content
{
    public partial class Context
    {
        public Android.OS.Looper MainLooper => Android.OS.Looper.MainLooper;
    }
}

namespace Android.Views
{
    public enum LayerType
    {
        None = 0,
        Software = 1,
        Hardware = 2,
    }

    public partial class View
    {
        public bool IsInEditMode => false;

        public LayerType LayerType { get; private set; }

        public void SetLayerType(LayerType layerType, Android.Graphics.Paint paint) => LayerType = layerType;

        public Android.Views.Animations.Animation Animation { get; private set; }
    }

    public partial class WindowManagerLayoutParams
    {
        public void CopyFrom(WindowManagerLayoutParams o)
        {
            Width = o.Width; Height = o.Height; Flags = o.Flags; Gravity = o.Gravity; DimAmount = o.DimAmount;
            ScreenBrightness = o.ScreenBrightness; SoftInputMode = o.SoftInputMode; WindowAnimations = o.WindowAnimations;
        }
    }
}

namespace Android.App
{
    public partial class Dialog
    {
        /// <summary>
        /// Always true; Android throws when this is called after content is added.
        /// </summary>
        public bool RequestWindowFeature(int featureId) => true;
    }

    public partial class AlertDialog
    {
        public Android.Views.View CustomTitleView { get; private set; }

        public void SetCustomTitle(Android.Views.View customTitleView) => CustomTitleView = customTitleView;
    }
}

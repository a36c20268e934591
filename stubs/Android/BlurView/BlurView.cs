// Stand-in for Com.EightbitLab.BlurViewBinding (BlurView): a frame that would blur what lies under it; it keeps
// the root it blurs and the radius, nothing is drawn.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.EightbitLab.BlurViewBinding
{
    public interface IBlurAlgorithm : IJavaObject
    {
    }

    public interface IBlurViewFacade : IJavaObject
    {
        IBlurViewFacade SetBlurRadius(float radius);
    }

    public sealed partial class RenderEffectBlur : Java.Lang.Object, IBlurAlgorithm
    {
    }

    public sealed partial class RenderScriptBlur : Java.Lang.Object, IBlurAlgorithm
    {
        public RenderScriptBlur(Context context) { }
    }

    [Register("eightbitlab/com/blurview/BlurView", DoNotGenerateAcw = true)]
    public partial class BlurView : FrameLayout, IBlurViewFacade
    {
        public BlurView(Context context) : base(context) { }
        public BlurView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected BlurView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public ViewGroup BlurRoot { get; private set; }

        public IBlurAlgorithm BlurAlgorithm { get; private set; }

        public float BlurRadius { get; private set; }

        /// <summary>
        /// Only records the root and algorithm; unlike BlurView, no blur controller is set up, so
        /// nothing behind the view is ever blurred.
        /// </summary>
        public IBlurViewFacade SetupWith(ViewGroup rootView, IBlurAlgorithm algorithm)
        {
            this.BlurRoot = rootView;
            this.BlurAlgorithm = algorithm;
            return this;
        }

        public IBlurViewFacade SetBlurRadius(float radius)
        {
            this.BlurRadius = radius;
            return this;
        }
    }
}

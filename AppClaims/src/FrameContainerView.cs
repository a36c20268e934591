/*
 * A FrameLayout subclass with no behaviour of its own; each constructor only forwards to the
 * matching base constructor. The IntPtr and JniHandleOwnership constructor lets the runtime wrap
 * an existing Java instance. The others follow the standard Android view signatures, so the view
 * can be built in code or inflated from layout XML.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.Lang;

namespace App.Claims
{
    public class FrameContainerView : FrameLayout
    {
        public FrameContainerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public FrameContainerView(Context? context)
            : base(context)
        {
        }

        public FrameContainerView(Context? context, IAttributeSet? attrs)
            : base(context, attrs)
        {
        }

        public FrameContainerView(Context? context, IAttributeSet? attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public FrameContainerView(Context? context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }
    }
}

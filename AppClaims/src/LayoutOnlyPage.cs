/*
 * Shows a fixed empty-state layout with no logic of its own, selected through the LayoutId
 * override.
 */
using System;

namespace App.Claims
{
    public class LayoutOnlyPage : BaseLayoutFragment
    {
        public LayoutOnlyPage()
        {
        }

        public LayoutOnlyPage(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        protected override int LayoutId => Resource.Layout.empty_state_layout_view;
    }
}

/*
 * Supplies the fragment_intro_video_hldm layout to BaseLayoutFragment through LayoutId, with no
 * state or logic of its own.
 */
using System;
using Android.Runtime;
using Bravavel.Mobile;
using Bravavel.Mobile.Model.Resource;

namespace App.Claims
{
    public class PlaceholderFragment : BaseLayoutFragment
    {
        public PlaceholderFragment() { }
        public PlaceholderFragment(IntPtr javaReference, JniHandleOwnership jniHandle) : base(javaReference, jniHandle) { }

        protected override int LayoutId => Resource.Layout.fragment_intro_video_hldm;
    }
}

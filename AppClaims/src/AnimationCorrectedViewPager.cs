/*
 * A ViewPager that settles its drawables after each scroll callback. The Register attribute gives
 * the class a fixed Java name, so layout XML can refer to it directly.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.ViewPager.Widget;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/AnimationCorrectedViewPager")]
    public class AnimationCorrectedViewPager : ViewPager
    {
        public AnimationCorrectedViewPager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public AnimationCorrectedViewPager(Context context)
            : base(context)
        {
        }

        public AnimationCorrectedViewPager(Context context, IAttributeSet attributeSet)
            : base(context, attributeSet)
        {
        }

        protected override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);

            // Runs after the base scroll handling on every step and ends any drawable state
            // transition at its final frame instead of animating it.
            JumpDrawablesToCurrentState();
        }
    }
}

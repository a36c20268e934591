/*
 * Pager that, after every page-scroll callback, snaps its drawables to their current state, so
 * state-change animations don't play out while a swipe is under way.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace App.Claims
{
    [Register("bravavel/mobile/mybupa/droid/controls/AnimationCorrectedViewPager")]
    public class AnimationCorrectedViewPager : AndroidX.ViewPager.Widget.ViewPager
    {
        public AnimationCorrectedViewPager(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        public AnimationCorrectedViewPager(Context context) : base(context)
        {
        }
        public AnimationCorrectedViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
        protected override void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
            base.OnPageScrolled(position, positionOffset, positionOffsetPixels);
            // Runs after the base call so the pager's own scroll handling happens first.
            this.JumpDrawablesToCurrentState();
        }
    }
}

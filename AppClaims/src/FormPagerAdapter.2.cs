/*
 * Supplies form pages to a ViewPager by asking an IFragmentPageSource for the page count, each
 * page's fragment and each page's view model. The source is held weakly, so the adapter does not
 * keep the hosting activity alive. Once the source is gone, Count returns 0 and GetItem returns
 * null.
 */
using System;
using AndroidX.Fragment.App;

namespace App.Claims
{
    public class FormPagerAdapter : FragmentPagerAdapter
    {
        private readonly WeakReference<IFragmentPageSource> pageSourceWeakReference;

        public FormPagerAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
        public FormPagerAdapter(FragmentManager fragmentManager, IFragmentPageSource claimPageSource) : base(fragmentManager)
        {
            this.pageSourceWeakReference = new WeakReference<IFragmentPageSource>(claimPageSource);
        }

        public override int Count
        {
            get
            {
                if (!this.pageSourceWeakReference.TryGetTarget(out var pageSource))
                {
                    return 0;
                }
                return pageSource.Count;
            }
        }

        public override Java.Lang.Object InstantiateItem(Android.Views.ViewGroup container, int position)
        {
            var item = base.InstantiateItem(container, position);
            // Only a PageHolder with no view model gets one from the source, so a fragment that
            // already holds a view model keeps it.
            if (item is PageHolder fragment && fragment.ViewModel == null)
            {
                if (this.pageSourceWeakReference.TryGetTarget(out var pageSource))
                {
                    fragment.ViewModel = pageSource.ViewModelForPage(position);
                }
            }

            return item;
        }

        public override Fragment GetItem(int position)
        {
            if (!this.pageSourceWeakReference.TryGetTarget(out var pageSource))
            {
                return null;
            }

            // Out-of-range positions are clamped to the valid range, so -1 builds page 0, and with
            // Count 3, position 5 builds page 2.
            if (position < 0)
            {
                return pageSource.Build(0);
            }

            if (position >= this.Count)
            {
                return pageSource.Build(this.Count - 1);
            }

            return pageSource.Build(position);
        }
    }
}

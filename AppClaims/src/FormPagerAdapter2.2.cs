using AndroidX.Fragment.App;
using System;

using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Claims
{
    /// <summary>
    /// A page adapter for the paged form.
    /// </summary>
    public class FormPagerAdapter2 : FragmentStatePagerAdapter
    {
        /// <summary>
        /// The main view.
        /// </summary>
        private readonly WeakReference<IFragmentPager> mainView;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormPagerAdapter2"/> class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        /// <param name="mainView">The main view.</param>
        public FormPagerAdapter2(FragmentManager manager, IFragmentPager mainView)
            : base(manager)
        {
            // Holding the owner weakly keeps the adapter from keeping the owning fragment alive.
            this.mainView = new WeakReference<IFragmentPager>(mainView);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FormPagerAdapter2"/> class.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="transfer">The transfer.</param>
        public FormPagerAdapter2(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Gets the number pages.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public override int Count =>
                    this.mainView.TryGetTarget(out var ownerFragment) ? ownerFragment.Count : 0;

        /// <summary>
        /// Gets the item.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>A fragment.</returns>
        public override Fragment GetItem(int position)
        {
            if (!this.mainView.TryGetTarget(out var ownerFragment))
            {
                // Returns null when the owner is gone, so callers must handle a missing page.
                return null;
            }
            else if (position < 0)
            {
                // Out-of-range positions are clamped: negatives build page 0 and, with Count 3,
                // position 5 builds page 2.
                return ownerFragment.Build(0);
            }
            else if (position < this.Count)
            {
                return ownerFragment.Build(position);
            }

            return ownerFragment.Build(this.Count - 1);
        }
    }
}

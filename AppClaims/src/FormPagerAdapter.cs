using System;
using Android.Runtime;
using AndroidX.Fragment.App;

namespace App.Claims
{
    /// <summary>
    /// Provides the form pager with a data source from the container.
    /// </summary>
    public class FormPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Weak reference so the adapter does not keep the activity alive. Once the activity is
        /// collected, Count gives 0 and GetItem gives null.
        /// </summary>
        readonly WeakReference<IFragmentPager> _pagerAdapter;

        public FormPagerAdapter(IntPtr handle, JniHandleOwnership transfer) 
            : base(handle, transfer)
        { }

        public FormPagerAdapter(FragmentManager fragmentManager, IFragmentPager container)
            : base(fragmentManager)
        => _pagerAdapter = new(container);

        /// <summary>
        /// Instantiates the item at the specified index.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="position">The position.</param>
        /// <returns>An item</returns>
        public override Java.Lang.Object InstantiateItem(Android.Views.ViewGroup container, int position)
        {
            Java.Lang.Object item = base.InstantiateItem(container, position);

            // The view model is bound only when the item is a ViewModelHolderFragment that has
            // none yet. A fragment kept from an earlier pass keeps its current view model.
            switch ((item, item as ViewModelHolderFragment))
            {
                case ({}, { BoundViewModel: null } fragment):
                    switch (_pagerAdapter.TryGetTarget(out IFragmentPager pager))
                    {
                        case true:
                            fragment.BoundViewModel ??= pager.ViewModelForPage(position);
                            break;
                    }

                    break;
            }

            return item;
        }

        /// <summary>
        /// Gets the <see cref="Fragment"/> for the page at the given position.
        /// </summary>
        /// <param name="position">The page position.</param>
        /// <returns>The fragment for the page.</returns>
        public override Fragment GetItem(int position)
        {
            switch (_pagerAdapter.TryGetTarget(out IFragmentPager pager))
            {
                default: return null;

                case true:
                    switch (position)
                    {
                        // Positions outside the range are clamped. For example, with Count 3,
                        // position -1 builds page 0 and position 5 builds page 2.
                        case < 0:
                            return pager.Build(0);
                        case var _ when position >= Count:
                            return pager.Build(Count - 1);
                        default:
                            return pager.Build(position);
                    }
            }
        }

        /// <summary>
        /// Gets the number of forms in the page.
        /// </summary>
        public override int Count
        {
            get
            {
                switch (_pagerAdapter.TryGetTarget(out IFragmentPager pager))
                {
                    default:
                        return 0;
                    case true:
                        return pager.Count;
                }
            }
        }
    }
}

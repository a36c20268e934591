/*
 * Page adapter for the provider screen: a map page and, for members, a list page, with titles read
 * from string resources. Before creating a page fragment it looks for an existing fragment of the
 * same type in the fragment manager, held only through a weak reference, and reuses it.
 */
using Android.Content;
using Android.Runtime;
using AndroidX.Fragment.App;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Claims
{
    public class ProviderPagerAdapter2 : AndroidX.Fragment.App.FragmentPagerAdapter
    {
        /// <summary>
        /// Weak so the adapter does not keep the manager alive; if it has been collected,
        /// FindFragment returns null and fresh fragments are created.
        /// </summary>
        private readonly global::System.WeakReference<AndroidX.Fragment.App.FragmentManager> fragmentManager;

        private readonly global::System.Collections.Generic.List<string> titles;

        private readonly bool isOshcMember;

        public ProviderPagerAdapter2(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Behaviour 1 is the AndroidX resume-only-current-fragment mode, so only the visible page
        /// is resumed.
        /// </summary>
        public ProviderPagerAdapter2(global::AndroidX.Fragment.App.FragmentManager manager, global::Android.Content.Context context, bool isOshcMember) : base(manager, 1)
        {
            fragmentManager = new global::System.WeakReference<global::AndroidX.Fragment.App.FragmentManager>(manager);
            // Titles are in page order: index 0 for the map page, 1 for the list page.
            titles = new global::System.Collections.Generic.List<string>
            {
                GetText(context, 2131953321),
                GetText(context, 2131953664)
            };
            this.isOshcMember = isOshcMember;
        }

        ~ProviderPagerAdapter2()
        {
            this.Dispose(false);
        }

        public override int Count
        {
            get
            {
                // Non-members get only the map page, so position 1 and the second title are never
                // requested.
                if (!isOshcMember)
                {
                    return 1;
                }
                return 2;
            }
        }

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // Any position other than 0 yields the list page.
            if (position == 0)
            {
                return this.GetOrCreateFragment<PracticeMapFragment>();
            }
            return this.GetOrCreateFragment<PracticeListFragment>();
        }

        private AndroidX.Fragment.App.Fragment GetOrCreateFragment<T>()
        {
            // Reuses a fragment the manager already holds, e.g. one it restored after recreation,
            // so a duplicate page is not created; matching is on the exact runtime type.
            AndroidX.Fragment.App.Fragment fragment = this.FindFragment<T>();
            if (fragment != null)
            {
                return fragment;
            }
            if (typeof(T) == typeof(PracticeMapFragment))
            {
                return new PracticeMapFragment();
            }
            return new PracticeListFragment();
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // Indexes the two-entry list directly, so positions above 1 throw.
            return new Java.Lang.String(titles[position]);
        }

        private AndroidX.Fragment.App.Fragment FindFragment<T>()
        {
            AndroidX.Fragment.App.FragmentManager target;
            if (!fragmentManager.TryGetTarget(out target))
            {
                return null;
            }
            System.Collections.Generic.IList<AndroidX.Fragment.App.Fragment> fragments = target.Fragments;
            return System.Linq.Enumerable.FirstOrDefault(fragments, fragment => fragment.GetType() == typeof(T));
        }

        private string GetText(global::Android.Content.Context context, int resourceId)
        {
            return context.GetString(resourceId);
        }
    }
}

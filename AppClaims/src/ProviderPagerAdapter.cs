/*
 * Supplies the provider detail pager with its pages. Position 0 is a PracticeDetailFragment and
 * position 1 a MedicalCertificateFragment; the second page exists only for OSHC members, because
 * Count is 2 for them and 1 otherwise. Before creating a page, the adapter reuses a fragment of
 * exactly that type if the fragment manager already holds one. Page titles are loaded from string
 * resources at construction and looked up by position.
 */
using AndroidX.Fragment.App;
using System.Collections.Generic;
using System.Linq;
using AndroidX.ViewPager.Widget;
using FragmentPagerAdapter = AndroidX.Fragment.App.FragmentPagerAdapter;
using Fragment = AndroidX.Fragment.App.Fragment;
using Java.Lang;
using String = System.String;
using System;

namespace App.Claims
{
    public class ProviderPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Weak, so the adapter does not keep the manager alive. Once the manager is collected, the
        /// lookup finds nothing and a new fragment is created.
        /// </summary>
        private readonly WeakReference<FragmentManager> fragmentManager;
        private readonly List<string> titles;
        private readonly bool isOshcMember;

        public ProviderPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// BehaviorResumeOnlyCurrentFragment means only the page on screen reaches the resumed
        /// state.
        /// </summary>
        public ProviderPagerAdapter(FragmentManager fragmentManager, Android.Content.Context context, bool isOshcMember)
            : base(fragmentManager, BehaviorResumeOnlyCurrentFragment)
        {
            this.fragmentManager = new WeakReference<FragmentManager>(fragmentManager);

            this.titles = new List<string>
            {
                this.GetFormattedString(context, Resource.String.findaprovider__list_detail),
                this.GetFormattedString(context, Resource.String.findaprovider__map_detail),
            };

            this.isOshcMember = isOshcMember;
        }

        ~ProviderPagerAdapter()
        {
            this.Dispose(false);
        }

        public override int Count => this.isOshcMember ? 2 : 1;

        public override Fragment GetItem(int position)
        {
            // Any position other than 0 yields the medical certificate page.
            return position == 0 ? this.GetFragment<PracticeDetailFragment>() : this.GetFragment<MedicalCertificateFragment>();
        }

        private Fragment GetFragment<T>()
            where T : Fragment
        {
            var fragment = this.GetExistingFragment<T>();
            if (fragment != null)
            {
                return fragment;
            }

            // The check compares exact types, so any T other than PracticeDetailFragment produces
            // a MedicalCertificateFragment.
            return typeof(T) == typeof(PracticeDetailFragment) ? new PracticeDetailFragment() : new MedicalCertificateFragment();
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(this.titles[position]);
        }

        private Fragment GetExistingFragment<T>()
            where T : Fragment
        {
            // GetType equality means a subclass of T does not match, and only the first fragment
            // of that type is returned.
            return this.fragmentManager.TryGetTarget(out var manager)
                ? manager.Fragments.FirstOrDefault(f => f.GetType() == typeof(T))
                : null;
        }

        private string GetFormattedString(Android.Content.Context context, int resId)
        {
            return context.GetString(resId);
        }
    }
}

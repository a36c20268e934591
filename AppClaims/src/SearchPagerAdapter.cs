/*
 * Supplies the two pages of the provider search pager: position 0 holds a ProviderSearchFragment
 * for the provider name and position 1 a ProviderNumberFragment for the provider number, both
 * taking their view models from one ProviderSearchViewModel2. GetItem builds new fragments, while
 * InstantiateItem also covers fragments the FragmentManager returns from earlier and fills in a
 * missing BoundViewModel that matches the position.
 */
using AndroidX.Fragment.App;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Claims
{
    public class SearchPagerAdapter : FragmentPagerAdapter
    {
        private readonly ProviderSearchViewModel2 searchViewModel;

        public override int Count => 2;

        public SearchPagerAdapter(FragmentManager fm, ProviderSearchViewModel2 mViewModel)
            : base(fm)
        {
            searchViewModel = mViewModel;
        }

        public SearchPagerAdapter(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override Fragment GetItem(int position)
        {
            // Any position of 0 or below gives the name page, and every other position gives the
            // number page.
            if (position <= 0)
            {
                return new ProviderSearchFragment(searchViewModel.ProviderName)
                {
                    RetainInstance = false
                };
            }
            return new ProviderNumberFragment(searchViewModel.ProviderNumber)
            {
                RetainInstance = false
            };
        }

        public override Object InstantiateItem(ViewGroup container, int position)
        {
            // The base class may return a fragment the FragmentManager restored instead of calling
            // GetItem, and such a fragment can lack its view model.
            Object result = base.InstantiateItem(container, position);
            ViewModelHolderFragment fragment = result as ViewModelHolderFragment;
            if (fragment != null)
            {
                // An existing BoundViewModel is kept; only an empty one is filled.
                if (fragment.BoundViewModel == null)
                {
                    MessengerViewModelBase boundViewModel;
                    // Matches GetItem's split, so position 1 gets ProviderNumber and position 0
                    // gets ProviderName.
                    if (position > 0)
                    {
                        boundViewModel = searchViewModel.ProviderNumber;
                    }
                    else
                    {
                        boundViewModel = searchViewModel.ProviderName;
                    }
                    fragment.BoundViewModel = boundViewModel;
                }
            }
            return result;
        }
    }
}

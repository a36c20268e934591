/*
 * Supplies a two-page pager: page 0 is a provider search fragment built on the given view model,
 * and page 1 is a plain fragment. Both fragments are created once in the constructor, and
 * CreateFragment returns those same instances.
 */
namespace App.Claims;

using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;

public class SearchPagerAdapter2 : FragmentStateAdapter
{
	private readonly ProviderSearchFragment3 providerSearchFragment;

	private readonly SimpleFragment simpleFragment;

	public SearchPagerAdapter2(FragmentActivity activity, ProviderSearchViewModel3 viewModel)
		: base(activity)
	{
		providerSearchFragment = new ProviderSearchFragment3(viewModel);
		simpleFragment = new SimpleFragment();
	}

	public SearchPagerAdapter2(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer)
		: base(javaReference, transfer)
	{
	}

	public override int ItemCount => 2;

	public override Fragment CreateFragment(int position)
	{
		if (position != 0)
		{
			return simpleFragment;
		}
		return providerSearchFragment;
	}
}

/*
 * Gives a two-page ViewPager2 its pages, which show the view model's provider name and provider
 * number. Both fragments are built once in the constructor, and CreateFragment hands back those
 * same instances instead of making new ones.
 */
namespace App.Claims;

public class HintPagerAdapter : AndroidX.ViewPager2.Adapter.FragmentStateAdapter
{
    private readonly ProviderDetailsFragment providerDetailsFragment;

    private readonly ProviderNumberFragment2 providerNumberFragment;

    public HintPagerAdapter(AndroidX.Fragment.App.FragmentActivity fa, ReferringProviderViewModel viewModel)
        : base(fa)
    {
        this.providerDetailsFragment = new ProviderDetailsFragment(
            viewModel.ProviderName);
        this.providerNumberFragment = new ProviderNumberFragment2(
            viewModel.ProviderNumber);
    }

    public HintPagerAdapter(global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Always two pages, and CreateFragment returns one of them for each position.
    /// </summary>
    public override int ItemCount => 2;

    public override AndroidX.Fragment.App.Fragment CreateFragment(int position)
    {
        // Position 0 is the details page; every other position, not only 1, gets the number page.
        if (position == 0)
        {
            return this.providerDetailsFragment;
        }
        else
        {
            return this.providerNumberFragment;
        }
    }
}

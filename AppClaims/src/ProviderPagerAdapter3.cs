using System;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;

namespace App.Claims;

/// <summary>
/// ProviderPagerAdapter3.
/// </summary>
public class ProviderPagerAdapter3 : FragmentStateAdapter
{
	/// <summary>
	/// Both pages are created once from the view model's values at construction and are not
	/// refreshed when those values change.
	/// </summary>
	private readonly ProviderDetailsFragment searchFragment;
	private readonly ProviderNumberFragment mapFragment;

	/// <summary>
	/// Initializes a new instance of the <see cref="ProviderPagerAdapter3"/> class.
	/// </summary>
	/// <param name="fragment">the fragment.</param>
	/// <param name="viewModel">the viewModel.</param>
	public ProviderPagerAdapter3(Fragment fragment, ProviderSearchViewModel2 viewModel)
	 : base(fragment.ChildFragmentManager, fragment.Lifecycle)
	{
		this.searchFragment = new ProviderDetailsFragment(viewModel.ProviderName);
		this.mapFragment = new ProviderNumberFragment(viewModel.ProviderNumber);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="ProviderPagerAdapter3"/> class.
	/// </summary>
	/// <param name="handle">the handle.</param>
	/// <param name="transfer">the transfer.</param>
	public ProviderPagerAdapter3(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		: base(handle, transfer)
	{
	}

	/// <inheritdoc />
	public override int ItemCount => 2;

	/// <inheritdoc />
	public override Fragment CreateFragment(int position)
	{
		// Position 0 is the details page; any other position gets the number page, matching
		// ItemCount of 2.
		return position == 0 ? this.searchFragment : this.mapFragment;
	}
}

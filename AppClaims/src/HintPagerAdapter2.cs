namespace App.Claims
{
    using AndroidX.Fragment.App;
    using AndroidX.ViewPager2.Adapter;

    /// <summary>
    /// The viewpager adapter for the provider pager fragment.
    /// </summary>
    public class HintPagerAdapter2 : FragmentStateAdapter
    {
        /// <summary>
        /// Each page fragment is created once in the constructor and handed back on every
        /// CreateFragment call.
        /// </summary>
        private readonly ProviderDetailsFragment2 providerDetailsFragment;

        private readonly ProviderNumberFragment3 providerNumberFragment;

        /// <summary>
        /// Initializes a new instance of the <see cref="HintPagerAdapter"/> class.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="viewModel">The view model.</param>
        public HintPagerAdapter2(FragmentActivity activity, ReferringProviderSearchViewModel viewModel)
          : base(activity)
        {
            this.providerDetailsFragment = new ProviderDetailsFragment2(viewModel.ProviderName);
            this.providerNumberFragment = new ProviderNumberFragment3(viewModel.ProviderNumber);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HintPagerAdapter"/> class.
        /// </summary>
        /// <param name="javaReference">The java reference.</param>
        /// <param name="transfer">The handle ownership.</param>
        public HintPagerAdapter2(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override int ItemCount => 2;

        /// <inheritdoc/>
        public override Fragment CreateFragment(int position)
        {
            // Position 0 is the provider details page. Every other position, which with ItemCount
            // 2 is only position 1, returns the provider number page.
            if (position == 0)
            {
                return this.providerDetailsFragment;
            }

            return this.providerNumberFragment;
        }
    }
}

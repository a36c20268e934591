namespace App.Claims
{
    using AndroidX.Fragment.App;
    using AndroidX.ViewPager2.Adapter;

    /// <summary>
    /// Pager adapter for the payment summary and credit card pages.
    /// </summary>
    public class PaymentPagerAdapter : FragmentStateAdapter
    {
        /// <summary>
        /// Both pages are built once in the constructor, and CreateFragment hands out these same
        /// instances.
        /// </summary>
        private readonly BankDetailsFragment summaryFragment;
        private readonly CreditCardFragment creditCardFragment;

        /// <inheritdoc/>
        public PaymentPagerAdapter(nint handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PaymentPagerAdapter"/> class.
        /// </summary>
        /// <param name="fragment">Fragment.</param>
        /// <param name="paymentNavigation">Payment navigation.</param>
        /// <param name="creditCardViewModel">Card View Model.</param>
        public PaymentPagerAdapter(Fragment fragment, DirectDebitViewModel paymentNavigation, CreditCardViewModel2 creditCardViewModel)
            : base(fragment)
        {
            this.summaryFragment = new BankDetailsFragment(paymentNavigation);
            // The credit card page shares the view model passed in by the host, rather than
            // resolving its own.
            this.creditCardFragment = new CreditCardFragment(creditCardViewModel);
        }

        /// <inheritdoc/>
        public override int ItemCount
        {
            get
            {
                // Only positions 0 and 1 are requested by ViewPager2, because it asks for
                // positions below this count.
                return 2;
            }
        }

        /// <inheritdoc/>
        public override Fragment CreateFragment(int position)
        {
            Fragment fragment;
            switch (position)
            {
                // Position 0 is the payment summary and position 1 is the credit card page.
                case 0:
                    fragment = this.summaryFragment;
                    break;
                case 1:
                    fragment = this.creditCardFragment;
                    break;
                case 2:
                    fragment = new Fragment();
                    break;
                default:
                    fragment = null;
                    break;
            }

            return fragment;
        }
    }
}

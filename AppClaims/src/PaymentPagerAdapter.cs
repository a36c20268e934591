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
        /// The pages' view models, kept from the constructor; CreateFragment builds a new page on
        /// them each time it is asked.
        /// </summary>
        private readonly DirectDebitViewModel paymentNavigation;
        private readonly CreditCardViewModel2 creditCardViewModel;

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
            this.paymentNavigation = paymentNavigation;
            // The credit card page shares the view model passed in by the host, rather than
            // resolving its own.
            this.creditCardViewModel = creditCardViewModel;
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
                    fragment = new BankDetailsFragment(this.paymentNavigation);
                    break;
                case 1:
                    fragment = new CreditCardFragment(this.creditCardViewModel);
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

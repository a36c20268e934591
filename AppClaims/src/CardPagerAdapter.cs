using System;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims
{
    /// <summary>
    /// Holds two fixed pages: bank details at position 0 and card payment at position 1.
    /// </summary>
    public class CardPagerAdapter : FragmentStateAdapter
    {
        private readonly BankDetailsFragment bankDetailsFragment;
        private readonly CreditCardFragment creditCardFragment;

        public CardPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CardPagerAdapter(Fragment fragment, DirectDebitViewModel directDebitViewModel, CreditCardViewModel2 creditCardViewModel) : base(fragment)
        {
            // Both pages are built once here and returned on every CreateFragment call, so they
            // share the view models passed in.
            bankDetailsFragment = new BankDetailsFragment(directDebitViewModel);
            creditCardFragment = new CreditCardFragment(creditCardViewModel);
        }

        public override int ItemCount => 2;

        public override Fragment CreateFragment(int position)
        {
            // Because ItemCount is 2, only positions 0 and 1 are requested. The later arms are
            // never reached.
            return position switch
            {
                0 => bankDetailsFragment, 
                1 => creditCardFragment, 
                2 => new Fragment(), 
                _ => null, 
            };
        }
    }
}

/*
 * Supplies a ViewPager2 with the payment pages. Position 0 builds a bank details page on the
 * direct debit view model, and position 1 builds a credit card page on the credit card view model.
 */
using System;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager2.Adapter;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;

namespace App.Claims
{
    public class CardPagerAdapter : FragmentStateAdapter
    {
        private readonly DirectDebitViewModel directDebitViewModel;
        private readonly CreditCardViewModel2 creditCardViewModel;

        /// <summary>
        /// The Android runtime uses this constructor to wrap an existing Java object. Both view
        /// model fields stay null in that case, so any page created afterwards gets a null view
        /// model.
        /// </summary>
        public CardPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CardPagerAdapter(Fragment fragment, DirectDebitViewModel directDebitViewModel, CreditCardViewModel2 creditCardViewModel) : base(fragment)
        {
            // The view models are kept here; every CreateFragment call builds a new page on them,
            // so the pages share the view models passed in.
            this.directDebitViewModel = directDebitViewModel;
            this.creditCardViewModel = creditCardViewModel;
        }

        public override int ItemCount => 2;

        public override Fragment CreateFragment(int position)
        {
            return position switch
            {
                0 => new BankDetailsFragment(directDebitViewModel), 
                1 => new CreditCardFragment(creditCardViewModel), 
                2 => new Fragment(), 
                _ => null, 
            };
        }
    }
}

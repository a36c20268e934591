/*
 * Supplies a view pager with at most one page, a PinFragment built on the assigned view model.
 * Only the current fragment is resumed.
 */
using Android.Content;
using AndroidX.Fragment.App;

namespace App.Claims
{
    /// <summary>
    /// Pager adapter for the lock screen's PIN page.
    /// </summary>
    public class LoginPagerAdapter : FragmentStatePagerAdapter
    {
        public LoginPagerAdapter(Context context, FragmentManager fragmentManager)
            : base(fragmentManager, FragmentStatePagerAdapter.BehaviorResumeOnlyCurrentFragment)
        {
        }

        public PinLoginViewModel? ViewModel { get; set; }

        /// <summary>
        /// Returns zero pages while ViewModel is null. GetItem is therefore only reached after a
        /// model is set, which the null-forgiving use below relies on.
        /// </summary>
        public override int Count => this.ViewModel is null ? 0 : 1;

        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            // Position is ignored because there is only ever one page.
            return new PinFragment(this.ViewModel!);
        }
    }
}

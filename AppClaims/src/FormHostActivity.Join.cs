namespace App.Claims
{
    /// <summary>
    /// The running form pager (<see cref="FormPagerAdapter"/>) takes an <see cref="IFragmentPager"/>: this base is one
    /// (its Count and Build as they stand, its page's view model as the running base type).
    /// </summary>
    public abstract partial class FormHostActivity<T> : IFragmentPager
    {
        MessengerViewModelBase IFragmentPager.ViewModelForPage(int position) => this.ViewModelForPage(position);
    }
}

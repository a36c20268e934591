namespace App.Claims
{
    public partial class ViewModelLocator
    {
        /// <summary>
        /// The other version's name of <see cref="Resolve{TViewModel}()"/> (its address screens take their view model through it).
        /// </summary>
        public TViewModel GetInstance<TViewModel>()
            where TViewModel : MessengerViewModelBase
            => this.Resolve<TViewModel>();
    }
}

namespace App.Claims
{
    /// <inheritdoc/>
    internal class HomeTilePluginSeven :
        HomeTilePluginBase<ProviderMenuViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginSeven"/> class.
        /// </summary>
        /// <param name="viewModel">The provider menu view model.</param>
        public HomeTilePluginSeven(ProviderMenuViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}

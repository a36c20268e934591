namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginTwo :
        HomeTilePluginBase<ClaimsHomeViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginTwo"/> class.
        /// </summary>
        /// <param name="viewModel">The claims view model.</param>
        public HomeTilePluginTwo(ClaimsHomeViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}

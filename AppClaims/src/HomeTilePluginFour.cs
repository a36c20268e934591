namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginFour :
        HomeTilePluginBase<CoverHomeViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginFour"/> class.
        /// </summary>
        /// <param name="viewModel">The cover view model.</param>
        public HomeTilePluginFour(CoverHomeViewModel viewModel)
            : base(viewModel)
        {
        }
    }
}

namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginFive :
        HomeTilePluginBase<DomesticGpHomeItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginFive"/> class.
        /// </summary>
        /// <param name="viewModel">The GP home item.</param>
        public HomeTilePluginFive(DomesticGpHomeItem viewModel)
            : base(viewModel)
        {
        }
    }
}

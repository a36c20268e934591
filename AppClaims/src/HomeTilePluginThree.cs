namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginThree :
        HomeTilePluginBase<NearestCentreContactItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginThree"/> class.
        /// </summary>
        /// <param name="viewModel">The nearest centre contact item.</param>
        public HomeTilePluginThree(NearestCentreContactItem viewModel)
            : base(viewModel)
        {
        }
    }
}

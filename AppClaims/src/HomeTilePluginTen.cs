namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginTen :
        HomeTilePluginBase<RewardsHomeScreenItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginTen"/> class.
        /// </summary>
        /// <param name="viewModel">The rewards home screen item.</param>
        public HomeTilePluginTen(RewardsHomeScreenItem viewModel)
            : base(viewModel)
        {
        }
    }
}

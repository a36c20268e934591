namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginSix :
        HomeTilePluginBase<ExtrasHomeItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginSix"/> class.
        /// </summary>
        /// <param name="viewModel">The extras home item.</param>
        public HomeTilePluginSix(ExtrasHomeItem viewModel)
            : base(viewModel)
        {
        }
    }
}

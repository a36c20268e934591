namespace App.Claims
{
    /// <inheritdoc/>
    internal class HomeTilePluginOne : HomeTilePluginBase<ChemistDeliveryShortcut>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginOne"/> class.
        /// </summary>
        /// <param name="viewModel">The chemist delivery shortcut.</param>
        public HomeTilePluginOne(ChemistDeliveryShortcut viewModel)
            : base(viewModel)
        {
        }
    }
}

namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginEight :
        HomeTilePluginBase<DigitalCardViewModel3>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginEight"/> class.
        /// </summary>
        /// <param name="viewModel">The digital card view model.</param>
        public HomeTilePluginEight(DigitalCardViewModel3 viewModel)
            : base(viewModel)
        {
        }
    }
}

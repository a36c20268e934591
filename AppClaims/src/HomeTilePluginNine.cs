namespace App.Claims
{
    /// <inheritdoc/>
    public class HomeTilePluginNine :
        HomeTilePluginBase<PaymentsHomeScreenItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTilePluginNine"/> class.
        /// </summary>
        /// <param name="viewModel">The payments home screen item.</param>
        public HomeTilePluginNine(PaymentsHomeScreenItem viewModel)
            : base(viewModel)
        {
        }
    }
}

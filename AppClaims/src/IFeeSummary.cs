namespace App.Claims
{
    /// <summary>
    /// Treatments view model that has total fee charged.
    /// </summary>
    internal interface IFeeSummary
    {
        /// <summary>
        /// Gets the total fee charged.
        /// </summary>
        decimal TotalFeeCharged { get; }
    }
}

namespace App.Claims
{
    /// <summary>
    /// Step that belongs to a claim flow.
    /// </summary>
    public interface IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets the claim flow.
        /// </summary>
        IClaimFlow ClaimFlow { get; set; }
    }
}

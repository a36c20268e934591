namespace App.Claims
{
    /// <summary>
    /// Step view model of the other generation's claim screens; the same as a step that belongs to a claim flow.
    /// </summary>
    public interface IClaimFlowHost : IClaimFlowStep
    {
    }
}

namespace App.Claims
{
    using System.Threading.Tasks;
    using Autofac;

    /// <summary>
    /// Claim step interface.
    /// </summary>
    internal interface IClaimNavigation
    {
        /// <summary>
        /// Goes to next step.
        /// </summary>
        /// <returns>A task representing the asynchronous task.</returns>
        Task GoToNextStepAsync();

        /// <summary>
        /// Goes to previous step.
        /// </summary>
        /// <returns>A task representing the asynchronous task.</returns>
        Task GoToPreviousStepAsync();

        /// <summary>
        /// Cancels claim.
        /// </summary>
        /// <returns>A task representing the asynchronous task.</returns>
        Task CancelClaimAsync();
    }
}

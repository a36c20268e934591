namespace App.Claims
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

    /// <summary>
    /// Claim flow.
    /// </summary>
    public interface IClaimFlow
    {
        /// <summary>
        /// Gets the claim flow type.
        /// </summary>
        ClaimFlowType FlowType { get; }

        /// <summary>
        /// Gets the claim flow name for Adobe analytics record.
        /// </summary>
        string FlowName { get; }

        /// <summary>
        /// Gets or sets the CurrentModality.
        /// </summary>
        ClaimForm CurrentModality { get; set; }

        /// <summary>
        /// Initialises.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Validates claim.
        /// </summary>
        /// <returns><c>True</c> if claim data is valid.</returns>
        bool ValidateClaim();

        /// <summary>
        /// Submits claim.
        /// </summary>
        /// <param name="submitCallback">Action to perform once submit is successful.</param>
        /// <returns>A task representing the asynchronous task.</returns>
        Task SubmitClaimAsync(Action submitCallback);

        /// <summary>
        /// Restores claim state.
        /// </summary>
        /// <param name="claimState">Claim state.</param>
        void RestoreState(Dictionary<string, string> claimState);

        /// <summary>
        /// Gets the current claim state.
        /// </summary>
        /// <returns>The current claim state.</returns>
        ConcurrentDictionary<string, string> GetCurrentState();
    }
}

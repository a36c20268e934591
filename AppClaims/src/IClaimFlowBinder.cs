namespace App.Claims
{
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Autofac;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;

    /// <summary>
    /// Claim flow with claim steps
    /// </summary>
    internal interface IClaimFlowBinder
    {
        /// <summary>
        /// Set this claim flow for this scope to be injected.
        /// </summary>
        /// <param name="lifetimeScope">Lifetime scope.</param>
        /// <param name="claimFlow">Claim flow.</param>
        void SetClaimFlow(ILifetimeScope lifetimeScope, IClaimFlow claimFlow);
    }

    /// <summary>
    /// Claims flow view model.
    /// </summary>
    internal interface IClaimStepValidatorHost
    {
        /// <summary>
        /// Gets the claim step validator.
        /// </summary>
        IClaimValidation ClaimStepValidator { get; }
    }

    /// <summary>
    /// Claims flow stepper view model.
    /// </summary>
    internal interface IStepProvider
    {
        /// <summary>
        /// Gets all possible steps.
        /// </summary>
        /// <returns>Available steps.</returns>
        Task<IEnumerable<ClaimStep>> GetStepsAsync();
    }

    /// <summary>
    /// Claims flow progress view model.
    /// </summary>
    internal interface IStepList
    {
        /// <summary>
        /// Gets the claim steps.
        /// </summary>
        IEnumerable<ClaimStep> Steps { get; }
    }
}

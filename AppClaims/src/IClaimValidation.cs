namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Step validator.
    /// </summary>
    internal interface IClaimValidation : IClaimFlowStep
    {
        /// <summary>
        /// Occurs when a field is validated.
        /// </summary>
        event EventHandler<PromptEventArgs> FieldValidated;

        /// <summary>
        /// Gets a dictionary containing the prior state before the last validation.
        /// </summary>
        IDictionary<string, IList<PromptEventArgs>> PriorState { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the view model is dirty.
        /// </summary>
        bool IsDirty { get; set; }

        /// <summary>
        /// Performs validation.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous validation operation. The task result indicates whether the validation
        /// was successful.
        /// </returns>
        Task<bool> ValidateAsync();

        /// <summary>
        /// Clears the prior state.
        /// </summary>
        void ClearValidationPriorState();
    }
}

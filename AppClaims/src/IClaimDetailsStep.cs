namespace App.Claims
{
    using System.Collections.ObjectModel;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;

    /// <summary>
    /// Claim details view model.
    /// </summary>
    internal interface IClaimDetailsStep : IClaimFlowStep
    {
        /// <summary>
        /// Gets or sets the current user.
        /// </summary>
        CoveredPerson CurrentUser { get; set; }

        /// <summary>
        /// Gets or sets the members included in the cover.
        /// </summary>
        ObservableCollection<CoveredPerson> MembersIncludedInTheCover { get; set; }

        /// <summary>
        /// Gets or sets the claim is for.
        /// </summary>
        CoveredPerson ClaimIsFor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the treatment was received as an in patient.
        /// </summary>
        bool? IsInpatient { get; set; }

        /// <summary>
        /// Gets or sets the admission date.
        /// </summary>
        System.DateTime? AdmissionDate { get; set; }

        /// <summary>
        /// Gets or sets the discharge date.
        /// </summary>
        System.DateTime? DischargeDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the treatment was received as a result of an accident.
        /// </summary>
        bool? IsAccident { get; set; }

        /// <summary>
        /// Gets or sets the list of costs recoverable from the treatment.
        /// </summary>
        ThreeStateResponse CanRecoverFromOtherSource { get; set; }

        /// <summary>
        /// Gets or sets description of how the cost was recovered.
        /// </summary>
        string HowToRecoverCostsDescription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the treatment was medical consultation.
        /// </summary>
        bool? IsMedicalConsultation { get; set; }

        /// <summary>
        /// Gets or sets description of how the condition occurred.
        /// </summary>
        string ConditionDescription { get; set; }

        /// <summary>
        /// Gets or sets the accident description.
        /// </summary>
        string AccidentDescription { get; set; }

        /// <summary>
        /// Gets or sets the type of accident.
        /// </summary>
        string AccidentType { get; set; }
    }
}

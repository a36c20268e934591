namespace App.Claims
{
    using System;
    using System.Collections.ObjectModel;
    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// Treatments view model interface.
    /// </summary>
    /// <typeparam name="T">Treatment type.</typeparam>
    public interface ITreatmentStep<T> : IClaimFlowStep
    where T : TreatmentBase
    {
        /// <summary>
        /// Gets or sets the pre selected member.
        /// </summary>
        long? PreSelectedMemberId { get; set; }

        /// <summary>
        /// Gets or sets the preselected treatment date.
        /// </summary>
        DateTime? PreSelectedTreatmentDate { get; set; }

        /// <summary>
        /// Gets or sets the treatments.
        /// </summary>
        ObservableCollection<T> TreatmentList { get; set; }

        /// <summary>
        /// Gets or sets the total cost.
        /// </summary>
        decimal TotalCost { get; set; }
    }
}

namespace App.Claims
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims;

    /// <summary>
    /// Claim view model.
    /// </summary>
    internal interface IClaimSummary
    {
        /// <summary>
        /// Gets the attachments.
        /// </summary>
        ObservableCollection<UploadItem> Attachments { get; }

        /// <summary>
        /// Gets the provider name.
        /// </summary>
        string ProviderName { get; }

        /// <summary>
        /// Gets the provider address.
        /// </summary>
        string ProviderAddress { get; }

        /// <summary>
        /// Gets a value indicating whether is referral required for managed cover.
        /// </summary>
        bool IsReferralRequired { get; }

        /// <summary>
        /// Gets the name of the referring provider.
        /// </summary>
        string ReferringProviderName { get; }

        /// <summary>
        /// Gets the address of the referring provider.
        /// </summary>
        string ReferringProviderAddress { get; }

        /// <summary>
        /// Gets the prescription source. This might be a pharmacy name for "Prescription Medicine and Devices".
        /// </summary>
        string PrescriptionSource { get; }

        /// <summary>
        /// Gets the total cost.
        /// </summary>
        decimal TotalCost { get; }

        /// <summary>
        /// Gets the account name.
        /// </summary>
        string AccountName { get; }

        /// <summary>
        /// Gets the account number.
        /// </summary>
        string AccountNumber { get; }

        /// <summary>
        /// Gets the account BSB.
        /// </summary>
        string AccountBsb { get; }

        /// <summary>
        /// Gets a value indicating whether the dependant was treated as inpatient.
        /// </summary>
        bool TreatedAsInpatient { get; }

        /// <summary>
        /// Gets a value representing the type of accident.
        /// </summary>
        AccidentType? AccidentType { get; }

        /// <summary>
        /// Gets the details about how to contact claim manager.
        /// </summary>
        string ManagerDetails { get; }

        /// <summary>
        /// Gets a dictionary of question and answers.
        /// </summary>
        IDictionary<string, string> Questions { get; }

        /// <summary>
        /// Gets a value indicating whether the treatment has paid in full or not.
        /// </summary>
        bool? HasPaidInFull { get; }

        /// <summary>
        /// Gets a value indicating whether this is your final claim or not.
        /// </summary>
        bool? IsThisFinalClaim { get; }

        /// <summary>
        /// Gets a value indicating the final gross cost of the cliam.
        /// </summary>
        decimal? FinalCost { get; }

        /// <summary>
        /// Gets a value indicating whether should show orthodontic questions or not.
        /// </summary>
        bool ShowOrthodonticQuestions { get; }

        /// <summary>
        /// Gets a value indicating whether has a provider or not.
        /// </summary>
        bool HasProvider { get; }

        /// <summary>
        /// Gets a value indicating whether has a hospital or not.
        /// </summary>
        bool HasHospital { get; }

        /// <summary>
        /// Gets a value indicating whether has a third party involved or not.
        /// </summary>
        bool HasThirdParty { get; }

        /// <summary>
        /// Gets a value indicating whether has a question/confirm detail in this claim or not.
        /// </summary>
        bool HasQuestions { get; }

        /// <summary>
        /// Gets a value indicating whether has an attachment or not.
        /// </summary>
        bool HasAttachments { get; }

        /// <summary>
        /// Gets a value indicating whether has treatments list or not.
        /// </summary>
        bool HasTreatments { get; }

        /// <summary>
        /// Gets a value indicating whether has a bank account detail or not.
        /// </summary>
        bool HasBankAccount { get; }
    }
}

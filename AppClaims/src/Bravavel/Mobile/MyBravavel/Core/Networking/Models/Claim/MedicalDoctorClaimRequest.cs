namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    using System.Collections.Generic;
    using App.Claims;
    using Newtonsoft.Json;

    /// <summary>
    ///  Model holding the request data needed for the making the claim for medical doctor consultation for existing policies.
    /// </summary>
    public sealed class MedicalDoctorClaimRequest : ModalityBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether the request is an accident or not.
        /// </summary>
        [JsonProperty(PropertyName = "isAccident")]
        public bool IsAccident { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the request is an in-patient claim or not.
        /// </summary>
        [JsonProperty(PropertyName = "isInPatient")]
        public bool IsInPatient { get; set; }

        /// <summary>
        /// Gets or sets the type of accident.
        /// </summary>
        [JsonProperty(PropertyName = "accidentType")]
        public string AccidentType { get; set; }

        /// <summary>
        /// Gets or sets the claim manager in case of accident.
        /// </summary>
        [JsonProperty(PropertyName = "accidentClaimManager")]
        public string AccidentClaimManager { get; set; }

        /// <summary>
        /// Gets or sets the logged in member sub duffix.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInSuffix")]
        public int LoggedInSuffix { get; set; }

        /// <summary>
        /// Gets or sets the provider id.
        /// </summary>
        [JsonProperty(PropertyName = "providerNumber")]
        public string ProviderNumber { get; set; }

        /// <summary>
        /// Gets or sets the referring provider id.
        /// </summary>
        [JsonProperty(PropertyName = "referringProviderNumber")]
        public string ReferringProviderNumber { get; set; }

        /// <summary>
        /// Gets or sets the user email address where the notification should go if opted for 'Email' as notification preferences.
        /// </summary>
        [JsonProperty(PropertyName = "contactEmailAddress")]
        public string ContactEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the bank account details of the member making the claim if opted for 'CBA' for notification preference
        /// </summary>
        [JsonProperty(PropertyName = "bankAccount")]
        public BankAccountDetails BankAccount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to perform threat matrix.
        /// </summary>
        [JsonProperty(PropertyName = "checkThreatMatrix")]
        public bool CheckThreatMatrix { get; set; }

        /// <summary>
        /// Gets or sets the answers file list.
        /// </summary>
        /// <value>
        /// The answers file list.
        /// </value>
        [JsonIgnore]
        public IList<UploadItem> PostedFiles { get; set; }

        /// <summary>
        /// Gets or sets the treatments list corresponding to medical consultation items.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public IList<ClaimItem5> TreatmentItems { get; set; }

        /// <summary>
        /// Gets or sets the provider address.
        /// </summary>
        [JsonIgnore]
        public string ProviderAddress { get; set; }

        /// <summary>
        /// Gets or sets the referring provider address.
        /// </summary>
        [JsonIgnore]
        public string ReferringProviderAddress { get; set; }

        /// <summary>
        /// Gets or sets the referring provider name.
        /// </summary>
        [JsonIgnore]
        public string ReferringProviderName { get; set; }
    }
}

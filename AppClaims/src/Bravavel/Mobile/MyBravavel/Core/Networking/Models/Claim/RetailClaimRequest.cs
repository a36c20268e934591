namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim
{
    using System.Collections.Generic;
    using System.Linq;
    using App.Claims;
    using Newtonsoft.Json;

    /// <summary>
    /// Retail claim request class.
    /// </summary>
    public class RetailClaimRequest : ModalityBase, IFeeSummary
    {
        /// <summary>
        /// Gets or sets the claimant person identifier.
        /// </summary>
        [JsonProperty(PropertyName = "loginId")]
        public long? ClaimantPersonId { get; set; }

        /// <summary>
        /// Gets or sets the accounts information.
        /// </summary>
        [JsonProperty(PropertyName = "bankAccount")]
        public BankAccount3 AccountInformation { get; set; }

        /// <summary>
        /// Gets or sets the suffix.
        /// </summary>
        [JsonProperty(PropertyName = "loggedInSuffix")]
        public int? Suffix { get; set; }

        /// <summary>
        /// Gets or sets the treatment items.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public IList<ClaimItem4> TreatmentItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the check threat matrix service will be called.
        /// </summary>
        [JsonProperty(PropertyName = "checkThreatMatrix")]
        public bool CheckThreatMatrix { get; internal set; }

        /// <summary>
        /// Gets or sets the email address - email address that will be used by Bravavel to contact the member.
        /// </summary>
        [JsonProperty(PropertyName = "contactEmailAddress")]
        public string Email { get; set; }

        /// <summary>
        /// Gets the total fee charged.
        /// </summary>
        [JsonIgnore]
        public decimal TotalFeeCharged => this.TreatmentItems?.Sum(x => x.Cost) ?? decimal.Zero;

        /// <summary>
        /// Gets or sets the provider number.
        /// </summary>
        [JsonProperty(PropertyName = "providerNumber")]
        public string ProviderNumber { get; set; }

        /// <summary>
        /// Gets or sets the provider address.
        /// </summary>
        [JsonIgnore]
        public string ProviderAddress { get; set; }
    }
}

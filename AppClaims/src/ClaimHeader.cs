using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Claim header trimming.
    /// </summary>
    public sealed class ClaimHeader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimHeader"/> class.
        /// </summary>
        public ClaimHeader()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClaimHeader"/> class as a copy of another header.
        /// </summary>
        /// <param name="other">Header to copy.</param>
        public ClaimHeader(ClaimHeader other)
        {
            // Every public property is copied one by one. A property added to this class stays at
            // its default in copies until a line for it is added here. A null source throws
            // NullReferenceException on this first read, before any field is set.
            ClaimNumber = other.ClaimNumber;
            SubmittedDate = other.SubmittedDate;
            ClaimType = other.ClaimType;
            Provider = other.Provider;
            ReferringProvider = other.ReferringProvider;
            ClaimantSuffix = other.ClaimantSuffix;
            IsPending = other.IsPending;
            Status = other.Status;
            TotalBenefitPaid = other.TotalBenefitPaid;
            Email = other.Email;
            TotalFeeCharged = other.TotalFeeCharged;
            FileUploadDetail = other.FileUploadDetail;
            // The copy takes the same array reference as the source, so replacing or editing an
            // element through either header shows in both. Only reassigning Items to a new array
            // keeps the copy separate.
            Items = other.Items;
            // ModalityId is copied last, even though it is declared first. Copy order has no
            // effect because each line only reads the source.
            ModalityId = other.ModalityId;
        }

        /// <summary>
        /// Gets or Sets modality.
        /// </summary>
        [JsonProperty("modalityId")]
        public int? ModalityId { get; set; }

        /// <summary>
        /// Gets or sets claim number.
        /// </summary>
        [JsonProperty("claimNumber")]
        public string ClaimNumber { get; set; }

        /// <summary>
        /// Gets or sets submission date.
        /// </summary>
        [JsonProperty("submittedDate")]
        public DateTime SubmittedDate { get; set; }

        /// <summary>
        /// Gets or sets claim type.
        /// </summary>
        [JsonProperty("claimType")]
        [JsonConverter(typeof(ClaimTypeConverter))]
        public ClaimType ClaimType { get; set; }

        /// <summary>
        /// Gets or sets provider.
        /// </summary>
        [JsonProperty("provider")]
        public HealthProvider Provider { get; set; }

        /// <summary>
        /// Gets or sets referring provider.
        /// </summary>
        [JsonProperty(PropertyName = "referringProvider")]
        public HealthProvider ReferringProvider { get; set; }

        /// <summary>
        /// Gets or sets claimant.
        /// </summary>
        [JsonProperty("claimantSuffix")]
        public int ClaimantSuffix { get; set; }

        /// <summary>
        /// Gets or sets whether the claim is pending or not.
        /// </summary>
        [JsonProperty("isPending")]
        public bool IsPending { get; set; }

        /// <summary>
        /// Gets or sets claim status.
        /// </summary>
        [JsonProperty("status")]
        [JsonConverter(typeof(ClaimStatusConverter))]
        public Status Status { get; set; }

        /// <summary>
        /// Gets or sets total benefit paid.
        /// </summary>
        [JsonProperty("totalBenefitPaid")]
        public decimal? TotalBenefitPaid { get; set; }

        /// <summary>
        /// Gets or sets total fee charged.
        /// </summary>
        [JsonProperty("totalFeeCharged")]
        public decimal? TotalFeeCharged { get; set; }

        /// <summary>
        /// Gets or sets email.
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets file upload details.
        /// </summary>
        [JsonProperty("fileUploadDetail")]
        public ConnectionSession FileUploadDetail { get; set; }

        /// <summary>
        /// Gets or sets Items.
        /// </summary>
        [JsonProperty("items")]
        public ClaimItem3[] Items { get; set; }
    }
}

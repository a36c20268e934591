using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Service Item.
    /// </summary>
    public sealed class ClaimItem3
    {
        /// <summary>
        /// Gets or sets benefit paid.
        /// </summary>
        [JsonProperty("benefitPaid")]
        public decimal? BenefitPaid { get; set; }

        /// <summary>
        /// Gets or sets procedure description.
        /// </summary>
        [JsonProperty("procedureDescription")]
        public string ProcedureDescription { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        [JsonProperty("result")]
        public ClaimResult Result { get; set; }

        /// <summary>
        /// Gets or sets payment method.
        /// </summary>
        [JsonProperty("paymentMethod")]
        [JsonConverter(
            typeof(NullableEnumConverter))]
        public ClaimPaymentMethod? PaymentMethod { get; set; }

        /// <summary>
        /// Gets or sets item ID.
        /// </summary>
        [JsonProperty("itemId")]
        public long? ItemId { get; set; }

        /// <summary>
        /// Gets or sets suffix.
        /// </summary>
        [JsonProperty("suffix")]
        public int Suffix { get; set; }

        /// <summary>
        /// Gets or sets the date of service.
        /// </summary>
        [JsonProperty("dateOfService")]
        public DateTime DateOfService { get; set; }

        /// <summary>
        /// Gets or sets procedure code.
        /// </summary>
        [JsonProperty("procedureCode")]
        public string ProcedureCode { get; set; }

        /// <summary>
        /// Gets or sets quantity.
        /// </summary>
        [JsonProperty("quantity")]
        public int? Quantity { get; set; }

        /// <summary>
        /// Gets or sets billed amount.
        /// </summary>
        [JsonProperty("billedAmount")]
        public decimal? BilledAmount { get; set; }

        /// <summary>
        /// Gets or sets numberOfPatient.
        /// </summary>
        [JsonProperty("numberOfPatients")]
        public int? NumberOfPatients { get; set; }

        /// <summary>
        /// Gets or sets ItemIdAsString.
        /// </summary>
        [JsonProperty("itemIdAsString")]
        public string ItemIdAsString { get; set; }

        /// <summary>
        /// Gets or sets bodyPart.
        /// </summary>
        [JsonProperty("bodyPart")]
        public string BodyPart { get; set; }

        /// <summary>
        /// Gets or sets the amount benefit paid.
        /// </summary>
        [JsonProperty(PropertyName = "medicareBenefit")]
        public decimal? MedicareBenefit { get; set; }
    }
}

/*
 * Holds one claim line item as it is exchanged in JSON: service date, procedure code and
 * description, quantity, billed amount and an optional Medicare benefit, each mapped to its key by
 * a JsonProperty attribute.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class ClaimItem5
    {
        [JsonProperty(PropertyName = "itemId")]
        public int ItemId { get; set; }

        [JsonProperty(PropertyName = "suffix")]
        public int Suffix { get; set; }

        [JsonProperty(PropertyName = "dateOfService")]
        public string DateOfService { get; set; }

        [JsonProperty(PropertyName = "procedureCode")]
        public string ProcedureCode { get; set; }

        [JsonProperty(PropertyName = "procedureDescripton")]
        public string ProcedureDescription { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        public int Quantity { get; set; }

        [JsonProperty(PropertyName = "billedAmount")]
        public decimal BilledAmount { get; set; }

        /// <summary>
        /// Nullable, so a missing or null benefit deserializes to null instead of failing on a
        /// non-nullable decimal.
        /// </summary>
        [JsonProperty(PropertyName = "medicareBenefit")]
        public decimal? MedicareBenefit { get; set; }

        [JsonProperty(PropertyName = "itemIdAsString")]
        public string ItemIdAsString { get; set; }

        [JsonProperty(PropertyName = "treatmentName")]
        public string TreatmentName { get; set; }

        [JsonProperty(PropertyName = "numberOfPatients")]
        public int NumberOfPatients { get; set; }

        [JsonProperty(PropertyName = "withReferralProvider")]
        public bool WithReferralProvider { get; set; }

        /// <summary>
        /// Excluded from JSON, so it is never sent and must be set in code after deserializing.
        /// </summary>
        [JsonIgnore]
        public CoveredPerson Member { get; set; }
    }
}

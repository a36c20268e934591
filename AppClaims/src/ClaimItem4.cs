using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Claim item response trimming.
    /// </summary>
    public sealed class ClaimItem4
    {
        /// <summary>
        /// Gets or sets item id.
        /// </summary>
        [JsonProperty(PropertyName = "itemId")]
        public long ItemId { get; set; }

        /// <summary>
        /// Gets or sets item id as string.
        /// </summary>
        [JsonProperty(PropertyName = "itemIdAsString")]
        public string ItemIdAsString { get; set; }

        /// <summary>
        /// Gets or sets suffix.
        /// </summary>
        [JsonProperty(PropertyName = "suffix")]
        public int Suffix { get; set; }

        /// <summary>
        /// Gets the date of treatment.
        /// </summary>
        [JsonProperty(PropertyName = "dateOfService")]
        public DateTime? DateOfTreatment { get; set; }

        /// <summary>
        /// Gets the quantity.
        /// </summary>
        [JsonProperty(PropertyName = "quantity")]
        public int Qty { get; set; }

        /// <summary>
        /// Gets the procedure code.
        /// </summary>
        [JsonProperty(PropertyName = "procedureCode")]
        public string ProcedureCode { get; set; }

        /// <summary>
        /// Gets the cost.
        /// </summary>
        [JsonProperty(PropertyName = "billedAmount")]
        public decimal Cost { get; set; }

        /// <summary>
        /// Gets the procedure description.
        /// </summary>
        [JsonProperty(PropertyName = "procedureDescripton")]
        public string ProcedureDescription { get; set; }

        /// <summary>
        /// Gets the body part.
        /// </summary>
        [JsonProperty(PropertyName = "bodyPart")]
        public string BodyPart { get; set; }

        /// <summary>
        /// Gets the number of patients.
        /// </summary>
        [JsonProperty(PropertyName = "numberOfPatients")]
        public int NumberOfPatients { get; set; }

        /// <summary>
        /// Gets or sets the member.
        /// </summary>
        [JsonIgnore]
        public CoveredPerson Member { get; set; }
    }
}

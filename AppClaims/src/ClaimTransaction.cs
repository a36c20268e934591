using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Claim item response trimming.
    /// </summary>
    public sealed class ClaimTransaction
    {
        /// <summary>
        /// Claim number.
        /// </summary>
        [JsonProperty("claimNumber")]
        public string ClaimNumber { get; set; }

        /// <summary>
        /// Out Of Pocket.
        /// </summary>
        [JsonProperty("outOfPocket")]
        public decimal OutOfPocket { get; set; }

        /// <summary>
        /// TotalServiceCost.
        /// </summary>
        [JsonProperty("totalServiceCost")]
        public decimal TotalServiceCost { get; set; }

        /// <summary>
        /// DateOfService.
        /// </summary>
        [JsonProperty("dateOfService")]
        public DateTime? DateOfService { get; set; }

        /// <summary>
        /// Provider.
        /// </summary>
        [JsonProperty("provider")]
        public HealthProvider Provider { get; set; }

        /// <summary>
        /// Suffix.
        /// </summary>
        [JsonProperty("suffix")]
        public int Suffix { get; set; }

        /// <summary>
        /// ResponseCode.
        /// </summary>
        [JsonProperty("responseCode")]
        public string ResponseCode { get; set; }

        /// <summary>
        /// ResponseCodeDescription.
        /// </summary>
        [JsonProperty("responseCodeDescription")]
        public string ResponseCodeDescription { get; set; }

        /// <summary>
        /// TransactionStatus.
        /// </summary>
        [JsonProperty("transactionStatus")]
        public string TransactionStatus { get; set; }

        /// <summary>
        /// TransactionStatusDescription.
        /// </summary>
        [JsonProperty("transactionStatusDescription")]
        public string TransactionStatusDescription { get; set; }

        /// <summary>
        /// TransactionDateTime.
        /// </summary>
        [JsonProperty("transactionDateTime")]
        public DateTime? TransactionDateTime { get; set; }
    }
}

namespace App.Claims
{
    using Newtonsoft.Json;

    /// <summary>
    /// Details of the payment made.
    /// </summary>
    public sealed class ReceiptStatus2
    {
        /// <summary>
        /// Gets or sets Receipt Id.
        /// </summary>
        [JsonProperty(PropertyName = "receiptId")]
        public long? ReceiptId { get; set; }

        /// <summary>
        /// Gets or sets Transaction Id.
        /// </summary>
        [JsonProperty(PropertyName = "transactionId")]
        public long? TransactionId { get; set; }

        /// <summary>
        /// Gets or sets Transaction Status.
        /// </summary>
        [JsonProperty(PropertyName = "transactionStatus")]
        public string TransactionStatus { get; set; }

        /// <summary>
        /// Gets or sets Receipt Status.
        /// </summary>
        [JsonProperty(PropertyName = "receiptStatus")]
        public string ReceiptStatus { get; set; }

        /// <summary>
        /// Gets or sets Rejection Reason.
        /// </summary>
        [JsonProperty(PropertyName = "rejectionReason")]
        public string RejectionReason { get; set; }
    }
}

/*
 * Maps a payment's receipt and transaction outcome from JSON: two nullable ids and three free-text
 * fields.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentReceipt
    {
        /// <summary>
        /// Both ids are nullable longs, so a missing or null key reads as null, not zero.
        /// </summary>
        private long? receiptId;
        private long? transactionId;
        /// <summary>
        /// The two statuses and the rejection reason are plain strings with no enum or check, so
        /// any text in the JSON is kept unchanged.
        /// </summary>
        private string transactionStatus;
        private string receiptStatus;
        private string rejectionReason;
        [JsonProperty("receiptId")]
        public long? ReceiptId
        {
            get
            {
                return this.receiptId;
            }
            set
            {
                this.receiptId = value;
            }
        }
        [JsonProperty("transactionId")]
        public long? TransactionId
        {
            get
            {
                return this.transactionId;
            }
            set
            {
                this.transactionId = value;
            }
        }
        [JsonProperty("transactionStatus")]
        public string TransactionStatus
        {
            get
            {
                return this.transactionStatus;
            }
            set
            {
                this.transactionStatus = value;
            }
        }
        [JsonProperty("receiptStatus")]
        public string ReceiptStatus
        {
            get
            {
                return this.receiptStatus;
            }
            set
            {
                this.receiptStatus = value;
            }
        }
        [JsonProperty("rejectionReason")]
        public string RejectionReason
        {
            get
            {
                return this.rejectionReason;
            }
            set
            {
                this.rejectionReason = value;
            }
        }
    }
}

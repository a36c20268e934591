using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Co-payment summary response body trimming.
    /// </summary>
    public sealed class CoPaymentSummary
    {
        /// <summary>
        /// Gets or sets ovcAmount.
        /// </summary>
        [JsonProperty("ovcAmount")]
        [JsonConverter(typeof(CurrencyDecimalConverter))]
        public decimal OvcAmount { get; set; }

        /// <summary>
        /// Gets or sets domestic list.
        /// </summary>
        [JsonProperty("domesticList")]
        public YearCoPayment[] DomesticList { get; set; }
    }
}

using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Co-payment amount for a year.
    /// </summary>
    public sealed class YearCoPayment
    {
        /// <summary>
        /// Gets or sets year.
        /// </summary>
        [JsonProperty(PropertyName = "year")]
        public int Year { get; set; }

        /// <summary>
        /// Gets or sets copay amount.
        /// </summary>
        [JsonConverter(typeof(CurrencyDecimalConverter))]
        [JsonProperty(PropertyName = "coPaymentAmount")]
        public decimal CoPaymentAmount { get; set; } = default!;
    }
}

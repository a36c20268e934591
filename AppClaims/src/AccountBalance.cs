/*
 * Holds three decimal balance figures bound to camel-case JSON keys by Newtonsoft.Json; decimal
 * keeps money amounts exact instead of binary-rounded.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class AccountBalance
    {
        [JsonProperty("outstandingAmountToday")]
        public decimal OutstandingAmountToday { get; set; }

        [JsonProperty("remainingOutstandingAmount")]
        public decimal RemainingOutstandingAmount { get; set; }

        [JsonProperty("totalAmount")]
        public decimal TotalAmount { get; set; }
    }
}

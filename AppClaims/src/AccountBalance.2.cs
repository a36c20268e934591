/*
 * Carries three decimal balance figures that Newtonsoft.Json maps to and from the camel-case JSON
 * keys given; nothing is computed here.
 */
using Newtonsoft.Json;

namespace App.Claims;

public sealed class AccountBalance
{
    [JsonProperty("outstandingAmountToday")]
    public decimal OutstandingAmountToday { get; set; }

    [JsonProperty("remainingOutstandingAmount")]
    public decimal RemainingOutstandingAmount { get; set; }

    [JsonProperty("totalAmount")]
    public decimal TotalAmount { get; set; }
}

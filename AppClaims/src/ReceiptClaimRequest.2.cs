/*
 * Adds three optional receipt strings to the retail claim request without changing its JSON form.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims;

internal sealed class ReceiptClaimRequest : RetailClaimRequestWithReceipts
{
    /// <summary>
    /// Newtonsoft.Json skips these properties both when writing and when reading JSON.
    /// </summary>
    [JsonIgnore]
    public string? ReceiptValueOne { get; set; }

    [JsonIgnore]
    public string? ReceiptValueTwo { get; set; }

    [JsonIgnore]
    public string? ReceiptValueThree { get; set; }
}

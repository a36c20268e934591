/*
 * Extends the receipts claim request with three optional upfront-payment fields written under
 * PascalCase keys, alongside the inherited camelCase ones.
 */
namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using Newtonsoft.Json;

    internal sealed class UpfrontPaymentClaimRequest : RetailClaimRequestWithReceipts
    {
        [JsonProperty("IsMemberUpfrontPayerIndicator")]
        public bool? HasPaidInFull { get; set; }

        [JsonProperty("IsMemberFinalInstalmentPayment")]
        public bool? IsFinalClaim { get; set; }

        /// <summary>
        /// Json.NET writes null here by default when unset.
        /// </summary>
        [JsonProperty("EntireCostOfClaim")]
        public decimal? FinalCost { get; set; }
    }
}

using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Represents the request body of an instalment claim.
	/// </summary>
	internal sealed class InstalmentClaimRequest : RetailClaimRequestWithReceipts
	{
		/// <summary>
		/// Gets or sets the has paid in full.
		/// </summary>
		/// <value>The has paid in full.</value>
		[JsonProperty("IsMemberUpfrontPayerIndicator")]
		public bool? HasPaidInFull { get; set; }

		/// <summary>
		/// Gets or sets the is final claim.
		/// </summary>
		/// <value>The is final claim.</value>
		[JsonProperty("IsMemberFinalInstalmentPayment")]
		public bool? IsFinalClaim { get; set; }

		/// <summary>
		/// Gets or sets the final cost.
		/// </summary>
		/// <value>The final cost.</value>
		[JsonProperty("EntireCostOfClaim")]
		public decimal? FinalCost { get; set; }
	}
}

using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Member optical benefit.
	/// </summary>
	public sealed class MemberDetails
	{
		/// <summary>
		/// Gets or sets the first name.
		/// </summary>
		/// <value>The first name.</value>
		[JsonProperty("firstName")]
		public string FirstName { get; set; }

		/// <summary>
		/// Gets or sets the last name.
		/// </summary>
		/// <value>The last name.</value>
		[JsonProperty("lastName")]
		public string LastName { get; set; }

		/// <summary>
		/// Gets or sets the protected details of this <see
		/// cref="T:App.Claims.MemberDetails"/>.
		/// </summary>
		/// <value>The protected.</value>
		[JsonProperty("protected")]
		public ProtectedDetails Protected { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is in arrears.
		/// </summary>
		/// <value><c>true</c> if this instance is in arrears; otherwise, <c>false</c>.</value>
		[JsonProperty("isInArrears")]
		public bool IsInArrears { get; set; }

		/// <summary>
		/// Gets or sets the optical entitlement information.
		/// </summary>
		/// <value>The optical entitlement information.</value>
		[JsonProperty("opticalEntitlementInformation")]
		public OpticalEntitlement OpticalEntitlementInformation { get; set; }
	}
}

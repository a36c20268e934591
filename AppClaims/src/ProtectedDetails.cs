using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Claim protected.
	/// </summary>
	public sealed class ProtectedDetails
	{
		/// <summary>
		/// Gets or sets the signature.
		/// </summary>
		/// <value>The signature.</value>
		[JsonProperty("signature")]
		public string Signature { get; set; }

		/// <summary>
		/// Gets or sets the secure fields.
		/// </summary>
		/// <value>The secure fields.</value>
		[JsonProperty("secureFields")]
		public MemberIdentifier2 SecureFields { get; set; }
	}
}

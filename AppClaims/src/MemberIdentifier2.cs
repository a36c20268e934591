using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Member identifier.
	/// </summary>
	public sealed class MemberIdentifier2
	{
		/// <summary>
		/// Gets or sets the member number.
		/// </summary>
		/// <value>The member number.</value>
		[JsonProperty("memberNumber")]
		public long MemberNumber { get; set; }

		/// <summary>
		/// Gets or sets the suffix.
		/// </summary>
		/// <value>The suffix.</value>
		[JsonProperty("suffix")]
		public long Suffix { get; set; }
	}
}

using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Optical entitlement information.
	/// </summary>
	public sealed class OpticalEntitlement
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		[JsonProperty("code")]
		public string Code { get; set; }

		/// <summary>
		/// Gets or sets the period.
		/// </summary>
		/// <value>The period.</value>
		[JsonProperty("period")]
		public CoverPeriod Period { get; set; }
	}
}

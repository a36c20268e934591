using System;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Reference code.
	/// </summary>
	public sealed class ReferenceCode2
	{
		/// <summary>
		/// Gets or sets the code.
		/// </summary>
		/// <value>The code.</value>
		[JsonProperty("code")]
		public string Code { get; set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		[JsonProperty("type")]
		public string Type { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		[JsonProperty("description")]
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the end date.
		/// </summary>
		/// <value>The end date.</value>
		[JsonProperty("endDate")]
		public DateTime? EndDate { get; set; }
	}
}

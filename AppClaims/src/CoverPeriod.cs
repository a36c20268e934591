using System;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Cover period.
	/// </summary>
	public sealed class CoverPeriod
	{
		/// <summary>
		/// Gets or sets the start date.
		/// </summary>
		/// <value>The start date.</value>
		[JsonProperty("startDate")]
		public DateTime StartDate { get; set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		[JsonProperty("type")]
		public string Type { get; set; }

		/// <summary>
		/// Gets or sets the end date.
		/// </summary>
		/// <value>The end date.</value>
		[JsonProperty("endDate")]
		public DateTime EndDate { get; set; }

		/// <summary>
		/// Gets or sets the level of cover.
		/// </summary>
		/// <value>The level of cover.</value>
		[JsonProperty("levelOfCover")]
		public string LevelOfCover { get; set; }

		/// <summary>
		/// Gets or sets the limit.
		/// </summary>
		/// <value>The limit.</value>
		[JsonProperty("limit")]
		public ClaimLimit Limit { get; set; }
	}
}

using System;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Generic question.
	/// </summary>
	public sealed class ServiceSelectionPeriod
	{
		/// <summary>
		/// Gets or sets the last selection date.
		/// </summary>
		/// <value>The last selection date.</value>
		[JsonProperty("lastSelectionDate")]
		public DateTime? LastSelectionDate { get; set; }

		/// <summary>
		/// Gets or sets the next selection date.
		/// </summary>
		/// <value>The next selection date.</value>
		[JsonProperty("nextSelectionDate")]
		public DateTime? NextSelectionDate { get; set; }

		/// <summary>
		/// Gets or sets the update allowable at request date.
		/// </summary>
		/// <value>The update allowable at request date.</value>
		[JsonProperty("updateAllowableAtRequestDate")]
		public bool? UpdateAllowableAtRequestDate { get; set; }

		/// <summary>
		/// Gets or sets the external reference identifier.
		/// </summary>
		/// <value>The external reference identifier.</value>
		[JsonProperty("externalReferenceId")]
		public string ExternalReferenceId { get; set; }

		/// <summary>
		/// Gets or sets the services.
		/// </summary>
		/// <value>The services.</value>
		[JsonProperty("services")]
		public SelectableService[] Services { get; set; }

		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		[JsonProperty("id")]
		public long? Id { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		[JsonProperty("description")]
		public string Description { get; set; }
	}
}

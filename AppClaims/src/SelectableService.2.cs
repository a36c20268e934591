using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// Generic question service.
	/// </summary>
	public sealed class SelectableService
	{
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[JsonProperty("name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the service selection code.
		/// </summary>
		/// <value>The service selection code.</value>
		[JsonProperty("serviceSelectionCode")]
		public string ServiceSelectionCode { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see
		/// cref="T:App.Claims.SelectableService"/> is selected.
		/// </summary>
		/// <value><c>true</c> if is selected; otherwise, <c>false</c>.</value>
		[JsonProperty("isSelected")]
		public bool IsSelected { get; set; }

		/// <summary>
		/// Gets or sets the display order.
		/// </summary>
		/// <value>The display order.</value>
		[JsonProperty("displayOrder")]
		public int DisplayOrder { get; set; }

		/// <summary>
		/// Gets or sets the claim group codes.
		/// </summary>
		/// <value>The claim group codes.</value>
		[JsonProperty("claimGroupCodes")]
		public string[] ClaimGroupCodes { get; set; }
	}
}

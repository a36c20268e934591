using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// File upload status response.
	/// </summary>
	public sealed class UploadBatchStatus
	{
		/// <summary>
		/// Gets or sets the file statuses.
		/// </summary>
		/// <value>The file statuses.</value>
		[JsonProperty(PropertyName = "fileStatuses")]
		public UploadImage[] FileStatuses { get; set; }

		/// <summary>
		/// Gets or sets the overall status.
		/// </summary>
		/// <value>The overall status.</value>
		[JsonProperty("overallStatus")]
		[JsonConverter(typeof(SafeStringEnumConverter))]
		public UploadStatus? OverallStatus { get; set; }
	}
}

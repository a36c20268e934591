using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// File upload status response file status.
	/// </summary>
	public sealed class FileUploadStatus
	{
		/// <summary>
		/// Gets or sets the type of the upload.
		/// </summary>
		/// <value>The type of the upload status.</value>
		[JsonProperty(PropertyName = "status")]
		[JsonConverter(typeof(SafeStringEnumConverter))]
		public UploadImageStatus? UploadStatus { get; set; }

		/// <summary>
		/// Gets or sets the name of the file.
		/// </summary>
		/// <value>The name of the file.</value>
		[JsonProperty(PropertyName = "fileName")]
		public string FileName { get; set; }
	}
}

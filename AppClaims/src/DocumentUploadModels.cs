using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Document upload response.
    /// </summary>
    public sealed class UploadResult
    {
        /// <summary>
        /// Gets or sets the overall upload status.
        /// </summary>
        [JsonConverter(typeof(LenientStringEnumConverter))]
        [JsonProperty(PropertyName = "overallStatus")]
        public UploadStatus? OverallStatus { get; set; }

        /// <summary>
        /// Gets or sets the upload statuses.
        /// </summary>
        [JsonProperty(PropertyName = "fileStatuses")]
        public UploadedFileStatus[] UploadSummary { get; set; }
    }

    /// <summary>
    /// Upload image status.
    /// </summary>
    public sealed class UploadImage
    {
        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [JsonConverter(typeof(LenientStringEnumConverter))]
        [JsonProperty("status")]
        public UploadImageStatus? Status { get; set; }
    }
}

/*
 * Upload status payloads hold an overall status plus per-file entries, with enum strings read
 * through LenientStringEnumConverter into nullable enums.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class UploadStatusReport
    {
        [JsonProperty("overallStatus")]
        [JsonConverter(typeof(LenientStringEnumConverter))]
        public UploadStatus? OverallStatus { get; set; }

        /// <summary>
        /// Typed as UploadImage, not as the UploadedFileStatus class declared below.
        /// </summary>
        [JsonProperty("fileStatuses")]
        public UploadImage[] FileStatuses { get; set; }
    }

    public sealed class UploadedFileStatus
    {
        [JsonProperty(PropertyName = "status")]
        [JsonConverter(typeof(LenientStringEnumConverter))]
        public UploadImageStatus? UploadStatus { get; set; }

        [JsonProperty(PropertyName = "fileName")]
        public string FileName { get; set; }
    }
}

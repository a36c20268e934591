using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    /// <summary>
    /// Claim response body trimming.
    /// </summary>
    public sealed class ClaimResponse2
    {
        /// <summary>
        /// Gets or sets reference.
        /// </summary>
        [JsonProperty(PropertyName = "reference")]
        public string ClaimNumber { get; set; }

        /// <summary>
        /// Gets or sets submitted date.
        /// </summary>
        [JsonProperty(PropertyName = "submittedDate")]
        public DateTime SubmittedDate { get; set; }

        /// <summary>
        /// Gets or sets result.
        /// </summary>
        [JsonProperty(PropertyName = "result")]
        public ClaimResult ClaimResult { get; set; }

        /// <summary>
        /// Gets or sets item results.
        /// </summary>
        [JsonProperty(PropertyName = "itemResults")]
        public ClaimResult2[] ItemResults { get; set; }

        /// <summary>
        /// Gets or sets upload response.
        /// </summary>
        [JsonProperty(PropertyName = "uploadResponse")]
        public UploadResult FileUploadResponse { get; set; }
    }

    /// <summary>
    /// Result response trimming.
    /// </summary>
    public sealed class ClaimResult
    {
        /// <summary>
        /// Gets or sets result code.
        /// </summary>
        [JsonProperty("resultCode")]
        public string ResultCode { get; set; }

        /// <summary>
        /// Gets or sets result message.
        /// </summary>
        [JsonProperty("resultMessage")]
        public string ResultMessage { get; set; }

        /// <summary>
        /// Gets or sets result status.
        /// </summary>
        [JsonProperty("resultStatus")]
        [JsonConverter(typeof(ClaimResultStatusConverter))]
        public ClaimResultStatus ResultStatus { get; set; }
    }
}

/*
 * Holds verified user details read from JSON and renders them as multi-line text.
 */
namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
    using Newtonsoft.Json;

    internal sealed class VerifiedUserDetails2
    {
        [JsonProperty("status"), JsonConverter(typeof(NullableEnumConverter))]
        public VerifiedUserDetailsStatus? Status { get; set; }

        [JsonProperty("suffix")]
        public int Suffix { get; set; }

        [JsonProperty("defaultEmailAddress")]
        public string DefaultEmailAddress { get; set; }

        [JsonProperty("isEmailValidLoginId")]
        public bool IsEmailValidLoginId { get; set; }

        /// <summary>
        /// Writes one Name: value line per property joined by \n; a null Status prints null, while
        /// a null DefaultEmailAddress prints nothing, e.g. Status: null\nSuffix:
        /// 3\nDefaultEmailAddress: \nIsEmailValidLoginId: False.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(this.Status)}: {this.Status?.ToString() ?? "null"}\n" +
                   $"{nameof(this.Suffix)}: {this.Suffix}\n" +
                   $"{nameof(this.DefaultEmailAddress)}: {this.DefaultEmailAddress}\n" +
                   $"{nameof(this.IsEmailValidLoginId)}: {this.IsEmailValidLoginId}";
        }
    }
}

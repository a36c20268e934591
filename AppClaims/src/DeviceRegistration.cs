/*
 * Carries the JSON form of a live device registration, tying an app installation and its push
 * handle to a hashed membership identifier.
 */
namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    internal sealed class DeviceRegistration
    {
        /// <summary>
        /// The property name says Installations but the JSON key is singular, so renaming the
        /// property leaves the key unchanged.
        /// </summary>
        [JsonProperty("mobileAppInstallationTag")]
        public string MobileAppInstallationsTag { get; set; }

        [JsonProperty("mobileAppId")]
        public int MobileAppId { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        /// <summary>
        /// Unlike the deleted form, this keeps the raw handle next to its hash.
        /// </summary>
        [JsonProperty("pnsHandle")]
        public string PnsHandle { get; set; }

        [JsonProperty("pnsHandleHash")]
        public string PnsHandleHash { get; set; }

        [JsonProperty("hashedMembershipIdentifier")]
        public string HashedMembershipIdentifier { get; set; }

        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
    }
}

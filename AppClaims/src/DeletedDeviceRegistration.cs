/*
 * Carries the JSON form of a removed device registration, holding only hashes of the membership
 * identifier and PNS handle along with the app id, platform and deletion time.
 */
namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    internal sealed class DeletedDeviceRegistration
    {
        [JsonProperty("hashedMembershipIdentifier")]
        public string HashedMembershipIdentifier { get; set; }

        [JsonProperty("mobileAppInstallationTag")]
        public string MobileAppInstallationTag { get; set; }

        [JsonProperty("mobileAppId")]
        public int MobileAppId { get; set; }

        [JsonProperty("platform")]
        public string Platform { get; set; }

        [JsonProperty("pnsHandleHash")]
        public string PnsHandleHash { get; set; }

        /// <summary>
        /// Not nullable, so JSON without deletedDate leaves DateTime.MinValue here.
        /// </summary>
        [JsonProperty("deletedDate")]
        public DateTime DeletedDate { get; set; }
    }
}

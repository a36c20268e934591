/*
 * Links an app installation tag to a hashed notification handle and its update time.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class PushRegistration
    {
        /// <summary>
        /// The property name is plural but binds to the singular JSON key.
        /// </summary>
        [JsonProperty("mobileAppInstallationTag")]
        public string MobileAppInstallationsTag { get; set; }

        [JsonProperty("pnsHandleHash")]
        public string PnsHandleHash { get; set; }

        [JsonProperty("updatedDate")]
        public DateTime UpdatedDate { get; set; }
    }
}

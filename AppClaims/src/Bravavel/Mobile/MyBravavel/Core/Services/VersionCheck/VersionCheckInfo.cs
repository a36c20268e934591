using System;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Services.VersionCheck
{
    /// <summary>
    /// Version check info
    /// </summary>
    internal sealed class VersionCheckInfo
    {
        /// <summary>
        /// Gets or sets the latest version available
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets expiry of this version in UTC
        /// </summary>
        /// <example>"2023-02-13T03:00:00.000Z"</example>
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Returns if the info has expired and needs a fresh check.
        /// </summary>
        [JsonIgnore]
        public bool IsExpired => this.ExpiryDate != null && this.ExpiryDate < DateTime.UtcNow;
    }
}

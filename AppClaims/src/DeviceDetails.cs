using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// Device details.
    /// </summary>
    public sealed class DeviceDetails
    {
        /// <summary>
        /// Gets or sets the member number.
        /// </summary>
        /// <value>The member number.</value>
        public string MemberNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the cover.
        /// </summary>
        /// <value>The name of the cover.</value>
        public string CoverName { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string OsVersion { get; set; }

        /// <summary>
        /// Gets or sets the make.
        /// </summary>
        /// <value>The make.</value>
        public string Make { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the app version.
        /// </summary>
        /// <value>The app version.</value>
        public string AppVersion { get; set; }

        /// <summary>
        /// Gets or sets the carrier.
        /// </summary>
        /// <value>The carrier.</value>
        public string Carrier { get; set; }

        /// <summary>
        /// Gets or sets the Wi-Fi/WWAN network.
        /// </summary>
        /// <value>The network.</value>
        public string Network { get; set; }

        /// <summary>
        /// Gets or sets the total disk space.
        /// </summary>
        /// <value>The total disk space.</value>
        public string TotalDisk { get; set; }

        /// <summary>
        /// Gets or sets the free disk space.
        /// </summary>
        /// <value>The free disk.</value>
        public string FreeDisk { get; set; }

        /// <summary>
        /// Gets or sets the power mode.
        /// </summary>
        /// <value>The power mode.</value>
        public string PowerMode { get; set; }

        /// <summary>
        /// Gets or sets the permissions.
        /// </summary>
        /// <value>The permissions.</value>
        public string[] Permissions { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Entries are joined with no separator between them, so each label follows the
            // previous value directly, e.g. "...: 123Cover name: ...". Null properties print as
            // empty text after the label.
            return $""
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsMemberNumber, MemberNumber)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsCoverName, CoverName)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsAppVersion, AppVersion)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsOSVersion, OsVersion)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsMake, Make)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsModel, Model)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsCarrier, Carrier)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsNetwork, Network)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsTotalDisk, TotalDisk)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsFreeDisk, FreeDisk)}"
                + $"{string.Format("{0}: {1}", AppResources.DeviceDetailsPowerMode, PowerMode)}"
                + $"{AppResources.DeviceDetailsPermissions}:"
                + $"{GetPlatformPermissions()}";
        }

        /// <summary>
        /// Gets the platform permissions.
        /// </summary>
        /// <returns>The platform permissions.</returns>
        private string GetPlatformPermissions()
        {
            // Permissions must be set before ToString or ToDetailsDictionary is called; a null
            // array throws NullReferenceException when its Length is read.
            var permissions = Permissions;
            var permissionsText = string.Empty;

            for (var i = 0; i < permissions.Length; i++)
            {
                var permission = permissions[i];

                // Every entry, including the last, is followed by ", ", so {"Camera", "Location"}
                // gives "Camera, Location, ". An empty array gives an empty string.
                permissionsText = $"{permissionsText}{permission}, ";
            }

            return permissionsText;
        }

        /// <summary>
        /// Converts to dictionary.
        /// </summary>
        /// <returns>The dictionary.</returns>
        public Dictionary<string, string> ToDetailsDictionary()
        {
            // The keys are localized resource strings. If two of them resolve to the same text,
            // the initializer throws ArgumentException because of the duplicate key.
            return new Dictionary<string, string>
            {
                { AppResources.DeviceDetailsMemberNumber, MemberNumber },
                { AppResources.DeviceDetailsCoverName, CoverName },
                { AppResources.DeviceDetailsAppVersion, AppVersion },
                { AppResources.DeviceDetailsOSVersion, OsVersion },
                { AppResources.DeviceDetailsMake, Make },
                { AppResources.DeviceDetailsModel, Model },
                { AppResources.DeviceDetailsCarrier, Carrier },
                { AppResources.DeviceDetailsNetwork, Network },
                { AppResources.DeviceDetailsTotalDisk, TotalDisk },
                { AppResources.DeviceDetailsFreeDisk, FreeDisk },
                { AppResources.DeviceDetailsPowerMode, PowerMode },
                { AppResources.DeviceDetailsPermissions, GetPlatformPermissions() },
            };
        }
    }
}

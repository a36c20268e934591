using System.Collections.Generic;
using Android.OS;

namespace App.Claims
{
    /// <summary>
    /// This class holds a hard-coded list of device models.
    /// </summary>
    internal sealed class DeviceModels
    {
        private static readonly List<string> affectedDeviceTypes = new()
        {
            "LINWIN",
        };

        /// <summary>
        /// Returns whether the model of the current device is in the list.
        /// </summary>
        public static bool IsKnownDevice()
        {
            // Exact, case-sensitive match on Build.Model; any other spelling is not recognised.
            return affectedDeviceTypes.Contains(Build.Model);
        }
    }
}

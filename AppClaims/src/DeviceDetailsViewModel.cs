namespace App.Claims
{
    /// <summary>
    /// DTO for Device Details.
    /// </summary>
    public sealed class DeviceDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// NavigationParameters key to be used
        /// </summary>
        public const string DeviceDetailsKey = "devicedetails";

        /// <summary>
        /// Gets or sets DiagnosticInfo
        /// </summary>
        public DeviceDetails DiagnosticInfo { get; set; }
    }
}

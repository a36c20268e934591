namespace App.Claims
{
    using System;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

    /// <summary>
    /// Session monitor reporting the security status.
    /// </summary>
    internal sealed class UpdatePreserver : SessionMonitor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdatePreserver"/> class.
        /// </summary>
        /// <param name="logoutService">Logout service.</param>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="loggingService">Logger.</param>
        /// <param name="sharedMessenger">App messenger.</param>
        public UpdatePreserver(Lazy<ILogoutService> logoutService, Lazy<IExtendedDialogService> dialogService, Lazy<ILoggingService> loggingService, Lazy<ISharedMessenger> sharedMessenger)
            : base(logoutService, dialogService, loggingService, sharedMessenger)
        {
        }

        /// <summary>
        /// Reports a not secure status.
        /// </summary>
        [global::Android.Runtime.Preserve]
        public static void PreserveUpdateFlowEntry()
        {
            // Reports NotSecure to SessionMonitor; the Preserve attribute keeps this otherwise
            // unreferenced entry point from being removed by the linker.
            NotifySecurityStatus(SecurityStatus.NotSecure);
        }

        /// <summary>
        /// Reports a secure status.
        /// </summary>
        [global::Android.Runtime.Preserve]
        public static void PreserveUpdateCheckEntry()
        {
            // Counterpart that reports Secure, also kept by the linker through Preserve.
            NotifySecurityStatus(SecurityStatus.Secure);
        }
    }
}

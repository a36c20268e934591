using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;

namespace App.Claims
{
    /// <summary>
    /// The crash reporter: starts crash reporting once and sends handled errors with their attachments.
    /// </summary>
    internal sealed class UploadService : CrashReporterBase
    {
        public UploadService(Lazy<IStorageService> encryptedPreferences, Lazy<FallbackStoreFactory> enterpriseEncryptedPreferences)
            : base(encryptedPreferences, enterpriseEncryptedPreferences)
        {
        }

        public override void Initialise()
        {
            if (this.IsInitialised)
            {
                return;
            }

            AppCenter.Start(typeof(Crashes));
            this.IsInitialised = true;
        }
    }
}

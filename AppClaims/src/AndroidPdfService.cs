/*
 * Opens a local PDF file in an external Android viewer app and checks the storage or media
 * permissions needed to do so. The constructor builds a FileProvider authority from the app's
 * package name. ShowPdf uses that authority to turn the file path into a content URI. It then
 * grants read access on that URI to every activity that can handle the view intent and starts the
 * viewer. If no viewer exists, it shows a localized message. CanViewPdf asks the package manager
 * whether any activity matches a PDF view intent.
 */
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

namespace App.Claims
{
    public class AndroidPdfService : PdfViewerBase
    {
        private const string PdfMimeType = "application/pdf";

        /// <summary>
        /// Authority passed to FileProvider.GetUriForFile, formed as the package name plus
        /// ".fileprovider"; if PackageManager is null the package name part is empty.
        /// </summary>
        private readonly string _packageName;
        private readonly Lazy<IUserFeedbackService> _userFeedbackService;

        public AndroidPdfService(
            Lazy<IDocumentDownloader> documentDownloader,
            Lazy<IAppPaths> appPaths,
            Lazy<IFileSystem> fileSystem,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IDeviceService> deviceService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IBackstackNavigationService> navigationService)
            : base(
                documentDownloader,
                appPaths,
                fileSystem,
                userFeedbackService,
                deviceService,
                exceptionLogger,
                navigationService)
        {
            _userFeedbackService = userFeedbackService;
            var context = Android.App.Application.Context;
            var pInfo = context.PackageManager?.GetPackageInfo(context.PackageName, 0);
            _packageName = $"{pInfo?.PackageName}.fileprovider";
        }

        public override bool CanViewPdf
        {
            get
            {
                // The probe intent carries only the MIME type and no data, so the result says
                // whether any app claims to view PDFs at all.
                var intent = this.PrepareNewIntentToShowPdfContent();
                var context = Platform.CurrentActivity ?? Android.App.Application.Context;
                var resInfoList = context.PackageManager?.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
                // True only when the list is non-null and has at least one entry; a null
                // PackageManager gives false.
                return resInfoList is { Count: > 0 };
            }
        }

        /// <summary>
        /// Expression-bodied, so each read starts a fresh check and may show permission prompts
        /// again.
        /// </summary>
        public override Task<bool> AccessPermission => this.CheckPermission();

        public override void ShowPdf(string reportPath, string fileName)
        {
            var context = Platform.CurrentActivity ?? Android.App.Application.Context;

            var intent = this.PrepareNewIntentToShowPdfContent();
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            intent.SetFlags(ActivityFlags.NoHistory);

            var uri = FileProvider.GetUriForFile(context, _packageName, new Java.IO.File(reportPath));
            intent.SetData(uri);

            // The intent now has both type and data, so this lists the apps that can actually open
            // this URI; each one is granted read access in case it is not the one that ends up
            // handling the intent.
            var resInfoList = Android.App.Application.Context.PackageManager?.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            if (resInfoList is not null)
            {
                foreach (var resolveInfo in resInfoList)
                {
                    context.GrantUriPermission(resolveInfo.ActivityInfo!.PackageName, uri, ActivityFlags.GrantReadUriPermission);
                }
            }

            try
            {
                if (context is not null)
                {
                    // StartActivity throws ActivityNotFoundException when nothing handles the
                    // intent, which is caught below.
                    context.StartActivity(intent);
                }
            }
            catch (ActivityNotFoundException)
            {
                if (context is not null)
                {
                    // Reports the failure through the user feedback service with a localized
                    // resource string instead of letting the exception escape.
                    var noAppErrorMessage = context.GetString(Resource.String.noApplicationFoundMessage);
                    _userFeedbackService.Value.ShowMessage(noAppErrorMessage, string.Empty);
                }
            }
        }

        private async Task<bool> CheckPermission()
        {
            PermissionStatus finalState;
            // On Android 11 (API level R, 30) and later only the Media permission is checked; on
            // older versions both StorageRead and StorageWrite are required.
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.R)
            {
                finalState = await CheckPermissions<Microsoft.Maui.ApplicationModel.Permissions.Media>();
            }
            else
            {
                // The two checks run one after the other, so the read prompt, if any, appears
                // before the write prompt.
                var state = await CheckPermissions<Microsoft.Maui.ApplicationModel.Permissions.StorageRead>();
                var stateW = await CheckPermissions<Microsoft.Maui.ApplicationModel.Permissions.StorageWrite>();

                // Any other combination counts as Denied; for example, read Granted and write
                // Denied gives Denied.
                finalState = state == PermissionStatus.Granted && stateW == PermissionStatus.Granted
                    ? PermissionStatus.Granted
                    : PermissionStatus.Denied;
            }

            return finalState == PermissionStatus.Granted;
        }

        /// <summary>
        /// Asks the user only when the permission is not already granted, and returns whatever the
        /// request yields.
        /// </summary>
        private async Task<PermissionStatus> CheckPermissions<T>() where T : Permissions.BasePermission, new()
        {
            var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<T>();
            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<T>();
            return status;
        }

        /// <summary>
        /// A new intent is built on every call, so flags and data added in ShowPdf never carry over
        /// into the CanViewPdf probe.
        /// </summary>
        private Intent PrepareNewIntentToShowPdfContent()
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetType(PdfMimeType);
            return intent;
        }
    }
}

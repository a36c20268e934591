/*
 * Opens a PDF file in another installed Android app and reports whether any such app exists,
 * sharing the file through a FileProvider content URI rather than a raw path. The constructor
 * derives the provider authority once from the package name. CanViewPdf and ShowPdf both start
 * from the same ACTION_VIEW intent typed as PDF, and ShowPdf grants read access on the URI to each
 * activity that can handle it before launching. AccessPermission runs the storage or media
 * permission prompts, choosing which by the running Android version.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Widget;
using System.IO;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using Microsoft.Maui.ApplicationModel;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace App.Claims
{
    public class AndroidPdfViewer : ViewerServiceBase
    {
        const string PdfMimeType = "application/pdf";
        /// <summary>
        /// Set to the package name plus ".fileprovider", so a package com.example.app gives
        /// com.example.app.fileprovider; it has to match a FileProvider authority declared in the
        /// app manifest for GetUriForFile to work.
        /// </summary>
        readonly string fileProviderAuthority;
        /// <summary>
        /// Kept here as well as in the base so ShowPdf can show the viewer-not-found message.
        /// </summary>
        readonly Lazy<IExtendedDialogService> dialogService;

        public AndroidPdfViewer(
            Lazy<IFileDownloader> fileDownloader,
            Lazy<AppPathProvider> pathProvider,
            Lazy<FileService> fileService,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService> loggingService,
            Lazy<INavigationService> navigationService) : base(
            fileDownloader, pathProvider, fileService, dialogService, deviceCapabilities, loggingService, navigationService)
        {
            this.dialogService = dialogService;

            var app = global::Android.App.Application.Context;
            // Flags of 0 ask for no extra package details, since only the package name is used.
            var packageInfo = app.PackageManager.GetPackageInfo(app.PackageName, 0);
            this.fileProviderAuthority = $"{packageInfo?.PackageName}.fileprovider";
        }

        public override bool CanViewPdf
        {
            get
            {
                var intent = this.CreateViewIntent();

                // Falls back to the application context when no activity is current.
                var appContext = Platform.CurrentActivity ?? global::Android.App.Application.Context;
                var list = appContext.PackageManager.QueryIntentActivities(
                    intent, global::Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
                // True when at least one activity resolves the default-category PDF view intent.
                return list != null && list.Count > 0;
            }
        }

        /// <summary>
        /// Each read of this property starts a new check and may prompt the user again if the
        /// permission is still not granted.
        /// </summary>
        public override Task<bool> AccessPermission
        {
            get
            {
                return this.RequestAccessPermissionAsync();
            }
        }

        public override void ShowPdf(string pdfPath, string title)
        {
            var context = Platform.CurrentActivity ?? global::Android.App.Application.Context;
            global::Android.Net.Uri contentUri;

            var intent = this.CreateViewIntent();
            // The receiving app gets a content URI under this app's authority instead of a raw
            // file path.
            contentUri = FileProvider.GetUriForFile(context, this.fileProviderAuthority, new Java.IO.File(pdfPath));

            intent.SetData(contentUri);
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            intent.SetFlags(ActivityFlags.NoHistory);

            // Each package that can handle the intent is given read access to the URI explicitly,
            // so whichever viewer the user picks can open the file.
            var resInfoList = global::Android.App.Application.Context.PackageManager
                .QueryIntentActivities(intent, global::Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            foreach (var resolveInfo in resInfoList)
            {
                context.GrantUriPermission(
                    resolveInfo.ActivityInfo.PackageName, contentUri, ActivityFlags.GrantReadUriPermission);
            }

            try
            {
                // When no viewer handles the intent, ActivityNotFoundException is caught and a
                // localized message is shown with an empty title.
                context?.StartActivity(intent);
            }
            catch (global::Android.Content.ActivityNotFoundException)
            {
                if (context != null)
                {
                    var message = context.GetString(Resource.String.pdf_viewer_not_found);
                    this.dialogService.Value.ShowMessage(message, string.Empty);
                }
            }
        }

        /// <summary>
        /// On Android 11 (API 30) and above only the Media permission is asked for. Below that,
        /// both storage permissions must end up granted, so read granted with write denied gives
        /// false. Both are requested in turn, so the write prompt still appears after read is
        /// denied.
        /// </summary>
        async Task<bool> RequestAccessPermissionAsync()
        {
            // Check if device has Android 11 or greater
            if (Build.VERSION.SdkInt >= BuildVersionCodes.R)
            {
                var external_document_status = await this.CheckAndRequestPermissionAsync<Media>();
                return external_document_status == PermissionStatus.Granted;
            }

            var read_status = await this.CheckAndRequestPermissionAsync<StorageRead>();
            var write_status = await this.CheckAndRequestPermissionAsync<StorageWrite>();

            var permission_status = (read_status == PermissionStatus.Granted) && (write_status == PermissionStatus.Granted)
                ? PermissionStatus.Granted
                : PermissionStatus.Denied;

            return permission_status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Prompts only when the current status is not already Granted, and returns whatever status
        /// the prompt yields.
        /// </summary>
        async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>() where T : Microsoft.Maui.ApplicationModel.Permissions.BasePermission, new()
        {
            var status = await Permissions.CheckStatusAsync<T>();

            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<T>();
            }

            return status;
        }

        /// <summary>
        /// No data is set here: ShowPdf adds the content URI, while CanViewPdf resolves on the MIME
        /// type alone.
        /// </summary>
        Intent CreateViewIntent()
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetType(PdfMimeType);

            return intent;
        }
    }
}

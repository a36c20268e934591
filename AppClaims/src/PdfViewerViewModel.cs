/*
 * Shows a named PDF stream with its title, and lets the user share it by writing a copy to an app
 * temp subfolder and handing that file's path to the device share feature. LoadDocument must run
 * first, because the save step takes the file name from Title and the file content from Stream.
 * Services are wrapped in Lazy, so each is resolved only on first use. Sharing shows a wait
 * indicator and reports failure with a message dialog. An unsupported file type gets its own
 * dialog and an analytics event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Represents view model for the pdf viewer.
    /// </summary>
    public sealed class PdfViewerViewModel : DeactivatableBase
    {
        /// <summary>
        /// Defines the name of the pdf viewer page.
        /// </summary>
        public const string ViewerName = "pdfViewer";

        /// <summary>
        /// Subfolder of the app temp folder that holds the copy being shared.
        /// </summary>
        private const string TempDirectoryName = "Pdf-Temp";
        /// <summary>
        /// Used both as the suffix tested on the title and as the extension appended to it.
        /// </summary>
        private const string TempPdfName = "pdf";

        private readonly Lazy<FileService> fileSystem;
        private readonly Lazy<AppPathProvider> essentialsService;
        private readonly Lazy<IExtendedDialogService> alertService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IDeviceCapabilities> pdfViewerShare;
        private readonly Lazy<IMainThreadDispatcher> dispatcherService;
        private readonly Lazy<IAnalyticsTracker> analyticsService;

        /// <summary>
        /// Set only through LoadDocument; it is both the bound document content and the source
        /// written to disk when sharing.
        /// </summary>
        private Stream stream;
        private string title;
        private RelayCommand sharePdfCommand;

        public PdfViewerViewModel(
            Lazy<FileService> fileSystem,
            Lazy<AppPathProvider> essentialsService,
            Lazy<IExtendedDialogService> alertService,
            Lazy<ILoggingService> loggingService,
            Lazy<IDeviceCapabilities> pdfViewerShare,
            Lazy<IMainThreadDispatcher> dispatcherService,
            Lazy<IAnalyticsTracker> analyticsService)
        {
            this.fileSystem = fileSystem;
            this.essentialsService = essentialsService;
            this.alertService = alertService;
            this.loggingService = loggingService;
            this.pdfViewerShare = pdfViewerShare;
            this.dispatcherService = dispatcherService;
            this.analyticsService = analyticsService;
        }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return this.title;
            }

            private set
            {
                // Assigned through the base SetProperty rather than directly.
                this.SetProperty(ref this.title, value);
            }
        }

        /// <summary>
        /// Gets the stream.
        /// </summary>
        /// <value>
        /// The stream.
        /// </value>
        public Stream Stream
        {
            get
            {
                return this.stream;
            }

            private set
            {
                this.SetProperty(ref this.stream, value);
            }
        }

        /// <summary>
        /// Gets share pdf command.
        /// </summary>
        public RelayCommand SharePdfCommand => this.sharePdfCommand ?? (this.sharePdfCommand = new RelayCommand(this.SharePdfCommandHandler));

        /// <summary>
        /// Loads the document.
        /// </summary>
        /// <param name="namedStream">The document data.</param>
        public void LoadDocument(NamedStream namedStream)
        {
            // Both values are replaced together, so a later share uses this document's name and
            // data.
            this.Stream = namedStream.Data;
            this.Title = namedStream.Name;
        }

        /// <summary>
        /// Reports that the type of the document is not supported.
        /// </summary>
        public void ReportUnknownFileType()
        {
            // The dialog is queued on the main thread and not awaited, so the analytics event
            // below is logged without waiting for the user to dismiss it.
            this.dispatcherService.Value.BeginInvokeOnMainThread(() => this.InvokeUnsupportedTypeErrorMessageAsync());

            this.analyticsService.Value.LogEvent(
                AnalyticsEvents.PdfViewerError,
                new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(AnalyticsEvents.FilenameParameter, this.Title),
                        new KeyValuePair<string, string>(AnalyticsEvents.ErrorMessageParameter, AppResources.InboxUnknownFileTypeMessage),
                    });
        }

        private async Task InvokeUnsupportedTypeErrorMessageAsync()
        {
            await this.alertService.Value.ShowMessage(AppResources.CouldNotOpenFileDescription, AppResources.CouldNotOpenFileTitle, AppResources.OkButton, null);
        }

        private async Task SaveAndSharePdfAsync()
        {
            // With nothing loaded, or the Stream.Null singleton, the method returns before any
            // wait indicator or message appears.
            if (this.Stream == null || this.Stream == Stream.Null)
            {
                return;
            }

            // These two values decide the outcome in the finally block: sharing happens only if no
            // exception was caught and the file exists at path.
            var shareFile = true;
            string path = string.Empty;

            try
            {
                try
                {
                    await this.alertService.Value.ShowWaitAsync();

                    // The copy goes to TempDirectoryName under the absolute form of the provider's
                    // temp folder.
                    var fileDir = Path.Combine(this.essentialsService.Value.MakeAbsolute(this.essentialsService.Value.TempFolder), TempDirectoryName);
                    var fileName = this.Title;

                    // A title that does not end in "pdf" (ignoring case) gets ".pdf" appended, so
                    // "Claim" becomes "Claim.pdf" and "Claim.PDF" stays unchanged.
                    if (!this.Title.EndsWith(TempPdfName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        fileName = $"{this.Title}.{TempPdfName}";
                    }

                    path = Path.Combine(fileDir, fileName);

                    // A copy left from an earlier share of the same title is deleted before the
                    // new write.
                    if (this.fileSystem.Value.Exists(path))
                    {
                        this.fileSystem.Value.Delete(path);
                    }

                    await this.fileSystem.Value.WriteFileAsync(this.Stream, path);
                }
                catch (Exception e)
                {
                    // The exception is logged and not rethrown; clearing shareFile and removing
                    // any partly written file sends the finally block to the error message.
                    await this.loggingService.Value.LogHandledExceptionAsync(e);

                    shareFile = false;

                    if (this.fileSystem.Value.Exists(path))
                    {
                        this.fileSystem.Value.Delete(path);
                    }
                }
            }
            finally
            {
                // Dismissed whatever the result, before either the share sheet or the error dialog
                // is shown.
                await this.alertService.Value.DismissWaitAsync();

                if (shareFile && this.fileSystem.Value.Exists(path))
                {
                    // The share feature receives the path on disk, not the stream.
                    this.pdfViewerShare.Value.ShowShareFile(path);
                }
                else
                {
                    // Something have gone wrong
                    await this.alertService.Value.ShowMessage(AppResources.SomethingWentWrongDescription, AppResources.SomethingWentWrongTitle, AppResources.OkButton, null);
                }
            }
        }

        /// <summary>
        /// RelayCommand takes a synchronous delegate, so this async void handler starts the
        /// save-and-share flow.
        /// </summary>
        private async void SharePdfCommandHandler()
        {
            await this.SaveAndSharePdfAsync();
        }
    }
}

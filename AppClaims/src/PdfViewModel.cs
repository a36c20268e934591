/*
 * Holds a PDF stream and a title received through navigation arguments, and lets the user share
 * that PDF by first copying it to a temporary file. ApplyNavigationArgs sets Stream and Title, and
 * the share command later reads both. Sharing writes the stream into a fixed subfolder of the
 * app's temp folder, adding a pdf extension when the title lacks one, then passes the file to the
 * device's share feature. Each service is wrapped in Lazy, so it is resolved only on the first use
 * of Value. A separate path reports an unsupported file type with a snackbar and an analytics
 * event.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;

namespace App.Claims
{
    /// <summary>
    /// Pdf Viewer.
    /// </summary>
    public sealed class PdfViewModel : ViewModelBase
    {
        /// <summary>
        /// View Model Location for the view.
        /// </summary>
        public const string ViewerName = "pdfViewer";
        /// <summary>
        /// Subfolder of the app temp folder that every share writes into; a file with the same name
        /// from an earlier share is replaced.
        /// </summary>
        private const string TempFolderName = "Pdf-Temp";
        /// <summary>
        /// Holds no dot and is compared case-insensitively, so titles such as "Claim.PDF" or
        /// "reportpdf" are used unchanged.
        /// </summary>
        private const string PdfExtension = "pdf";
        private readonly Lazy<IFileSystem> fileSystem;
        private readonly Lazy<IAppPaths> appPaths;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IAnalyticsService> analyticsService;

        private Stream stream;
        private string title;

        private RelayCommand sharePdfCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfViewModel"/> class.
        /// </summary>
        /// <param name="fileSystem">File system.</param>
        /// <param name="appPaths">Path provider.</param>
        /// <param name="userFeedbackService">User feedback service.</param>
        /// <param name="exceptionLogger">Exception logger.</param>
        /// <param name="deviceService">Device service used to share files.</param>
        /// <param name="mainThreadDispatcher">Main thread dispatcher.</param>
        /// <param name="analyticsService">Analytics.</param>
        public PdfViewModel(
            Lazy<IFileSystem> fileSystem,
            Lazy<IAppPaths> appPaths,
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IDeviceService> deviceService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IAnalyticsService> analyticsService)
        {
            this.fileSystem = fileSystem;
            this.appPaths = appPaths;
            this.userFeedbackService = userFeedbackService;
            this.exceptionLogger = exceptionLogger;
            this.deviceService = deviceService;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.analyticsService = analyticsService;
        }

        /// <summary>
        /// Gets name of the pdf.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            private set
            {
                this.SetProperty(ref this.title, value);
            }
        }

        /// <summary>
        /// Gets Stream of the PDF.
        /// </summary>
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
        /// Gets the command to share the pdf externally.
        /// </summary>
        public RelayCommand SharePdfCommand => this.sharePdfCommand ??= new RelayCommand(this.SharePdf);

        /// <summary>
        /// Applies the content to display.
        /// </summary>
        /// <param name="source">Content and its name.</param>
        public void ApplyNavigationArgs(ContentSource source)
        {
            // Title takes the source's ContentType value, and SharePdfAsync uses it as the shared
            // file name.
            this.Stream = source.Content;
            this.Title = source.ContentType;
        }

        /// <summary>
        /// Informs the user that the file type is not supported and records it in analytics.
        /// </summary>
        public void ReportUnknownFileType()
        {
            // BeginInvoke queues the snackbar on the main thread without waiting, so the analytics
            // event below is logged straight away.
            this.mainThreadDispatcher.Value.BeginInvokeOnMainThread(this.ShowUnknownFileTypeSnackBar);

            // The event payload pairs the current title with the unsupported-type message.
            this.analyticsService.Value.LogEvent(StringTable.Text376, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text019, this.Title),
                new KeyValuePair<string, string>(StringTable.Text014, AppResources.InboxUnknownFileTypeMessage),
            });
        }

        /// <summary>
        /// Builds the temp file and shares it; any exception while building it is logged and ends
        /// in a generic error dialog instead of propagating.
        /// </summary>
        private async Task SharePdfAsync()
        {
            // With no stream, or Stream.Null, it returns before showing the wait indicator, so no
            // error dialog appears either.
            if (this.Stream == null || this.Stream == Stream.Null)
            {
                return;
            }

            // Declared outside both try blocks so the catch and the finally can read them.
            var canShare = true;
            var file = string.Empty;

            try
            {
                try
                {
                    await this.userFeedbackService.Value.ShowWaitAsync();
                    var temp = Path.Combine(this.appPaths.Value.MakeAbsolute(this.appPaths.Value.TempFolder), TempFolderName);
                    var pdfFileName = this.Title;
                    // For example, the title "Claim" becomes "Claim.pdf". A null Title throws
                    // here, and the catch below logs it.
                    if (!this.Title.EndsWith(PdfExtension, StringComparison.InvariantCultureIgnoreCase))
                    {
                        pdfFileName = $"{this.Title}.{PdfExtension}";
                    }

                    file = Path.Combine(temp, pdfFileName);

                    // Removes a file left by an earlier share with the same name before writing
                    // the new one.
                    if (this.fileSystem.Value.Exists(file))
                    {
                        this.fileSystem.Value.Delete(file);
                    }

                    await this.fileSystem.Value.WriteFileAsync(this.Stream, file);
                }
                catch (Exception ex)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
                    canShare = false;
                    // Deletes a partly written file so the finally block cannot find it and share
                    // it.
                    if (this.fileSystem.Value.Exists(file))
                    {
                        this.fileSystem.Value.Delete(file);
                    }
                }
            }
            finally
            {
                // Runs on success and failure alike, so the wait indicator is dismissed before the
                // share sheet or the error dialog appears.
                await this.userFeedbackService.Value.DismissWaitAsync();
                // Shares only when nothing failed and the file exists; every other case shows the
                // generic error message.
                if (canShare && this.fileSystem.Value.Exists(file))
                {
                    this.deviceService.Value.ShowShareFile(file);
                }
                else
                {
                    await this.userFeedbackService.Value.ShowMessage(AppResources.GenericErrorDialogMessage, AppResources.GenericErrorDialogTitle);
                }
            }
        }

        /// <summary>
        /// RelayCommand takes a synchronous action, so this async void wrapper starts the share and
        /// returns to the command at the first await.
        /// </summary>
        private async void SharePdf()
        {
            await this.SharePdfAsync();
        }

        private void ShowUnknownFileTypeSnackBar()
        {
            this.userFeedbackService.Value.ShowSnackBar(AppResources.InboxUnknownFileTypeMessage, SnackBarStyle.Default);
        }
    }
}

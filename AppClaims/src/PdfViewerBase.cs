namespace App.Claims
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Application.Services.Navigation;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Pdf viewer service base.
    /// </summary>
    public abstract class PdfViewerBase : IPdfViewer
    {
        private const string PdfMediaType = "application/pdf";
        private const string ContentTypeHeader = "Content-Type";
        private readonly Lazy<IDocumentDownloader> documentDownloader;
        private readonly Lazy<IAppPaths> appPaths;
        private readonly Lazy<IFileSystem> fileSystem;
        private readonly Lazy<IDeviceService> deviceService;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IBackstackNavigationService> navigationService;
        /// <summary>
        /// Only these two schemes are queried for a content type; any other scheme is treated as
        /// not a PDF and is handed to the browser.
        /// </summary>
        private readonly string[] documentAuthorizedSchemeArray = { Uri.UriSchemeHttp, Uri.UriSchemeHttps };
        private string password;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfViewerBase"/> class.
        /// </summary>
        /// <param name="documentDownloader">document downloader.</param>
        /// <param name="appPaths">app paths.</param>
        /// <param name="fileSystem">file system.</param>
        /// <param name="userFeedbackService">user feedback service.</param>
        /// <param name="deviceService">device service.</param>
        /// <param name="exceptionLogger">exception logger.</param>
        /// <param name="navigationService">navigation service.</param>
        protected PdfViewerBase(Lazy<IDocumentDownloader> documentDownloader, Lazy<IAppPaths> appPaths, Lazy<IFileSystem> fileSystem, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IDeviceService> deviceService, Lazy<IExceptionLogger> exceptionLogger, Lazy<IBackstackNavigationService> navigationService)
        {
            this.documentDownloader = documentDownloader;
            this.appPaths = appPaths;
            this.fileSystem = fileSystem;
            this.userFeedbackService = userFeedbackService;
            this.deviceService = deviceService;
            this.exceptionLogger = exceptionLogger;
            this.navigationService = navigationService;
        }

        /// <summary>
        /// Gets a value indicating whether can view pdf.
        /// </summary>
        public abstract bool CanViewPdf { get; }

        /// <summary>
        /// Gets the access permission.
        /// </summary>
        public abstract Task<bool> AccessPermission { get; }

        /// <summary>
        /// Shows the pdf.
        /// </summary>
        /// <param name="filePath">file path.</param>
        /// <param name="password">password of the document.</param>
        public abstract void ShowPdf(string filePath, string password);

        /// <summary>
        /// Downloads the and view pdf async.
        /// </summary>
        /// <returns>The and view pdf async.</returns>
        /// <param name="uri">URI.</param>
        /// <param name="errorMessage">message shown when the document cannot be shown.</param>
        public Task DownloadAndViewPdfAsync(Uri uri, string errorMessage)
        {
            // An empty file name makes GetLocalFilePath derive the name from the URI path or
            // generate one.
            return this.DownloadAndViewPdfAsync(uri, errorMessage, string.Empty);
        }

        /// <summary>
        /// Downloads the and view pdf async.
        /// </summary>
        /// <returns>The and view pdf async.</returns>
        /// <param name="uri">URI.</param>
        /// <param name="errorMessage">message shown when the document cannot be shown.</param>
        /// <param name="username">username</param>
        /// <param name="password">password</param>
        public Task DownloadAndViewPdfAsync(Uri uri, string errorMessage, string username, string password)
        {
            // The password is kept on the instance and is passed to ShowPdf only after a download
            // succeeds. The username is not used by this class.
            this.password = password;
            return this.DownloadAndViewPdfAsync(uri, errorMessage);
        }

        /// <summary>
        /// Downloads the and view pdf async.
        /// </summary>
        /// <returns>The and view pdf async.</returns>
        /// <param name="uri">URI.</param>
        /// <param name="errorMessage">message shown when the document cannot be shown.</param>
        /// <param name="fileName">file name.</param>
        public async Task DownloadAndViewPdfAsync(Uri uri, string errorMessage, string fileName)
        {
            /// Check if user can view any app
            if (!this.CanViewPdf)
            {
                await this.userFeedbackService.Value.ShowMessage(AppResources.PdfNoViewer, string.Empty);
                return;
            }

            /// Check if app has access permission
            var accessPermission = await this.AccessPermission;

            if (!accessPermission)
            {
                return;
            }

            string localFilePath = string.Empty;
            bool isPdf;

            try
            {
                await this.userFeedbackService.Value.ShowWaitAsync();

                // isPdf is assigned only inside the try. If the content-type check throws, the
                // exception leaves the method after the finally block, so the read of isPdf below
                // is never reached unassigned.
                isPdf = await this.IsValidPdfUriAsync(uri);

                if (isPdf)
                {
                    localFilePath = await this.DownloadAsync(uri, fileName);
                }
            }
            finally
            {
                // The wait indicator is dismissed on every path, including when the content-type
                // lookup or the download throws.
                await this.userFeedbackService.Value.DismissWaitAsync();
            }

            // Non-PDF content, a null URI and non-HTTP schemes all end up in the browser rather
            // than showing an error.
            if (!isPdf)
            {
                this.deviceService.Value.ShowWebPage(uri, false);
                return;
            }

            // DownloadAsync returns a path even when the download failed, and it deletes
            // zero-length files and the file of a failed download. Whether the file exists is
            // therefore the only success signal.
            if (!string.IsNullOrEmpty(localFilePath) && this.fileSystem.Value.Exists(localFilePath))
            {
                this.ShowPdf(localFilePath, this.password);
                return;
            }

            // An empty or null caller message falls back to the generic server error.
            errorMessage = string.IsNullOrEmpty(errorMessage) ? AppResources.GenericServerError : errorMessage;

            await this.userFeedbackService.Value.ShowMessage(errorMessage, string.Empty);
        }

        /// <summary>
        /// Views the pdf from stream async.
        /// </summary>
        /// <returns>The pdf from stream async.</returns>
        /// <param name="stream">Stream.</param>
        /// <param name="fileName">File name.</param>
        public async Task ViewPdfFromStreamAsync(Stream stream, string fileName)
        {
            /// Check if user can view any app
            if (!this.CanViewPdf)
            {
                await this.userFeedbackService.Value.ShowMessage(AppResources.PdfNoViewer, string.Empty);
                return;
            }

            /// Check if app has access permission
            var accessPermission = await this.AccessPermission;

            if (!accessPermission)
            {
                return;
            }

            // The caller's file name is used as given. Unlike the download path, there is no
            // fallback name here.
            string localFilePath = Path.Combine(this.appPaths.Value.DownloadFolder, fileName);

            try
            {
                /// Show in then download
                await this.userFeedbackService.Value.ShowWaitAsync();

                // A write failure is swallowed once its partly written file is deleted. The outcome
                // is judged afterwards by whether a non-empty file exists.
                await this.fileSystem.Value.WriteFileAsync(stream, localFilePath);
            }
            catch (Exception)
            {
                this.fileSystem.Value.Delete(localFilePath);
            }
            finally
            {
                await this.userFeedbackService.Value.DismissWaitAsync();
            }

            if (this.fileSystem.Value.Exists(localFilePath))
            {
                // A zero-length file counts as a failed write and is removed, so the generic error
                // is shown instead of an empty viewer.
                if (this.fileSystem.Value.GetFileSize(localFilePath) == 0)
                {
                    this.fileSystem.Value.Delete(localFilePath);
                }
            }

            if (this.fileSystem.Value.Exists(localFilePath))
            {
                this.ShowPdf(localFilePath);
            }
            else
            {
                var message = AppResources.GenericServerError;

                await this.userFeedbackService.Value.ShowMessage(message, string.Empty);
            }
        }

        /// <summary>
        /// Shows the pdf.
        /// </summary>
        /// <param name="filePath">file path.</param>
        public void ShowPdf(string filePath)
        {
            // Files opened this way are shown without a password.
            this.ShowPdf(filePath, null);
        }

        /// <summary>
        /// Opens the pdf in Preview screen using the stream provided
        /// </summary>
        /// <param name="stream">Stream object containing the pdf to display</param>
        /// <param name="documentName">Pdf document name</param>
        public void OpenPdfInPreview(Stream stream, string documentName)
        {
            // The stream is passed to the preview screen as is. This method neither reads nor
            // disposes it.
            var navigationArgument = new ContentSource(stream, documentName);

            this.navigationService.Value.NavigateTo(NavigationConstants.PdfPreview, navigationArgument);
        }

        /// <summary>
        /// Downloads the async.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="uri">URI.</param>
        /// <param name="documentName">Document name.</param>
        private async Task<string> DownloadAsync(Uri uri, string documentName)
        {
            string localFilePath = string.Empty;

            try
            {
                localFilePath = this.GetLocalFilePath(documentName, uri);

                /// If the file already exits, delete it
                if (this.fileSystem.Value.Exists(localFilePath))
                {
                    // A copy left over from an earlier download is removed first. This keeps a
                    // stale file from passing the existence check if the new download fails.
                    this.fileSystem.Value.Delete(localFilePath);
                }

                await this.documentDownloader.Value.DownloadAsync(uri, localFilePath);

                if (this.fileSystem.Value.Exists(localFilePath))
                {
                    // An empty download is deleted so that callers see no file and report an
                    // error.
                    if (this.fileSystem.Value.GetFileSize(localFilePath) == 0)
                    {
                        this.fileSystem.Value.Delete(localFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                // A download that throws leaves no file, not even a partly written one. The
                // exception is logged and not rethrown, so the caller still receives the path.
                if (this.fileSystem.Value.Exists(localFilePath))
                {
                    this.fileSystem.Value.Delete(localFilePath);
                }

                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }

            return localFilePath;
        }

        /// <summary>
        /// Get the local file path to save the new file.
        /// </summary>
        /// <param name="documentName">Name of the document.</param>
        /// <param name="uri">URI of the file to save.</param>
        /// <returns>The local file path to save the pdf.</returns>
        private string GetLocalFilePath(string documentName, Uri uri)
        {
            var localFileName = documentName;

            if (string.IsNullOrEmpty(localFileName))
            {
                var uriPath = uri.AbsolutePath;

                // Only a URI path ending in ".pdf" (in any case) supplies the name. For example,
                // "/docs/Claim.PDF" gives "Claim.PDF", while "/docs/view" leaves the name empty.
                if (uriPath.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    localFileName = Path.GetFileName(uriPath);
                }

                if (string.IsNullOrEmpty(localFileName))
                {
                    // The fallback is a new GUID with no dashes plus ".pdf", so it has 32 hex
                    // characters before the extension. Each call gets a fresh name.
                    localFileName = Guid.NewGuid().ToString("N") + ".pdf";
                }
            }

            return Path.Combine(this.appPaths.Value.DownloadFolder, localFileName);
        }

        private async Task<bool> IsValidPdfUriAsync(Uri uri)
        {
            // The schemes are compared ordinally and case-sensitively. Uri reports its scheme in
            // lower case, which matches the lower-case constants.
            if (uri != null && this.documentAuthorizedSchemeArray.Any(s => s.Equals(uri.Scheme)))
            {
                var contentType = await this.documentDownloader.Value.GetContentTypeAsync(uri);
                // This requires an exact ordinal match. A value with parameters such as
                // "application/pdf; charset=binary", or one in different case, counts as not a
                // PDF.
                return PdfMediaType.Equals(contentType);
            }

            return false;
        }
    }
}

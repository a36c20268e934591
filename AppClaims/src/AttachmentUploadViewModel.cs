/*
 * Validates, prepares and adds user-chosen files to an observable attachment list, and deletes the
 * cached files of removed items. PickAttachmentsAsync shows the file sources, and
 * ProcessSelectedSource passes the chosen file to AddAttachmentAsync. That method checks the file
 * type by extension or by its contents, then checks images and replaces them with a resized copy.
 * It compares the size with a configured maximum that is read once at construction, then adds the
 * item on the main thread and validates Attachments. A collection-change handler keeps
 * IsAttachmentsEmpty current and deletes files on removal until Dispose unhooks it.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;

namespace App.Claims
{
    /// <summary>
    /// The self-referencing constraint lets ValidateProperty take an expression such as x =&gt;
    /// x.Attachments typed to the derived class.
    /// </summary>
    public abstract class AttachmentUploadViewModel<T> : ValidatableModel<T>
         where T : AttachmentUploadViewModel<T>
    {
        private const string PDFExtension = "pdf";
        /// <summary>
        /// Entries are compared after dots are stripped and the value is lowercased, so "Scan.JPG"
        /// matches "jpg".
        /// </summary>
        private static readonly string[] Extensions = { "pdf", "png", "jpg", "jpeg", "bmp" };
        /// <summary>
        /// Every AddAttachmentAsync awaits this same task, so the configuration is read once and
        /// later awaits return the stored result.
        /// </summary>
        protected readonly Task<long> MaxFileSizeTask;
        private readonly Lazy<IUserFeedbackService> dialogService;
        private readonly Lazy<IFileSourceProvider> oSHCClaimScreenActionSourcesModel;
        private readonly Lazy<IImageProcessor> easyFileUploader;
        private readonly Lazy<IFileSystem> fileService;
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<IMainThreadDispatcher> mainThread;
        private readonly ObservableCollection<UploadItem> attachments = new ObservableCollection<UploadItem>();
        private bool isAttachmentsEmpty = true;

        protected AttachmentUploadViewModel(
            Lazy<IUserFeedbackService> dialogService,
            Lazy<IFileSourceProvider> oSHCClaimScreenActionSourcesModel,
            Lazy<IImageProcessor> easyFileUploader,
            Lazy<IFileSystem> fileService,
            Lazy<IConfigurationService> configurationService,
            Lazy<IMainThreadDispatcher> mainThread)
        {
            this.configurationService = configurationService;
            this.mainThread = mainThread;
            this.dialogService = dialogService;
            this.oSHCClaimScreenActionSourcesModel = oSHCClaimScreenActionSourcesModel;
            this.easyFileUploader = easyFileUploader;
            this.fileService = fileService;
            // Starting the read here forces the configuration service Lazy to be created at
            // construction rather than on first use.
            this.MaxFileSizeTask = this.configurationService.Value.GetLongAsync(ConfigurationKeys.MaxFileSize);

            // Dispose removes this handler again.
            this.Attachments.CollectionChanged += this.Attachment_CollectionChanged;
        }

        public ObservableCollection<UploadItem> Attachments => this.attachments;

        public bool IsAttachmentsEmpty
        {
            get => this.isAttachmentsEmpty;
            // Only the collection-change handler sets this, on the main thread.
            private set => this.SetProperty(ref this.isAttachmentsEmpty, value);
        }

        /// <summary>
        /// This will return if attachment has a supported extension, using the detected file type when the path has none.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns>Returns if file is a supported document or not.</returns>
        public bool IsSupportedDocument(string path)
        {
            // Path.GetExtension returns the extension with its dot, so "report.PDF" gives ".PDF",
            // which becomes "pdf".
            var fileExtension = Path.GetExtension(path).Replace(".", string.Empty).ToLowerInvariant();

            if (string.IsNullOrEmpty(fileExtension))
            {
                // With no extension, the file is read through the file service and the detected
                // type's extension is used instead. The stream is disposed when the method
                // returns.
                var mimeTypeDetector = new FileTypeDetector();
                using var fileStream = this.fileService.Value.GetFileContentStream(path);
                fileExtension = mimeTypeDetector.GetFileType(fileStream).Extension.Replace(".", string.Empty).ToLowerInvariant();
            }

            return Extensions.Contains(fileExtension);
        }

        /// <summary>
        /// This will return if attachment extension is of PDF type.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <returns> Returns if file is a valid PDF file or not.</returns>
        public bool IsPdfFile(string path)
        {
            var fileExtension = Path.GetExtension(path).Replace(".", string.Empty).ToLowerInvariant();

            if (string.IsNullOrEmpty(fileExtension))
            {
                var mimeTypeDetector = new FileTypeDetector();
                using var fileStream = this.fileService.Value.GetFileContentStream(path);
                fileExtension = mimeTypeDetector.GetFileType(fileStream).Extension.Replace(".", string.Empty).ToLowerInvariant();
            }

            // The same detection runs here as in IsSupportedDocument, so a file with no extension
            // is opened and sniffed twice during one AddAttachmentAsync.
            return PDFExtension == fileExtension;
        }

        /// <summary>
        /// Adds the selected file to the attachments and validates them.
        /// </summary>
        /// <param name="uploadSourceModel">Upload Source model.</param>
        /// <returns>Task.</returns>
        public async Task AddAttachmentAsync(AttachmentFileInfo uploadSourceModel)
        {
            // A null argument adds nothing but still reaches the validation at the end. The early
            // returns below skip that validation.
            if (uploadSourceModel != null)
            {
                if (!this.IsSupportedDocument(uploadSourceModel.Path))
                {
                    this.dialogService.Value.ShowSnackBar(
                        AppResources.OshcAttachmentIncorrectDocumentType,
                        SnackBarStyle.Success);
                    return;
                }

                UploadItem uploadFileModel;
                if (!this.IsPdfFile(uploadSourceModel.Path))
                {
                    if (!this.easyFileUploader.Value.IsValidImage(uploadSourceModel.Path))
                    {
                        this.dialogService.Value.ShowSnackBar(
                            AppResources.InvalidImageErrorText,
                            SnackBarStyle.Default);
                        // Only a file that fails the image check is deleted from disk. A file of
                        // an unsupported type is left in place.
                        this.fileService.Value.Delete(uploadSourceModel.Path);
                        return;
                    }

                    // Images are swapped for the resized copy. Its size is read from disk, so the
                    // limit below applies to the resized output, while PDFs use the size reported
                    // by the source.
                    var newPath = await this.easyFileUploader.Value.ResizeImageAsync(uploadSourceModel.Path, 3500);
                    uploadFileModel = new UploadItem
                    {
                        Path = newPath,
                        DisplayPath = uploadSourceModel.Name,
                        FileSize = this.fileService.Value.GetFileSize(newPath),
                        UploadStatus = UploadStatus.Idle,
                        Progress = 0,
                    };
                }
                else
                {
                    uploadFileModel = new UploadItem
                    {
                        Path = uploadSourceModel.Path,
                        DisplayPath = uploadSourceModel.Name,
                        FileSize = uploadSourceModel.Size,
                        UploadStatus = UploadStatus.Idle,
                        Progress = 0,
                    };
                }

                uploadFileModel.Id = Guid.NewGuid().ToString();
                uploadFileModel.AttachmentSource = uploadSourceModel.SourceType;

                var fileSize = uploadFileModel.FileSize;
                // For example, with a maximum of 5000000 a 6000000-byte file shows the size
                // message with the maximum in megabytes, and nothing is added.
                var max = await this.MaxFileSizeTask;
                if (fileSize > max)
                {
                    var message = string.Format(AppResources.AttachmentSizeExceedsMessage, NumberFormatExtensions.FormatMegabytes(max));
                    this.dialogService.Value.ShowSnackBar(message, SnackBarStyle.Default);
                    return;
                }

                // Contains uses UploadItem's equality on an item that was just built with a new
                // Id.
                if (!this.Attachments.Contains(uploadFileModel))
                {
                    // The add runs on the main thread, so the CollectionChanged handler and any
                    // observers of the collection also run there.
                    await this.mainThread.Value.InvokeOnMainThreadAsync(() =>
                    {
                        this.Attachments.Add(uploadFileModel);
                    });
                }
            }

            this.ValidateProperty(x => x.Attachments, false);
        }

        /// <summary>
        /// Lets the user choose a source for new attachments.
        /// </summary>
        /// <returns>Task.</returns>
        protected async Task PickAttachmentsAsync()
        {
            // ProcessSelectedSource is called back with whatever source the user picks.
            await this.dialogService.Value.ShowImageAttachSourcesAsync(
                AppResources.OshcClaimScreenAttachFilesTitle,
                this.oSHCClaimScreenActionSourcesModel.Value.Sources,
                this.ProcessSelectedSource);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooking here stops the handler from deleting files or setting properties after
                // disposal.
                this.Attachments.CollectionChanged -= this.Attachment_CollectionChanged;
            }

            base.Dispose(disposing);
        }

        private async void ProcessSelectedSource(IFileSource source)
        {
            // A null source or null file data ends the flow without a message or validation.
            if (source == null)
            {
                return;
            }

            var fileInfo = await source.GetFileDataAsync();
            if (fileInfo == null)
            {
                return;
            }

            await this.AddAttachmentAsync(fileInfo);
        }

        private void Attachment_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This runs for every kind of change, before the Remove filter. The returned task is
            // discarded, so the update is not awaited.
            _ = this.mainThread.Value.InvokeOnMainThreadAsync(() => this.IsAttachmentsEmpty = this.Attachments.Count == 0);

            // Only Remove actions delete files. Add, Replace, Move and Reset return here.
            if (e.Action != NotifyCollectionChangedAction.Remove)
            {
                return;
            }

            var oldItems = e.OldItems.Cast<UploadItem>();
            var newItems = e.NewItems?.Cast<UploadItem>();

            // For a Remove event NewItems is normally null, so every old item's file is deleted.
            // Otherwise old items whose Path still appears among the new items keep their files.
            var toRemove = newItems != null
                ? oldItems.Where(x => !newItems.Any(y => y.Path.Equals(x.Path))).ToList()
                : oldItems.ToList();

            foreach (var removedItem in toRemove)
            {
                // remove cached files from device
                this.fileService.Value.Delete(removedItem.Path);
            }
        }
    }
}

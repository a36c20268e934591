/*
 * Validates files the user picks and adds them as attachments for a derived view model.
 * SelectAttachmentsAsync shows the attachment sources, and the chosen source's file data reaches
 * AddAttachmentAsync through OnAttachmentSourceSelected. AddAttachmentAsync checks the file type,
 * validates and resizes images, compares the final size with the configured maximum, and adds the
 * item on the main thread. A CollectionChanged handler keeps IsAttachmentsEmpty in step with the
 * collection and deletes the files behind removed items.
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
    /// Provides common logic for adding attachments.
    /// </summary>
    /// <typeparam name="T">The deriving class.</typeparam>
    public abstract class AttachmentsViewModel<T> : ViewModelBase<T>
        where T : AttachmentsViewModel<T>
    {
        /// <summary>
        /// Extensions are compared after the dot is stripped and the text is lowercased, so
        /// "Scan.PDF" is compared as "pdf".
        /// </summary>
        private const string PDF = "pdf";
        /// <summary>
        /// Matched with the same normalisation, so "Photo.JPG" becomes "jpg" and is found here.
        /// </summary>
        private static readonly string[] ValidImageTypes =
        {
            "jpg", "jpeg", "png", "bmp", "heic"
        };

        /// <summary>
        /// The task providing the maximum allowed file size.
        /// </summary>
        protected readonly Task<long> MaxFileSizeTask;

        /// <summary>
        /// Each dependency is resolved on its first Value access; the constructor resolves only the
        /// configuration provider, to start the size lookup.
        /// </summary>
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<IAttachmentSourceProvider> attachmentSourceProvider;
        private readonly Lazy<IImageService> imageServiceProvider;
        private readonly Lazy<FileService> fileService;
        private readonly Lazy<IRemoteConfiguration> fileSettingsProvider;
        private readonly Lazy<IMainThreadDispatcher> mainThreadProvider;
        private readonly ObservableCollection<AttachmentItem> attachments = new ObservableCollection<AttachmentItem>();
        /// <summary>
        /// Starts true to match the collection, which is empty at construction.
        /// </summary>
        private bool isAttachmentsEmpty = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentsViewModel{T}"/> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        /// <param name="attachmentSourceProvider">The provider of the attachment sources.</param>
        /// <param name="imageServiceProvider">The image service.</param>
        /// <param name="fileService">The file service.</param>
        /// <param name="configurationProvider">The configuration provider.</param>
        /// <param name="mainThread">The main thread</param>
        protected AttachmentsViewModel(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAttachmentSourceProvider> attachmentSourceProvider,
            Lazy<IImageService> imageServiceProvider,
            Lazy<FileService> fileService,
            Lazy<IRemoteConfiguration> configurationProvider,
            Lazy<IMainThreadDispatcher> mainThread)
        {
            this.fileSettingsProvider = configurationProvider;
            this.mainThreadProvider = mainThread;
            this.dialogService = dialogService;
            this.attachmentSourceProvider = attachmentSourceProvider;
            this.imageServiceProvider = imageServiceProvider;
            this.fileService = fileService;
            // The lookup starts here and is awaited in AddAttachmentAsync, so the setting is read
            // once per instance and reused for every file.
            this.MaxFileSizeTask = this.fileSettingsProvider.Value.GetLongAsync(ConfigurationKeys.MaxFileSize);

            // Removed again in Dispose, so the handler can't run after disposal.
            this.Attachments.CollectionChanged += this.OnAttachmentsChanged;
        }

        /// <summary>
        /// Gets the collection of attachments which have been added.
        /// </summary>
        public ObservableCollection<AttachmentItem> Attachments => this.attachments;

        /// <summary>
        /// Gets a value indicating whether no attachments have been added.
        /// </summary>
        public bool IsAttachmentsEmpty
        {
            get => this.isAttachmentsEmpty;
            // The setter is private, so only OnAttachmentsChanged changes this value.
            private set => this.SetProperty(ref this.isAttachmentsEmpty, value);
        }

        /// <summary>
        /// Determines if the file type is allowed or not.
        /// </summary>
        /// <param name="pickedFilePath">The picked file path.</param>
        /// <returns>True if the file type is allowed, false otherwise.</returns>
        public bool IsAllowedFileType(string pickedFilePath)
        {
            // Path.GetExtension returns ".JPG" for "Photo.JPG", which becomes "jpg"; a name with
            // no extension gives an empty string and falls through to content detection.
            var extension = Path.GetExtension(pickedFilePath).Replace(".", "").ToLowerInvariant();
            if (string.IsNullOrEmpty(extension))
            {
                // The type is read from the file's bytes; the using declaration disposes the
                // stream when the method returns.
                var fileTypeDetector = new FileTypeDetector();
                using var imageContentStream = this.fileService.Value.GetFileContentStream(pickedFilePath);
                extension = fileTypeDetector.Detect(imageContentStream).Extension.Replace(".", "").ToLowerInvariant();
            }
            return ValidImageTypes.Contains(extension);
        }

        /// <summary>
        /// Determines if the file type is PDF.
        /// </summary>
        /// <param name="pickedFilePath">The picked file path.</param>
        /// <returns>True if the file type is PDF, false otherwise.</returns>
        public bool IsPdfFile(string pickedFilePath)
        {
            // Uses the same normalisation and content fallback as IsAllowedFileType, so for a file
            // without an extension, a call to both methods reads its content twice.
            var extension = Path.GetExtension(pickedFilePath).Replace(".", "").ToLowerInvariant();
            if (string.IsNullOrEmpty(extension))
            {
                var fileTypeDetector = new FileTypeDetector();
                using var imageContentStream = this.fileService.Value.GetFileContentStream(pickedFilePath);
                extension = fileTypeDetector.Detect(imageContentStream).Extension.Replace(".", "").ToLowerInvariant();
            }
            return PDF == extension;
        }

        /// <summary>
        /// Processes the file chosen by the user and adds it to the attachment collection.
        /// </summary>
        /// <param name="attachmentFile">The chosen file data.</param>
        /// <returns>処理のタスク。</returns>
        public async Task AddAttachmentAsync(AttachmentFile attachmentFile)
        {
            // A null file skips every check, and the method ends by raising the Attachments change
            // notification.
            if (attachmentFile != null)
            {
                // Each rejection below shows a dialog and returns early, which also skips the
                // notification at the end of the method.
                if (!this.IsAllowedFileType(attachmentFile.Path))
                {
                    await this.dialogService.Value.ShowMessage(
                        AppResources.InvalidImageFormatDescription,
                        AppResources.InvalidFileFormatTitle,
                        AppResources.OkButton);
                    return;
                }

                AttachmentItem attachment;
                // This branch keeps the file at its original path and uses the size reported with
                // the picked file.
                if (this.IsPdfFile(attachmentFile.Path))
                {
                    attachment = new AttachmentItem
                    {
                        Path = attachmentFile.Path,
                        DisplayPath = attachmentFile.Name,
                        FileSize = attachmentFile.Size,
                        UploadStatus = UploadStatus.Idle,
                        Progress = 0,
                    };
                }
                else if (!this.imageServiceProvider.Value.IsValidImage(attachmentFile.Path))
                {
                    // The message is awaited before the picked file is deleted, so the file is
                    // still on disk while the dialog is open.
                    await this.dialogService.Value.ShowMessage(
                    AppResources.InvalidImageFormatDescription,
                    AppResources.InvalidFileFormatTitle,
                    AppResources.OkButton);
                    this.fileService.Value.Delete(attachmentFile.Path);
                    return;
                }
                else
                {
                    // The attachment points to the resized file, and its size is measured from
                    // that file, so the limit below applies to the resized output rather than the
                    // original.
                    var resizedImagePath = await this.imageServiceProvider.Value.ResizeImageAsync(attachmentFile.Path, 3500);

                    attachment = new AttachmentItem
                    {
                        Path = resizedImagePath,
                        DisplayPath = attachmentFile.Name,
                        FileSize = this.fileService.Value.GetFileSize(resizedImagePath),
                        UploadStatus = UploadStatus.Idle,
                        Progress = 0,
                    };
                }

                // Each added file gets a fresh identifier, even when the same file is picked
                // twice.
                attachment.Id = Guid.NewGuid().ToString();
                attachment.AttachmentSource = attachmentFile.SourceType;

                // For example, with a maximum of 10485760 bytes, a resized image of 12000000 bytes
                // is rejected; the formatted maximum is used only in the message.
                var maxFileSize = await this.MaxFileSizeTask;
                var maxFileSizeFormatted = TextFormatter.FormatByteSize(maxFileSize);

                if (attachment.FileSize > maxFileSize)
                {
                    await this.dialogService.Value.ShowMessage(
                            string.Format(
                                AppResources.FileTooLargeDescription,
                                maxFileSizeFormatted),
                                AppResources.FileTooLargeTitle,
                                AppResources.OkButton);
                    return;
                }

                // An item that the collection already considers equal is not added a second time.
                if (this.attachments.Contains(attachment) == false)
                {
                    // The add runs on the main thread because it raises CollectionChanged, which
                    // drives OnAttachmentsChanged and any bound UI.
                    await this.mainThreadProvider.Value.InvokeOnMainThreadAsync(() => this.attachments.Add(attachment));
                }
            }

            this.RaisePropertyChanged(x => x.Attachments, false);
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // The handler is detached only when disposing is true; the base class cleanup runs in
            // both cases.
            if (disposing)
            {
                this.Attachments.CollectionChanged -= this.OnAttachmentsChanged;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows the attachment sources in an ActionSheet.
        /// </summary>
        /// <returns>処理のタスク。</returns>
        protected async Task SelectAttachmentsAsync()
        {
            // The picked file arrives through the OnAttachmentSourceSelected callback rather than
            // through this task.
            await this.dialogService.Value.ShowImageAttachSourcesAsync(
                  AppResources.OshcClaimScreenAttachFilesTitle,
                  this.attachmentSourceProvider.Value.Sources,
                  this.OnAttachmentSourceSelected);
        }

        private void OnAttachmentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // This call is not awaited, so IsAttachmentsEmpty may change after the handler
            // returns; Count is read when the delegate runs on the main thread.
            this.mainThreadProvider.Value.InvokeOnMainThreadAsync(() =>
                this.IsAttachmentsEmpty = this.Attachments.Count == 0);

            // OldItems is null for adds, so only removals go on to delete files.
            var removedAttachments = e.OldItems?.Cast<AttachmentItem>();
            if (e.Action == NotifyCollectionChangedAction.Remove && removedAttachments != null)
            {
                // Removed files whose path also appears among the new items are kept. For example,
                // if the old item and a new item share "a.jpg", that file is not deleted; when
                // NewItems is null, every removed file is deleted.
                var actualAttachmentsToDelete = e.NewItems == null ?
                    removedAttachments.ToList() :
                    removedAttachments.Where(a => !e.NewItems.Cast<AttachmentItem>().Any(x => x.Path.Equals(a.Path))).ToList();
                foreach (var attachment in actualAttachmentsToDelete)
                {
                    this.fileService.Value.Delete(attachment.Path);
                }
            }
        }

        /// <summary>
        /// The method is async void, so whatever invokes this callback does not wait for the file
        /// to be added.
        /// </summary>
        private async void OnAttachmentSourceSelected(AttachmentSource source)
        {
            // A null source ends the method without fetching any file.
            if (source == null)
            {
                return;
            }

            // A null result from the source is dropped here, so AddAttachmentAsync never sees it
            // from this path.
            var attachmentFile = await source.GetFileDataAsync();
            if (attachmentFile != null)
            {
                await this.AddAttachmentAsync(attachmentFile);
            }
        }
    }
}

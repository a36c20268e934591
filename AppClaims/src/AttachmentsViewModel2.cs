/*
 * Lets a user pick files for a claim, checks them and keeps them in an observable list that is
 * mirrored into the claim flow. Upload limits come from remote configuration. The constructor
 * starts loading them on a background task, and AddFileAsync and the size check block on
 * limitsLock until that load ends, loading again inline if the maximum file size is still zero. A
 * picked file goes from OnAttach through the source dialog to OnSourceSelected and AddFileAsync.
 * AddFileAsync checks the file's type, resizes images, enforces the per-file limit and adds the
 * file on the main thread. Each change to the subscribed list runs OnAttachmentsChanged, which
 * deletes removed files from disk, revalidates the list and copies it into the claim flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.GarvaRel.Core.Extensions;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// View model for attaching files to a claim.
    /// </summary>
    public sealed class AttachmentsViewModel2 : ViewModelBase2<AttachmentsViewModel2>, IClaimAttachmentHandler, IClaimFlowHost
    {
        private const string PdfExtension = "pdf";

        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<IAttachmentSourceProvider> sourceProvider;
        private readonly Lazy<IImageService> imageService;
        private readonly Lazy<FileService> fileService;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<AppPathProvider> pathProvider;
        private readonly Lazy<IMainThreadDispatcher> mainThread;
        /// <summary>
        /// Guards the loading of the upload limits: a load holds it while running, and
        /// WaitForLimits takes and returns it only to wait for such a load to end.
        /// </summary>
        private readonly SemaphoreSlim limitsLock = new SemaphoreSlim(1);

        private ObservableCollection<AttachmentItem> attachments;

        private RelayCommand attachCommand;
        private bool hasNoAttachments = true;
        /// <summary>
        /// Per-file limit, compared against AttachmentItem.FileSize; zero means the limits are not
        /// loaded yet, which AddFileAsync checks to start a load.
        /// </summary>
        private long maxFileSize;
        /// <summary>
        /// Total limit, set to six times maxFileSize by each load; for example a 5 MB file limit
        /// gives 30 MB in total.
        /// </summary>
        private long maxTotalSize;
        private string uploadDescription;
        private string uploadFileDescription;
        /// <summary>
        /// Error text for the total-size rule; only a load fills it, and ValidateTotalSizeAsync
        /// passes its value when it registers that rule.
        /// </summary>
        private string totalSizeError;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttachmentsViewModel2"/> class.
        /// </summary>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="sourceProvider">Attachment source provider.</param>
        /// <param name="imageService">Image service.</param>
        /// <param name="fileService">File service.</param>
        /// <param name="remoteConfiguration">Remote configuration.</param>
        /// <param name="analyticsTracker">Analytics tracker.</param>
        /// <param name="claimFlowContext">Claim flow context.</param>
        /// <param name="pathProvider">App path provider.</param>
        /// <param name="mainThread">Main thread dispatcher.</param>
        public AttachmentsViewModel2(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAttachmentSourceProvider> sourceProvider,
            Lazy<IImageService> imageService,
            Lazy<FileService> fileService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<ClaimFlowContext> claimFlowContext,
            Lazy<AppPathProvider> pathProvider,
            Lazy<IMainThreadDispatcher> mainThread)
            : base(analyticsTracker, claimFlowContext)
        {
            this.remoteConfiguration = remoteConfiguration;
            this.dialogService = dialogService;
            this.sourceProvider = sourceProvider;
            this.imageService = imageService;
            this.fileService = fileService;
            this.analyticsTracker = analyticsTracker;
            this.pathProvider = pathProvider;
            this.mainThread = mainThread;

            Attachments = new ObservableCollection<AttachmentItem>();
            // The list must hold at least one item; the total-size rule is added later, once the
            // limits are known.
            this.AddValidationRule(py => py.Attachments, im => im.Attachments.Count > 0, AppResources.OshcClaimScreenNoAttachmentsErrorText);
#pragma warning disable CA2012
            // Loads the limits off the constructor's thread; code that needs them waits on
            // limitsLock through WaitForLimits.
            Task.Run(ValidateTotalSizeAsync);
#pragma warning restore CA2012
        }

        /// <summary>
        /// Gets the collection of valid extensions for documents.
        /// </summary>
        public string[] ValidExtensions => new[]
        {
            "pdf",
            "png",
            "jpg",
            "jpeg",
            "gif",
            "bmp",
            "heic",
        };

        /// <summary>
        /// Gets the file extensions that cannot be resized.
        /// </summary>
        protected IEnumerable<string> UnResizableExtensions => new[]
        {
            "bmp",
            "gif",
            "pdf",
        };

        /// <summary>
        /// Gets the attach command.
        /// </summary>
        public RelayCommand AttachCommand => attachCommand ?? (attachCommand = new RelayCommand(OnAttach));

        /// <summary>
        /// Gets or sets the attachments.
        /// </summary>
        public ObservableCollection<AttachmentItem> Attachments
        {
            get => attachments;
            set
            {
                // Reassigning the same collection returns early, so the change handler is not
                // subscribed twice.
                if (attachments == value)
                {
                    return;
                }

                // The old collection is unsubscribed so it no longer drives file deletion and flow
                // syncing; Dispose relies on this by assigning null.
                if (attachments != null)
                {
                    attachments.CollectionChanged -= OnAttachmentsChanged;
                }

                attachments = value;

                if (attachments != null)
                {
                    attachments.CollectionChanged += OnAttachmentsChanged;
                }
            }
        }

        /// <summary>
        /// Set from OnAttachmentsChanged on the main thread; it starts true because the list starts
        /// empty.
        /// </summary>
        private bool HasNoAttachments
        {
            get => hasNoAttachments;
            set => SetProperty(ref hasNoAttachments, value);
        }

        /// <summary>
        /// Gets the upload description.
        /// </summary>
        public string UploadDescription
        {
            get => uploadDescription;
            private set => SetProperty(ref uploadDescription, value);
        }

        /// <summary>
        /// Gets the upload file size description.
        /// </summary>
        public string UploadFileDescription
        {
            get => uploadFileDescription;
            private set => SetProperty(ref uploadFileDescription, value);
        }

        /// <summary>
        /// Validates the given file and adds it to the attachments.
        /// </summary>
        /// <param name="file">The file to attach.</param>
        /// <returns>A task that completes when the file has been handled.</returns>
        public async Task AddFileAsync(AttachmentFile file)
        {
            // Blocks until any limits load in progress ends, so maxFileSize below is not read
            // partway through a load.
            WaitForLimits();

            if (file == null)
            {
                return;
            }

            // Zero means the background load failed or has not yet taken the lock; the load then
            // runs inline before the size check.
            if (maxFileSize == 0)
            {
                await ValidateTotalSizeAsync();
            }

            // A file of an unknown type is rejected before it is resized or measured;
            // IsValidExtension finds the type from the extension or, failing that, from the
            // content.
            if (!IsValidExtension(file.Path))
            {
                await dialogService.Value.ShowMessage(AppResources.InvalidFileOrImageFormatDescription, AppResources.InvalidFileFormatTitle, AppResources.OkButton);
                return;
            }

            AttachmentItem attachment;

            // Resizable images are checked, and an unreadable one is deleted; the attachment then
            // points at the resized copy and its size, while pdf, bmp and gif keep the original
            // path and the size reported by the source.
            if (CanResize(file.Path))
            {
                if (!imageService.Value.IsValidImage(file.Path))
                {
                    await dialogService.Value.ShowMessage(AppResources.InvalidImageFormatDescription, AppResources.InvalidFileFormatTitle, AppResources.OkButton);
                    fileService.Value.Delete(file.Path);
                    return;
                }

                var resizedPath = await imageService.Value.ResizeImageAsync(file.Path, 3500);
                attachment = new AttachmentItem
                {
                    Path = resizedPath,
                    DisplayPath = file.Name,
                    FileSize = fileService.Value.GetFileSize(resizedPath),
                    UploadStatus = UploadStatus.Uploading,
                    Progress = 0,
                };
            }
            else
            {
                attachment = new AttachmentItem
                {
                    Path = file.Path,
                    DisplayPath = file.Name,
                    FileSize = file.Size,
                    UploadStatus = UploadStatus.Uploading,
                    Progress = 0,
                };
            }

            // A fresh id per call; OnClaimFlowSet matches items on this id when merging the flow's
            // list.
            attachment.Id = Guid.NewGuid().ToString();

            attachment.AttachmentSource = file.SourceType;

            // The check uses the size after resizing: with a 10 MB limit, a 14 MB photo that
            // resizes to 3 MB is accepted, while a 12 MB pdf is rejected and the limit is shown in
            // megabytes.
            if (attachment.FileSize > maxFileSize)
            {
                var readableMaxSize = FileSizeFormatter.FormatMegabytes(maxFileSize);

                var message = string.Format(AppResources.FileTooLargeDescription, readableMaxSize);
                await dialogService.Value.ShowMessage(message, AppResources.FileTooLargeTitle, AppResources.OkButton);
                return;
            }

            if (Attachments.Contains(attachment))
            {
                return;
            }

            // Adding on the main thread raises CollectionChanged there, so OnAttachmentsChanged
            // and its flow sync also run on that thread.
            await mainThread.Value.InvokeOnMainThreadAsync(() => Attachments.Add(attachment));
            var tracker = analyticsTracker.Value;
            var eventName = AnalyticsEvents.kfwxcpmcrwnm;
            var parameters = new List<KeyValuePair<string, string>>();
            // The analytics event records which source the file came from.
            parameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.kfwxcpmcrwjr, attachment.AttachmentSource.ToString()));
            tracker.LogEvent(eventName, parameters);
        }

        /// <inheritdoc/>
        public long GetTotalAttachmentsSize() => Attachments.Sum(x => x.FileSize);

        /// <summary>
        /// Shows the claim error message.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <returns>A task that completes when the message has been dismissed.</returns>
        public async Task ShowClaimErrorAsync(string message)
        {
            await dialogService.Value.ShowMessage(AppResources.ClaimErrorDescription, AppResources.ClaimErrorTitle, AppResources.OkButton);
        }

        /// <inheritdoc/>
        protected override void OnClaimFlowSet()
        {
            base.OnClaimFlowSet();

            if (ClaimFlow is not IClaimAttachmentHandler flow)
            {
                return;
            }

            // Iterates a snapshot because each Add below raises OnAttachmentsChanged, which clears
            // and refills flow.Attachments while the loop runs; items whose id is already present
            // are skipped.
            foreach (var p in flow.Attachments.ToList())
            {
                if (!Attachments.Any(existing => existing.Id == p.Id))
                {
                    Attachments.Add(p);
                }
            }

            // A flow without its own upload text falls back to the default retail description.
            UploadDescription = string.IsNullOrEmpty(flow.UploadDescription)
                ? AppResources.RetailUploadDescription
                : flow.UploadDescription;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Assigning null unsubscribes the change handler before disposal; the items are not
            // removed, so their files are not deleted.
            Attachments = null;
            base.Dispose(disposing);
        }

        private bool CanResize(string path)
        {
            // The extension is compared without its dot and in lower case, so "Scan.JPG" gives
            // "jpg"; a path with no extension is typed by reading the file's content.
            var extension = Path.GetExtension(path).Replace(".", string.Empty).ToLowerInvariant();

            if (string.IsNullOrEmpty(extension))
            {
                using var stream = fileService.Value.GetFileContentStream(path);
                var detector = new FileTypeDetector();
                var fileType = detector.Detect(stream);
                extension = fileType.Extension.Replace(".", string.Empty).ToLowerInvariant();
            }

            // Bmp, gif and pdf are not resized; every other type that passed IsValidExtension is,
            // including a type detected from content.
            var canResize = !UnResizableExtensions.Contains(extension);
            return canResize;
        }

        private bool IsValidExtension(string path)
        {
            var extension = Path.GetExtension(path).Replace(".", string.Empty).ToLowerInvariant();

            if (string.IsNullOrEmpty(extension))
            {
                using var stream = fileService.Value.GetFileContentStream(path);
                var detector = new FileTypeDetector();
                var fileType = detector.Detect(stream);
                extension = fileType.Extension.Replace(".", string.Empty).ToLowerInvariant();
            }

            // Uses the same extension lookup as CanResize, so both methods agree on a file's type.
            var isValid = ValidExtensions.Contains(extension);
            return isValid;
        }

        /// <summary>
        /// RelayCommand takes a synchronous action, so this is async void; the source dialog then
        /// calls OnSourceSelected with the user's choice.
        /// </summary>
        private async void OnAttach()
        {
            await ShowAttachSourcesAsync();
        }

        private async Task ShowAttachSourcesAsync()
        {
            await dialogService.Value.ShowImageAttachSourcesAsync(
                AppResources.OshcClaimScreenAttachFilesTitle,
                sourceProvider.Value.Sources,
                OnSourceSelected);
        }

        /// <summary>
        /// A null source, or a source that yields no file, ends here without a message.
        /// </summary>
        private async void OnSourceSelected(AttachmentSource source)
        {
            if (source == null)
            {
                return;
            }

            var file = await source.GetFileDataAsync();
            if (file != null)
            {
                await AddFileAsync(file);
            }
        }

        private async Task LoadUploadLimitsAsync()
        {
            try
            {
                // An exception here leaves the earlier limits in place and reaches
                // ValidateTotalSizeAsync, which catches it.
                var configuredMaxFileSize = await remoteConfiguration.Value.GetLongAsync(ConfigurationKeys.MaxFileSize);
                maxFileSize = configuredMaxFileSize;
                // Both limits are formatted in megabytes into the upload text and the total-size
                // error, so a 5 MB file limit shows beside a 30 MB total.
                maxTotalSize = maxFileSize * 6;

                var readableMaxFileSize = FileSizeFormatter.FormatMegabytes(maxFileSize);
                var readableMaxTotalSize = FileSizeFormatter.FormatMegabytes(maxTotalSize);
                var description = string.Format(AppResources.ClaimAttachmentFileText, readableMaxFileSize, readableMaxTotalSize);
                UploadFileDescription = description;
                totalSizeError = string.Format(AppResources.ClaimAttachmentMaximumAttachmentsSizeError, readableMaxTotalSize);
            }
            finally
            {
                limitsLock.Release();
            }
        }

        private async Task ValidateTotalSizeAsync()
        {
            // Holding the lock marks a load in progress, so WaitForLimits callers block until it
            // ends.
            await limitsLock.WaitAsync();
            try
            {
                await LoadUploadLimitsAsync();
            }
            catch (Exception)
            {
                // The limits stay unloaded; AddFileAsync tries the load again.
                return;
            }
            finally
            {
                limitsLock.Release();
            }

            // The total-size rule is added only after a load that does not throw, and it takes the
            // error text that load produced.
            this.AddValidationRule(py => py.Attachments, im => im.IsWithinSizeLimit(), totalSizeError);
        }

        private bool IsWithinSizeLimit()
        {
            // Waits for any load in progress so the comparison uses loaded limits; for example,
            // items of 8, 10 and 9 MB total 27 MB and pass a 30 MB limit.
            WaitForLimits();
            return GetTotalAttachmentsSize() <= maxTotalSize;
        }

        private void OnAttachmentsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Not awaited: the flag update is queued to the main thread while the handler goes on.
            mainThread.Value.InvokeOnMainThreadAsync(() => HasNoAttachments = Attachments.Count == 0);

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // For a Remove, the files of removed items are deleted from disk; an item whose
                // path also appears in NewItems is kept, and when NewItems is null every removed
                // item's file is deleted.
                var oldItems = e.OldItems.Cast<AttachmentItem>();
                var removedItems = e.NewItems != null
                    ? oldItems.Where(p => !e.NewItems.Cast<AttachmentItem>().Any(newItem => newItem.Path.Equals(p.Path))).ToList()
                    : oldItems.ToList();

                foreach (var p in removedItems)
                {
                    fileService.Value.Delete(p.Path);
                }

                analyticsTracker.Value.LogEvent(AnalyticsEvents.kfwxcpmcrwnn);
            }

            // Revalidates the list against the count rule and, once it has been added, the
            // total-size rule.
            this.ValidatePropertyWithNotify(m => m.Attachments, false);

            if (ClaimFlow is not IClaimAttachmentHandler flow)
            {
                return;
            }

            // After each change the flow's list is rebuilt as a full copy in the current order,
            // rather than by applying only that change.
            flow.Attachments.Clear();
            foreach (var p in Attachments)
            {
                flow.Attachments.Add(p);
            }
        }

        private void WaitForLimits()
        {
            // Taking and at once returning the lock only waits for a load in progress; the wait
            // blocks the calling thread, including when AddFileAsync calls it.
            limitsLock.Wait();
            limitsLock.Release();
        }
    }
}

/*
 * Backs the claim wizard's attachment step. The user picks a source, and the chosen file is
 * checked by its extension or by its sniffed content; images are then validated and resized before
 * the file becomes an UploadItem in Attachments. Per-file and total size limits are read from
 * configuration in the background at construction, and a semaphore lets callers wait until that
 * load ends. Each change to Attachments deletes removed files from disk, re-runs validation and
 * copies the list into the claim flow when it is an IAttachmentsStep, while OnClaimFlowSet pulls
 * the flow's items back in.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;

namespace App.Claims;

public sealed class ClaimAttachmentsViewModel : WizardStepBase<ClaimAttachmentsViewModel>, IAttachmentsStep, IClaimFlowStep
{
    private const string PdfExtension = "pdf";
    private readonly Lazy<IUserFeedbackService> _dialogService;
    private readonly Lazy<IFileSourceProvider> _fileSourceProvider;
    private readonly Lazy<IImageProcessor> _imageProcessor;
    private readonly Lazy<IFileSystem> _fileSystem;
    private readonly Lazy<IConfigurationService> _configuration;
    private readonly Lazy<IAnalyticsService> _analytics;
    private readonly Lazy<IAppPaths> _appPaths;
    private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
    /// <summary>
    /// Has a single slot, held while the size limits load, so WaitForSemaphore blocks its caller
    /// until that load lets go.
    /// </summary>
    private readonly SemaphoreSlim _semaphore;
    private ObservableCollection<UploadItem> _attachments;
    private RelayCommand _attachCommand;
    /// <summary>
    /// Starts true because the collection starts empty.
    /// </summary>
    private bool _hasNoAttachments = true;
    /// <summary>
    /// Stays zero until a configuration load succeeds; AddPickedFileAsync takes zero to mean the
    /// limits are not loaded and loads them again.
    /// </summary>
    private long _maxFileSize;
    private long _maxTotalSize;
    private string _uploadDescription;
    private string _uploadFileDescription;
    private string _totalSizeErrorMessage;

    public ClaimAttachmentsViewModel(
        Lazy<IUserFeedbackService> dialogService,
        Lazy<IFileSourceProvider> fileSourceProvider,
        Lazy<IImageProcessor> imageProcessor,
        Lazy<IFileSystem> fileSystem,
        Lazy<IConfigurationService> configuration,
        Lazy<IAnalyticsService> analytics,
        Lazy<IClaimFlowService> claimFlowService,
        Lazy<IAppPaths> appPaths,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        : base(analytics, claimFlowService)
    {
        _semaphore = new SemaphoreSlim(1);
        _fileSourceProvider = fileSourceProvider;
        _dialogService = dialogService;
        _fileSystem = fileSystem;
        _imageProcessor = imageProcessor;
        _configuration = configuration;
        _analytics = analytics;
        _appPaths = appPaths;
        _mainThreadDispatcher = mainThreadDispatcher;

        // Assigning through the property subscribes OnAttachmentsCollectionChanged to the new
        // collection.
        Attachments = new ObservableCollection<UploadItem>();

        // The step stays invalid until at least one attachment exists; the total-size rule is
        // added later, once the limits are known.
        AddValidationRule(x => x.Attachments, x => x.Attachments.Count > 0, AppResources.OshcClaimScreenNoAttachmentsErrorText);

        // Started without awaiting, so construction does not wait on configuration; until the load
        // finishes, both limits read zero.
        Task.Run(RefreshSizeLimitsAsync);
    }

    /// <summary>
    /// Matched against the lowercase extension without its dot; a new array is built on each
    /// access.
    /// </summary>
    public string[] ValidExtensions => new[]
    {
        "doc",
        "png",
        "jpeg",
        "jpg",
        "pdf",
        "tiff",
        "tif",
    };

    /// <summary>
    /// PDF, Word and TIFF files are stored as picked and never passed to the image resizer.
    /// </summary>
    protected IEnumerable<string> UnResizableExtensions => new[]
    {
        "doc",
        "pdf",
        "tif",
        "tiff",
    };

    public RelayCommand AttachCommand => _attachCommand ??= new RelayCommand(OnAttachRequested);

    public ObservableCollection<UploadItem> Attachments
    {
        get => _attachments;

        // Moving the handler on a swap means only the current collection drives validation and
        // file deletion; assigning null just detaches it, which Dispose relies on.
        set
        {
            if (_attachments == value)
            {
                return;
            }

            if (_attachments is not null)
            {
                _attachments.CollectionChanged -= OnAttachmentsCollectionChanged;
            }

            _attachments = value;

            if (_attachments is not null)
            {
                _attachments.CollectionChanged += OnAttachmentsCollectionChanged;
            }
        }
    }

    private bool HasNoAttachments
    {
        get => _hasNoAttachments;

        set => SetProperty(ref _hasNoAttachments, value);
    }

    public string UploadDescription
    {
        get => _uploadDescription;

        private set => SetProperty(ref _uploadDescription, value);
    }

    public string UploadFileDescription
    {
        get => _uploadFileDescription;

        private set => SetProperty(ref _uploadFileDescription, value);
    }

    public async Task AddPickedFileAsync(AttachmentFileInfo pickedFile)
    {
        // Blocks until any size-limit load in progress gives up the semaphore, so the checks below
        // see the loaded limits.
        WaitForSemaphore();
        if (pickedFile == null)
        {
            return;
        }

        if (_maxFileSize == 0)
        {
            await RefreshSizeLimitsAsync();
        }

        if (!IsValidFileType(pickedFile.Path))
        {
            _dialogService.Value.ShowSnackBar(AppResources.OshcAttachmentIncorrectDocumentType, SnackBarStyle.Success);
            return;
        }

        UploadItem file;
        // Images are validated and resized, while PDF, Word and TIFF files keep their picked path
        // and reported size.
        if (IsResizable(pickedFile.Path))
        {
            if (!_imageProcessor.Value.IsValidImage(pickedFile.Path))
            {
                _dialogService.Value.ShowSnackBar(AppResources.InvalidImageErrorText, SnackBarStyle.Default);
                // A picked image that fails validation is removed from disk rather than left
                // behind.
                _fileSystem.Value.Delete(pickedFile.Path);
                return;
            }

            // The resized file replaces the picked one, and its size is measured afresh, so the
            // limit check applies to the file that will be uploaded.
            var resizedImage = await _imageProcessor.Value.ResizeImageAsync(pickedFile.Path, 3500);
            file = new UploadItem
            {
                Path = resizedImage,
                DisplayPath = pickedFile.Name,
                FileSize = _fileSystem.Value.GetFileSize(resizedImage),
                UploadStatus = UploadStatus.Uploading,
                Progress = 0f,
            };
        }
        else
        {
            file = new UploadItem
            {
                Path = pickedFile.Path,
                DisplayPath = pickedFile.Name,
                FileSize = pickedFile.Size,
                UploadStatus = UploadStatus.Uploading,
                Progress = 0f,
            };
        }

        // A fresh Id lets OnClaimFlowSet tell apart items already present from ones coming from
        // the flow.
        file.Id = Guid.NewGuid().ToString();
        file.AttachmentSource = pickedFile.SourceType;

        // With a limit of 5,242,880 bytes, a 6,000,000-byte file is refused with a snackbar giving
        // the limit in megabytes, and nothing is added.
        if (file.FileSize > _maxFileSize)
        {
            string message = string.Format(AppResources.AttachmentSizeExceedsMessage, NumberFormatExtensions.FormatMegabytes(_maxFileSize));
            _dialogService.Value.ShowSnackBar(message, SnackBarStyle.Default);
            return;
        }

        // show the file on screen before uploading.
        if (Attachments.Contains(file))
        {
            return;
        }

        // Adding on the main thread matters because the add raises OnAttachmentsCollectionChanged
        // and updates bound UI.
        await _mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => Attachments.Add(file));
        _analytics.Value.LogEvent(StringTable.Text116, new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>(StringTable.Text019, file.AttachmentSource.ToString()),
        });
    }

    /// <summary>
    /// Sums the stored sizes, which for images are the sizes after resizing.
    /// </summary>
    public long GetTotalAttachmentsSize()
    {
        return Attachments.Sum(_ => _.FileSize);
    }

    protected override void OnClaimFlowSet()
    {
        base.OnClaimFlowSet();
        if (ClaimFlow is not IAttachmentsStep claimFlowWithAttachments)
        {
            return;
        }

        // ToList snapshots the flow's list, because each Add here fires
        // OnAttachmentsCollectionChanged, which clears and refills that same list, and live
        // enumeration of it would throw. Items whose Id is already present are skipped, so a
        // repeated assignment adds no duplicates.
        foreach (var attachment in claimFlowWithAttachments.Attachments.ToList())
        {
            if (!Attachments.Any(_ => _.Id == attachment.Id))
            {
                Attachments.Add(attachment);
            }
        }

        // Falls back to the standard description when the flow gives none or an empty one.
        UploadDescription = string.IsNullOrEmpty(claimFlowWithAttachments.UploadDescription) ? AppResources.RetailUploadDescription : claimFlowWithAttachments.UploadDescription;
    }

    protected override void Dispose(bool disposing)
    {
        // Setting null unsubscribes the change handler, so later changes to the old collection no
        // longer delete files or touch the flow.
        Attachments = null;
        base.Dispose(disposing);
    }

    private async Task RefreshSizeLimitsAsync()
    {
        await _semaphore.WaitAsync();
        try
        {
            await LoadSizeLimitsAsync();
        }
        catch (Exception)
        {
            // The limits stay unloaded; AddPickedFileAsync tries the load again.
            return;
        }
        finally
        {
            _semaphore.Release();
        }

        // Reached only after a successful load, so the total-size rule and its message exist only
        // once real limits are known.
        AddValidationRule(x => x.Attachments, x => x.IsWithinTotalLimit(), _totalSizeErrorMessage);
    }

    private async Task ShowSourcePickerAsync()
    {
        // The picker calls OnSourceSelected with the source the user chooses.
        await _dialogService.Value.ShowImageAttachSourcesAsync(AppResources.OshcClaimScreenAttachFilesTitle, _fileSourceProvider.Value.Sources, OnSourceSelected);
    }

    bool IsResizable(string path)
    {
        // For example, "photo.JPG" gives "jpg", which is resizable; a path with no extension is
        // instead typed by reading its content.
        var ext = Path.GetExtension(path).Replace(".", string.Empty).ToLowerInvariant();
        if (!string.IsNullOrEmpty(ext))
        {
            return !UnResizableExtensions.Contains(ext);
        }
        else
        {
            var detector = new FileTypeDetector();
            using var stream = _fileSystem.Value.GetFileContentStream(path);
            ext = detector.GetFileType(stream).Extension.Replace(".", string.Empty).ToLowerInvariant();
            return !UnResizableExtensions.Contains(ext);
        }
    }

    bool IsWithinTotalLimit()
    {
        // Waits for any limit load, so the comparison does not run against a zero total limit
        // while loading is in progress.
        WaitForSemaphore();
        return GetTotalAttachmentsSize() <= _maxTotalSize;
    }

    void OnAttachmentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Fired without awaiting, so the flag updates on the main thread while the rest of this
        // handler goes on.
        _mainThreadDispatcher.Value.InvokeOnMainThreadAsync<bool>(UpdateHasNoAttachments);

        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            var oldItems = e.OldItems.Cast<UploadItem>();
            // For a Remove, OldItems holds the removed items; any whose path also appears in
            // NewItems keeps its file, and every other removed item's file is deleted from disk.
            var itemsToRemove = e.NewItems != null ? oldItems.Where(_ => !e.NewItems.Cast<UploadItem>().Any(_item => _item.Path.Equals(_.Path))).ToList() : oldItems.ToList();
            foreach (var attachment in itemsToRemove)
            {
                _fileSystem.Value.Delete(attachment.Path);
            }

            _analytics.Value.LogEvent(StringTable.Text117);
        }

        // Re-runs both the count rule and, once added, the total-size rule after every change.
        ValidatePropertyWithNotify(x => x.Attachments, false);
        if (ClaimFlow is not IAttachmentsStep claimFlowWithAttachments)
        {
            return;
        }

        // Clearing and re-adding keeps the flow's list in the same order and with the same items
        // as Attachments.
        claimFlowWithAttachments.Attachments.Clear();
        foreach (var attachment in Attachments)
        {
            claimFlowWithAttachments.Attachments.Add(attachment);
        }
    }

    bool IsValidFileType(string path)
    {
        var ext = Path.GetExtension(path).Replace(".", string.Empty).ToLowerInvariant();
        if (!string.IsNullOrEmpty(ext))
        {
            return ValidExtensions.Contains(ext);
        }
        else
        {
            var detector = new FileTypeDetector();
            using var stream = _fileSystem.Value.GetFileContentStream(path);
            ext = detector.GetFileType(stream).Extension.Replace(".", string.Empty).ToLowerInvariant();
            return ValidExtensions.Contains(ext);
        }
    }

    private async Task LoadSizeLimitsAsync()
    {
        try
        {
            var config = await _configuration.Value.GetLongAsync(ConfigurationKeys.MaxFileSize);
            _maxFileSize = config;

            // The total limit is six times the per-file limit: a 5 MB file limit gives a 30 MB
            // total.
            _maxTotalSize = _maxFileSize * 6;
            var formattedSize = _maxFileSize.FormatMegabytes();
            var formattedTotalSize = _maxTotalSize.FormatMegabytes();

            UploadFileDescription = string.Format(AppResources.ClaimAttachmentFileText, formattedSize, formattedTotalSize);
            // Kept for the total-size rule that RefreshSizeLimitsAsync adds after this load.
            _totalSizeErrorMessage = string.Format(AppResources.ClaimAttachmentMaximumAttachmentsSizeError, formattedTotalSize);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    private void WaitForSemaphore()
    {
        // Acquiring and at once releasing only waits for the slot to be free; it holds nothing
        // while the caller goes on.
        _semaphore.Wait();
        _semaphore.Release();
    }

    public void ShowMessage(string message) => _dialogService.Value.ShowSnackBar(message, SnackBarStyle.Default);

    /// <summary>
    /// Async void because a RelayCommand's action cannot be awaited; the picker call is not tracked
    /// past this point.
    /// </summary>
    private async void OnAttachRequested()
    {
        await ShowSourcePickerAsync();
    }

    private async void OnSourceSelected(IFileSource source)
    {
        // A null source or null file data ends the pick without adding anything.
        if (source != null)
        {
            var fileData = await source.GetFileDataAsync();
            if (fileData != null)
            {
                await AddPickedFileAsync(fileData);
            }
        }
    }

    bool UpdateHasNoAttachments()
    {
        // Assigning through the property raises its change notification; the bool is returned only
        // to fit InvokeOnMainThreadAsync<bool>.
        return HasNoAttachments = Attachments.Count == 0;
    }
}

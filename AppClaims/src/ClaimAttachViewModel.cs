/*
 * Lets a user attach receipt files to an existing claim and tracks their upload. Items added to
 * the inherited Attachments collection are queued in one batch under a shared lock. Removed items
 * have their upload cancelled and are taken off the queue, and toggling an item's IsPendingRemoval
 * re-queues or dequeues it. Progress arrives as UploadJob messages through the messenger and
 * updates the matching item's progress and status. The first completed upload sets
 * ReceiptsUploaded and refetches the claim detail, whose status drives ReceiptsReceived. The
 * constructor wires these handlers and OnDeactivated unwires them.
 */
namespace App.Claims;

using System.Collections.Specialized;
using System.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using UploadStatus = Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus;

public sealed class ClaimAttachViewModel : ClaimDetailBase<ClaimAttachViewModel>
{
    public const string AttachTokenKey = "standard.claim.attach";

    /// <summary>
    /// Static, so every instance shares these locks: batch queueing from any instance is serialized
    /// by uploadLock, and per-item re-queue or dequeue by itemLock.
    /// </summary>
    private static readonly AsyncLock uploadLock = new AsyncLock();
    private static readonly AsyncLock itemLock = new AsyncLock();

    private readonly Lazy<IUploadQueue> uploadQueue;
    private readonly Lazy<INavigationService> navigationService;
    private readonly Lazy<IExceptionLogger> exceptionLogger;
    private readonly Lazy<IMembershipSession> membershipSession;
    private readonly Lazy<IClaimCache> claimCache;
    private readonly Lazy<IAnalyticsService> analyticsService;
    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
    private readonly Lazy<IMessenger> messenger;
    /// <summary>
    /// Holds items taken off the queue by a pending-removal toggle; an item leaves this list when
    /// it is re-queued or removed from Attachments.
    /// </summary>
    private readonly List<UploadItem> attachmentsToUpload = new();
    private string attachmentExplanation;
    private bool claimDetailRequested;
    private RelayCommand attachCommand;
    private RelayCommand dontHaveReceiptCommand;
    private bool receiptsReceived;

    public ClaimAttachViewModel(
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IFileSourceProvider> fileSourceProvider,
        Lazy<IImageProcessor> imageProcessor,
        Lazy<IFileSystem> fileSystem,
        Lazy<IMembershipSession> membershipSession,
        Lazy<IUploadQueue> uploadQueue,
        Lazy<INavigationService> navigationService,
        Lazy<IExceptionLogger> exceptionLogger,
        Lazy<IClaimCache> claimCache,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IConfigurationService> configurationService,
        Lazy<ClaimStatusService> claimStatusService,
        Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IModalityService> modalityService,
        Lazy<IMessenger> messenger)
        : base(userFeedbackService, fileSourceProvider, imageProcessor, fileSystem, membershipSession, configurationService, claimStatusService, analyticsService, mainThreadDispatcher, modalityService)
    {
        this.navigationService = navigationService;
        this.exceptionLogger = exceptionLogger;
        this.membershipSession = membershipSession;
        this.uploadQueue = uploadQueue;
        this.claimCache = claimCache;
        this.analyticsService = analyticsService;
        this.mainThreadDispatcher = mainThreadDispatcher;
        this.messenger = messenger;

        // Subscriptions made here are undone in OnDeactivated in the same set, so the two must be
        // kept in step.
        this.Attachments.CollectionChanged += this.ClaimsCollectionChanged;

        this.messenger.Value.Register<UploadJob>(this, this.HandleUploadMessage);

        this.PropertyChanged += this.OnViewModelPropertychanged;

        // Computes the initial ReceiptsReceived from whatever claim is already set; later claim
        // changes recompute it through OnViewModelPropertychanged.
        this.UpdateOnReceiptsUploaded();

        this.FetchMaxFileSize();
    }

    /// <summary>
    /// Created on first access and reused afterwards, so bindings always see the same command
    /// instance.
    /// </summary>
    public RelayCommand AttachCommand => this.attachCommand ??= new RelayCommand(async () => await this.ExecuteAttachCommandAsync());

    /// <summary>
    /// Navigates to the post-claim status page, passing the current claim and suffix filter.
    /// </summary>
    public RelayCommand DontHaveReceiptCommand => this.dontHaveReceiptCommand ??= new RelayCommand(() => this.navigationService.Value.NavigateTo(ClaimFormViewModel.PostClaimStatusKey, new ClaimNavigation { Claim = this.ClaimResponseModel, Suffix = this.SuffixFilter }));

    public bool ReceiptsReceived
    {
        get
        {
            return this.receiptsReceived;
        }

        set
        {
            this.SetProperty(ref this.receiptsReceived, value, nameof(this.ReceiptsReceived));
        }
    }

    // Expose a new property so that platforms can update their UI on change
    public string AttachmentExplanation
    {
        get
        {
            // Has no backing field, so bound views learn of changes only through the notification
            // raised by the MaxFileSizeText setter.
            return string.Format(AppResources.ClaimAttachReceiptsExplanation, this.MaxFileSizeText);
        }
    }

    private string MaxFileSizeText
    {
        get
        {
            return this.attachmentExplanation;
        }

        set
        {
            // SetProperty returns true only when the value actually changed, so
            // AttachmentExplanation is re-announced only then.
            if (this.SetProperty(ref this.attachmentExplanation, value))
            {
                this.OnPropertyChanged(nameof(this.AttachmentExplanation));
            }
        }
    }

    protected override void OnDeactivated()
    {
        this.Attachments.CollectionChanged -= this.ClaimsCollectionChanged;
        this.PropertyChanged -= this.OnViewModelPropertychanged;

        this.messenger.Value.Unregister<UploadJob>(this);

        base.OnDeactivated();
    }

    private void FetchMaxFileSize()
    {
        // Runs in the background and discards the task, so construction does not wait for the size
        // to load.
        _ = Task.Run(this.LoadMaxFileSizeAsync);
    }

    private async Task ExecuteAttachCommandAsync()
    {
        this.analyticsService.Value.LogEvent(StringTable.Text086, null, false, false, null);
        await this.PickAttachmentsAsync();
    }

    private void UpdateOnReceiptsUploaded()
    {
        // Marshalled to the main thread because it sets the bindable ReceiptsReceived property.
        _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.CheckIfReceiptsUploaded);
    }

    private void OnViewModelPropertychanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(this.ClaimResponseModel))
        {
            this.UpdateOnReceiptsUploaded();
        }
    }

    /// <summary>
    /// Item PropertyChanged subscriptions are moved first, so removed items stop and added items
    /// start reporting IsPendingRemoval toggles. Only Add and Remove are handled; any other action,
    /// such as Reset or Replace, throws.
    /// </summary>
    private async void ClaimsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.OldItems is not null)
        {
            foreach (var item in e.OldItems.Cast<UploadItem>())
            {
                item.PropertyChanged -= this.OnClaimAttachmentPropertyChanged;
            }
        }

        if (e.NewItems is not null)
        {
            foreach (var item in e.NewItems.Cast<UploadItem>())
            {
                item.PropertyChanged += this.OnClaimAttachmentPropertyChanged;
            }
        }

        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Remove:
                UploadItem stoppedFile = null;
                var remainingFiles = e.OldItems.Cast<UploadItem>();

                // With a single removed item, that item is the one whose upload is stopped.
                if (e.OldItems.Count == 1)
                {
                    stoppedFile = remainingFiles.ElementAt(0);
                }
                else
                {
                    stoppedFile = remainingFiles.Where(x => e.NewItems.Cast<UploadItem>().Any(y => !x.Id.Equals(y.Id))).FirstOrDefault();
                }

                if (this.attachmentsToUpload.Contains(stoppedFile))
                {
                    this.attachmentsToUpload.Remove(stoppedFile);
                }

                // The upload is cancelled before the queue entry is removed, using the token
                // stored by HandleUploadMessage.
                stoppedFile.CancellationToken?.Cancel();

                // remove from queue
                await this.uploadQueue.Value.RemoveAsync(stoppedFile.UploadQueueItem);

                break;
            case NotifyCollectionChangedAction.Add:
                var addedFiles = e.NewItems.Cast<UploadItem>();
                IEnumerable<UploadItem> newFiles;
                // A single added item is uploaded on its own.
                if (e.NewItems.Count == 1)
                {
                    newFiles = new List<UploadItem> { addedFiles.ElementAt(0) };
                }
                else
                {
                    newFiles = addedFiles.Where(x => e.OldItems.Cast<UploadItem>().Any(y => y.Id.Equals(x.Id)));
                }

                await Task.Delay(100);
                // UploadClaimAttachments filters out non-idle items itself, so the whole set is
                // passed through.
                await this.UploadClaimAttachments(newFiles);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void OnClaimAttachmentPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only IsPendingRemoval matters here: false re-queues the item, true dequeues it, each on
        // a background thread.
        if (!e.PropertyName.Equals(nameof(UploadItem.IsPendingRemoval)))
        {
            return;
        }

        if (sender is not UploadItem claimAttachment)
        {
            return;
        }

        if (!claimAttachment.IsPendingRemoval)
        {
            _ = Task.Run(() => this.AttemptQueueClaimAttachment(claimAttachment));
        }
        else
        {
            _ = Task.Run(() => this.RemoveClaimAttachmentFromQueue(claimAttachment));
        }
    }

    private async Task AttemptQueueClaimAttachment(UploadItem claimAttachment)
    {
        // Shares itemLock with RemoveClaimAttachmentFromQueue, so a quick toggle back and forth
        // applies queue changes in order.
        using var releaser = await itemLock.LockAsync();

        await this.uploadQueue.Value.QueueForUploadAsync(claimAttachment.UploadQueueItem);
        this.attachmentsToUpload.Remove(claimAttachment);
    }

    private async Task RemoveClaimAttachmentFromQueue(UploadItem claimAttachment)
    {
        using var releaser = await itemLock.LockAsync();

        await this.uploadQueue.Value.RemoveAsync(claimAttachment.UploadQueueItem);
        // Kept here so a later toggle or removal can find it again.
        this.attachmentsToUpload.Add(claimAttachment);
    }

    private async Task LoadMaxFileSizeAsync()
    {
        // Waits for the inherited size task, formats it as megabytes, and assigns MaxFileSizeText,
        // which notifies AttachmentExplanation.
        var maxFileSize = await this.MaxFileSizeTask;
        this.MaxFileSizeText = NumberFormatExtensions.FormatMegabytes(maxFileSize);
    }

    private async Task FetchClaimDetail()
    {
        // A missing LoggedInPersonId becomes 0 through GetValueOrDefault. Reassigning
        // ClaimResponseModel reaches OnViewModelPropertychanged, which recomputes ReceiptsReceived
        // if the base raises PropertyChanged for it.
        this.ClaimResponseModel = await this.claimCache.Value.GetClaimDetailAsync(this.ClaimResponseModel.ClaimNumber, this.membershipSession.Value.Membership.LoggedInPersonId.GetValueOrDefault(), true);
    }

    private async Task UploadClaimAttachments(IEnumerable<UploadItem> newAttachments)
    {
        try
        {
            // Declared inside the try, so the lock is released before the catch block logs and
            // marks failures.
            using var releaser = await uploadLock.LockAsync();

            if (this.ClaimResponseModel is null)
            {
                throw new Exception("Claim Response Not Set");
            }

            var memberId = this.membershipSession.Value.MembershipId;
            var suffix = this.membershipSession.Value.Suffix;
            var claimNumber = this.ClaimNumber;

            // Only Idle items are sent, so items already uploading, failed or complete are not
            // queued twice.
            var attachmentsToCreate = newAttachments.Where(it => it.UploadStatus == UploadStatus.Idle).ToList();

            var item = await this.uploadQueue.Value.QueueForUploadAsync(memberId, suffix, claimNumber, attachmentsToCreate);

            // Map item to attachments
            if (item is not null)
            {
                // The single returned queue item is attached to every matching attachment in the
                // set, including non-idle ones, so later removal can dequeue it.
                foreach (var attachment in newAttachments)
                {
                    var matchingAttachment = this.Attachments.FirstOrDefault(a => a.Id.Equals(attachment.Id));
                    if (matchingAttachment is not null)
                    {
                        matchingAttachment.UploadQueueItem = item;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);

            if (newAttachments is not null)
            {
                foreach (var claimAttachment in newAttachments)
                {
                    claimAttachment.UploadStatus = UploadStatus.Failed;
                }
            }
        }
    }

    private void HandleUploadMessage(object recipient, UploadJob message)
    {
        // Messages are matched by comparing the item Id with the job's FileName; messages for
        // files not in this view are ignored.
        var claimAttachment = this.Attachments.FirstOrDefault(it => it.Id == message.FileName);

        if (claimAttachment is null)
        {
            return;
        }

        switch (message.Status)
        {
            case UploadStatus.Uploading:
            case UploadStatus.Idle:
                // Example: BytesTotal 512 and BytesQueued 2048 give 512 / 2048 × 100 = 25. A
                // BytesQueued of 0 yields 0 instead of dividing by zero. Idle messages are also
                // shown as Uploading.
                var percentComplete = message.BytesQueued == 0 ? 0 : (message.BytesTotal / (float)message.BytesQueued) * 100;
                claimAttachment.Progress = percentComplete;
                claimAttachment.UploadStatus = UploadStatus.Uploading;
                break;
            case UploadStatus.Failed:
                claimAttachment.Progress = 0;
                claimAttachment.UploadStatus = UploadStatus.Failed;
                // Logs the status name through TrackUploadError; Complete and ServerDown are
                // logged the same way.
                this.TrackUploadError(UploadStatus.Failed);

                break;
            case UploadStatus.Complete:
                claimAttachment.Progress = 100;
                claimAttachment.UploadStatus = UploadStatus.Complete;
                this.TrackUploadError(UploadStatus.Complete);

                // Marshalled to the main thread because ReceiptsUploaded is a bindable property.
                _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() =>
                {
                    this.ReceiptsUploaded = true;
                    return true;
                });

                this.RequestClaimDetail();
                break;
            case UploadStatus.ServerDown:
                claimAttachment.Progress = 0;
                claimAttachment.UploadStatus = UploadStatus.ServerDown;
                this.TrackUploadError(UploadStatus.ServerDown);
                break;
            // An unrecognised status throws, so the request and cancel source below are not stored
            // for it.
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Storing the request and cancel source lets a later removal in ClaimsCollectionChanged
        // cancel the upload and dequeue it.
        claimAttachment.UploadQueueItem = message.Request;
        claimAttachment.CancellationToken = message.CancelSource;
    }

    private void RequestClaimDetail()
    {
        // The flag is never reset here, so the claim detail is refetched at most once per
        // instance, and not at all once receipts are already recorded.
        if (this.claimDetailRequested || this.ReceiptsReceived)
        {
            return;
        }

        this.claimDetailRequested = true;
        _ = Task.Run(this.FetchClaimDetail);
    }

    private void CheckIfReceiptsUploaded()
    {
        // A null claim counts as not received.
        this.ReceiptsReceived = this.ClaimResponseModel is not null && this.ClaimResponseModel.Status == Status.ReceiptsReceived;
    }

    private void TrackUploadError(UploadStatus uploadStatus)
    {
        // Sends the status name as the single event parameter.
        var eventParams = new List<KeyValuePair<string, string>> { new(StringTable.Text089, uploadStatus.ToString()) };
        this.analyticsService.Value.LogEvent(StringTable.Text088, eventParams, false, false, null);
    }
}

/*
 * Drives the receipt-attachment step of a claim: it watches the inherited Attachments collection,
 * sends newly added files to the session service's upload queue, and applies upload progress
 * messages to each AttachmentItem. Items added to or removed from the list arrive through the
 * collection's change event. Toggling an item's IsPendingRemoval takes it out of the queue or puts
 * it back, and _claimAttachments holds the items currently set aside. Progress arrives through the
 * messenger as UploadProgressMessage, and a completed upload can trigger a one-time claim refresh
 * so ReceiptsReceived follows the server status. The subscriptions made in the constructor are
 * undone in OnDeactivated.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using Bravavel.Mobile.MyBravavel.Core.Navigation;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    internal sealed class AttachReceiptsViewModel : ClaimViewModelBase<AttachReceiptsViewModel>
    {
        public const string AttachPageKey = "standard.claim.attach";
        private readonly Lazy<ISessionService> _ahClaimSubmitterPlugin;
        private readonly Lazy<NavigationService> _navigationPlugin;
        private readonly Lazy<ILoggingService> _loggingService;
        private readonly Lazy<MembershipService> _membershipPlugin;
        private readonly Lazy<IClaimsCache> _claimPlugin;
        private readonly Lazy<IAnalyticsTracker> _journeyPlugin;
        private readonly Lazy<IMainThreadDispatcher> _messageHandlerPlugin;
        private readonly Lazy<ISharedMessenger> _messenger;
        private string _attachmentExplanation;
        private bool _isReceiptUploadCompleted;
        private RelayCommand _attachCommand;
        private RelayCommand _dontHaveReceiptCommand;
        private bool _receiptsReceived;
        /// <summary>
        /// Items set aside from uploading: CancelUploadAndRemoveAttachmentAsync adds an item when
        /// its IsPendingRemoval turns true, and re-queueing it or removing it from Attachments
        /// takes it out again.
        /// </summary>
        private readonly List<AttachmentItem> _claimAttachments = new();

        /// <summary>
        /// Both locks are static, so every instance shares them: _uploadLock serializes batch
        /// queueing of newly added files, and _queueLock serializes the single-item re-queue and
        /// removal triggered by IsPendingRemoval.
        /// </summary>
        private static readonly AsyncLockProvider _uploadLock = new AsyncLockProvider();
        private static readonly AsyncLockProvider _queueLock = new AsyncLockProvider();

        public AttachReceiptsViewModel(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<IAttachmentSourceProvider> attachmentSourceProvider,
            Lazy<IImageService> imageService,
            Lazy<FileService> fileService,
            Lazy<MembershipService> membershipPlugin,
            Lazy<ISessionService> ahClaimSubmitterPlugin,
            Lazy<NavigationService> navigationPlugin,
            Lazy<ILoggingService> loggingService,
            Lazy<IClaimsCache> claimPlugin,
            Lazy<IAnalyticsTracker> journeyPlugin,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IConnectivityService> connectivityService,
            Lazy<IMainThreadDispatcher> messageHandlerPlugin,
            Lazy<IClaimsLookupService> claimsLookupService,
            Lazy<ISharedMessenger> messenger)
            : base(
                  dialogService,
                  attachmentSourceProvider,
                  imageService,
                  fileService,
                  membershipPlugin,
                  remoteConfiguration,
                  connectivityService,
                  journeyPlugin,
                  messageHandlerPlugin,
                  claimsLookupService)
        {
            _navigationPlugin = navigationPlugin;
            _loggingService = loggingService;
            _membershipPlugin = membershipPlugin;
            _ahClaimSubmitterPlugin = ahClaimSubmitterPlugin;
            _claimPlugin = claimPlugin;
            _journeyPlugin = journeyPlugin;
            _messageHandlerPlugin = messageHandlerPlugin;
            _messenger = messenger;

            // The constructor is the only place these three handlers are attached, and
            // OnDeactivated detaches all of them.
            Attachments.CollectionChanged += AttachmentsCollectionChanged;

            _messenger.Value.Register<UploadProgressMessage>(this, OnProgressUpdated);
            PropertyChanged += OnPropertyChanged;

            // Neither call is awaited: ReceiptsReceived is computed on the main thread and the
            // explanation text is filled in on a thread-pool task, so either may finish after
            // construction returns.
            UpdateReceiptsReceivedOnMainThread();
            LoadExplanationText();
        }

        /// <summary>
        /// Created on first access and reused; it logs the analytics event, then calls the
        /// inherited OpenAttachmentsAsync.
        /// </summary>
        public RelayCommand AttachCommand => _attachCommand ??= new RelayCommand(
            async () => await NavigateToAttachmentsPageAsync());

        /// <summary>
        /// Passes the current claim and suffix so the not-received page works on the same claim.
        /// </summary>
        public RelayCommand DontHaveReceiptCommand => _dontHaveReceiptCommand ??= new RelayCommand(
            () => _navigationPlugin.Value
                .NavigateTo(ViewModelLocator.ClaimAttachNotReceivedKeyS1,
                    new ClaimNavigationParameters { Claim = ClaimResponseModel, Suffix = Suffix }));

        public bool ReceiptsReceived
        {
            get => _receiptsReceived;
            set => SetProperty(ref _receiptsReceived, value);
        }

        /// <summary>
        /// Fills the resource format string with the formatted maximum upload size; until
        /// SetExplanationTextAsync finishes, the argument is null, which string.Format renders as
        /// empty text.
        /// </summary>
        public string AttachmentExplanation => string.Format(AppResources.ClaimAttachReceiptsExplanation, HowLongForClaimResponse);

        private string HowLongForClaimResponse
        {
            get => _attachmentExplanation;
            set
            {
                // Raises AttachmentExplanation only when the stored value actually changed,
                // because that property is computed and has no change notification of its own.
                if (SetProperty(ref _attachmentExplanation, value))
                {
                    OnPropertyChanged(nameof(AttachmentExplanation));
                }
            }
        }

        protected override void OnDeactivated()
        {
            Attachments.CollectionChanged -= AttachmentsCollectionChanged;
            PropertyChanged -= OnPropertyChanged;
            _messenger.Value.Unregister<UploadProgressMessage>(this);
            base.OnDeactivated();
        }

        private void LoadExplanationText()
        {
            _ = Task.Run(SetExplanationTextAsync);
        }

        private async Task SetExplanationTextAsync()
        {
            // Runs on a thread-pool task, so this setter and its change notifications fire off the
            // main thread.
            HowLongForClaimResponse = FileSizeFormatter.Format(await MaxUploadSizeTask);
        }

        private void UpdateReceiptsReceivedOnMainThread()
        {
            _messageHandlerPlugin.Value.InvokeOnMainThreadAsync(UpdateReceiptsReceived);
        }

        private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // When a claim change is announced under this name, ReceiptsReceived is recomputed on
            // the main thread.
            if (e.PropertyName == nameof(ClaimResponseModel))
            {
                UpdateReceiptsReceivedOnMainThread();
            }
        }

        private async void AttachmentsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Old items are unhooked and new ones hooked before any action-specific work, so
            // OnAttachmentChanged stays attached to the items currently in the list.
            if (e.OldItems is not null)
            {
                foreach (var attachment in e.OldItems.Cast<AttachmentItem>())
                {
                    attachment.PropertyChanged -= OnAttachmentChanged;
                }
            }

            if (e.NewItems is not null)
            {
                foreach (var attachment in e.NewItems.Cast<AttachmentItem>())
                {
                    attachment.PropertyChanged += OnAttachmentChanged;
                }
            }

            var action = e.Action;
            if (action == NotifyCollectionChangedAction.Add)
            {
                IEnumerable<AttachmentItem> newItems = e.NewItems.Cast<AttachmentItem>();
                // The list is materialized before the 100 ms delay so the batch stays fixed across
                // the await.
                IEnumerable<AttachmentItem> addedAttachments = newItems.ToList();

                await Task.Delay(100);

                await UpdateSequenceAndAddToQueue(addedAttachments);
            }
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                AttachmentItem originalAttachment = null;

                IEnumerable<AttachmentItem> removedAttachments =
                    e.OldItems.Cast<AttachmentItem>();

                // One removed item is handled directly. With several, every item after the first
                // is dequeued here and the first is handled by the shared code below, so each item
                // gets the same treatment: dropped from _claimAttachments, cancelled if a token
                // was set, and removed from the upload queue.
                if (e.OldItems.Count == 1)
                {
                    originalAttachment = removedAttachments.ElementAt(0);
                }
                else
                {
                    foreach (var removedAttachment in removedAttachments.Skip(1).ToList())
                    {
                        _claimAttachments.Remove(removedAttachment);
                        removedAttachment.CancellationToken?.Cancel();
                        await _ahClaimSubmitterPlugin.Value.RemoveAsync(removedAttachment.UploadQueueItem);
                    }

                    originalAttachment = removedAttachments.ElementAt(0);
                }

                // The item is in _claimAttachments only if it was marked pending removal before
                // being deleted.
                if (_claimAttachments.Contains(originalAttachment))
                {
                    _claimAttachments.Remove(originalAttachment);
                }

                var source = originalAttachment.CancellationToken;

                source?.Cancel();

                await _ahClaimSubmitterPlugin.Value.RemoveAsync(originalAttachment.UploadQueueItem);
            }
            else
            {
                // Reset, Replace and Move are not handled and end in this exception.
                throw new ArgumentOutOfRangeException();
            }
        }

        private async Task UpdateSequenceAndAddToQueue(IEnumerable<AttachmentItem> newAttachments)
        {
            try
            {
                // Holding the static lock keeps batches from different calls, even from other
                // instances, from being queued at the same time.
                using (await _uploadLock.LockAsync())
                {
                    if (ClaimResponseModel is null)
                    {
                        // Thrown inside the try, so it is logged and marks the whole batch Failed
                        // instead of escaping.
                        throw new Exception("Claim summary data is null");
                    }

                    var membershipId = _membershipPlugin.Value.MembershipId;
                    var suffix = _membershipPlugin.Value.Suffix;
                    // Only Idle items are queued. For example, if one of three new items is
                    // already Uploading, two are queued, yet the returned queue item is still
                    // attached below to all three that remain in Attachments.
                    var uploadQueueItem = await _ahClaimSubmitterPlugin.Value.QueueForUploadAsync(
                        membershipId,
                        suffix,
                        ClaimNumber,
                        newAttachments
                           .Where(na => na.UploadStatus == UploadStatus.Idle)
                           .ToList());

                    if (uploadQueueItem is not null)
                    {
                        foreach (var newAttachment in newAttachments)
                        {
                            // Items are looked up in Attachments by Id, so an item removed from
                            // the list during the delay or the queueing gets no queue item.
                            AttachmentItem? attachment = Attachments.FirstOrDefault(x => x.Id.Equals(newAttachment.Id));
                            if (attachment is not null)
                            {
                                attachment.UploadQueueItem = uploadQueueItem;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                await _loggingService.Value.LogHandledExceptionAsync(exception);
                // Every item of the batch is marked Failed, including ones that were not Idle.
                if (newAttachments is not null)
                {
                    foreach (var claimAttachment in newAttachments)
                    {
                        claimAttachment.UploadStatus = UploadStatus.Failed;
                    }
                }
            }
        }

        private async Task NavigateToAttachmentsPageAsync()
        {
            _journeyPlugin.Value.LogEvent(AnalyticsEvents.AttachReceipts, null, false, false, null);
            await OpenAttachmentsAsync();
        }

        private void OnAttachmentChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals(nameof(AttachmentItem.IsPendingRemoval)))
            {
                return;
            }

            if (sender is not AttachmentItem uploadingAttachment)
            {
                return;
            }

            if (uploadingAttachment.IsPendingRemoval)
            {
                // Both branches run on the thread pool and are not awaited; _queueLock lets only
                // one of them touch the queue and _claimAttachments at a time.
                _ = Task.Run(() => CancelUploadAndRemoveAttachmentAsync(uploadingAttachment));
            }
            else
            {
                _ = Task.Run(() => AddAttachmentToUploadQueue(uploadingAttachment));
            }
        }

        private async Task AddAttachmentToUploadQueue(AttachmentItem uploadingAttachment)
        {
            using (await _queueLock.LockAsync())
            {
                // Re-queues the item's existing queue item, then takes the item off the set-aside
                // list.
                await _ahClaimSubmitterPlugin.Value.QueueForUploadAsync(uploadingAttachment.UploadQueueItem);
                _claimAttachments.Remove(uploadingAttachment);
            }
        }

        private async Task CancelUploadAndRemoveAttachmentAsync(AttachmentItem attachmentPendingRemoval)
        {
            using (await _queueLock.LockAsync())
            {
                var claimAttachmentUploadQueueItem = attachmentPendingRemoval.UploadQueueItem;
                // Removes the queue item, then records the attachment as set aside so a later
                // removal from Attachments can find it.
                await _ahClaimSubmitterPlugin.Value.RemoveAsync(claimAttachmentUploadQueueItem);
                _claimAttachments.Add(attachmentPendingRemoval);
            }
        }

        private void OnProgressUpdated(object sender, UploadProgressMessage notification)
        {
            // Messages whose FileId matches no item here are ignored.
            AttachmentItem? uploadingAttachment = Attachments.FirstOrDefault(x => x.Id == notification.FileId);
            if (uploadingAttachment is null)
            {
                return;
            }

            switch (notification.UploadStatus)
            {
                case UploadStatus.Idle:
                case UploadStatus.Uploading:
                {
                    // Gives the percent of bytes sent; for example, 512 of 2048 gives 25. A zero
                    // total yields 0 instead of dividing by zero, and an Idle report is shown as
                    // Uploading.
                    uploadingAttachment.Progress = notification.TotalBytesToSend == 0 ? 0f
                        : notification.TotalBytesSent / (float)notification.TotalBytesToSend * 100;

                    uploadingAttachment.UploadStatus = UploadStatus.Uploading;
                    break;
                }

                case UploadStatus.Failed:
                {
                    uploadingAttachment.Progress = 0f;
                    uploadingAttachment.UploadStatus = UploadStatus.Failed;
                    FireUploadStatusChangedAnalyticsEvent(UploadStatus.Failed);
                    break;
                }

                case UploadStatus.Complete:
                {
                    uploadingAttachment.Progress = 100f;
                    uploadingAttachment.UploadStatus = UploadStatus.Complete;
                    FireUploadStatusChangedAnalyticsEvent(UploadStatus.Complete);
                    // ReceiptsUploaded is set on the main thread without awaiting.
                    _ = _messageHandlerPlugin.Value.InvokeOnMainThreadAsync(() => ReceiptsUploaded = true);
                    CheckNotAllFilesAreUploaded();
                    break;
                }

                case UploadStatus.ServerDown:
                {
                    uploadingAttachment.Progress = 0f;
                    uploadingAttachment.UploadStatus = UploadStatus.ServerDown;
                    FireUploadStatusChangedAnalyticsEvent(UploadStatus.ServerDown);
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Every handled status ends by adopting the message's queue item and cancellation
            // token, which a later removal uses to cancel and dequeue.
            uploadingAttachment.UploadQueueItem = notification.UploadQueueItem;
            uploadingAttachment.CancellationToken = notification.CancellationToken;
        }

        private void CheckNotAllFilesAreUploaded()
        {
            // The refresh happens at most once per instance, and not at all when the claim already
            // shows receipts received.
            if (_isReceiptUploadCompleted || ReceiptsReceived)
            {
                return;
            }

            _isReceiptUploadCompleted = true;
            _ = Task.Run(RefreshClaimAsync);
        }

        private async Task RefreshClaimAsync()
        {
            // Runs on the thread pool, and GetValueOrDefault passes a missing LoggedInPersonId as
            // 0. The result replaces ClaimResponseModel, which can then update ReceiptsReceived
            // through OnPropertyChanged.
            ClaimResponseModel = await _claimPlugin.Value.GetClaimDetailAsync(
                ClaimResponseModel.ClaimNumber,
                _membershipPlugin.Value.Membership.LoggedInPersonId.GetValueOrDefault(),
                true);
        }

        private void FireUploadStatusChangedAnalyticsEvent(Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus uploadStatus)
        {
            // A single parameter carries the status name, for example "Failed".
            var parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(AnalyticsEvents.UploadStatusParameter, uploadStatus.ToString()),
            };

            _journeyPlugin.Value.LogEvent(AnalyticsEvents.ReceiptUploadStatusChanged, parameters, false, false, null);
        }

        private void UpdateReceiptsReceived()
        {
            var claim = ClaimResponseModel;

            // False when no claim is loaded yet; true only for the ReceiptsReceived status.
            ReceiptsReceived = claim != null && claim.Status == Status.ReceiptsReceived;
        }
    }
}

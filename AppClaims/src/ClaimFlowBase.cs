/*
 * Base view model for claim flows that keeps an in-progress claim saved and submits requests
 * through a background queue. Property changes made through SetAndNotify and collection changes
 * passed to OnCollectionChanged both end in SaveState. SaveState snapshots ClaimState, together
 * with the modality and flow type, into the claim flow service. SubmitRequestAsync pushes a
 * request onto the claim queue on a worker task. It then waits up to 30 seconds for a
 * ContextualRequest message whose Fallback carries the same request id. Initialise must run first
 * so that message can arrive, and once a submission wait ends, saving stops.
 */
namespace App.Claims {

    internal abstract class ClaimFlowBase : ViewModelBase, IClaimFlow {

        private readonly System.Lazy<IClaimFlowService> claimFlowService;

        private readonly System.Lazy<IAnalyticsService> analyticsService;

        private readonly System.Lazy<IClaimQueue> claimQueue;

        private readonly System.Lazy<IUserFeedbackService> feedbackService;

        private readonly System.Lazy<IExceptionLogger> exceptionLogger;

        private readonly System.Lazy<IPersistentQueue> persistentQueue;

        private readonly System.Lazy<IJobQueueProcessor> queueProcessor;

        private readonly System.Lazy<global::CommunityToolkit.Mvvm.Messaging.IMessenger> messenger;

        protected bool IsDirty;

        /// <summary>
        /// Keyed string data of the claim; it must be set through ClaimState before SaveState runs,
        /// because ToDictionary on a null source throws ArgumentNullException.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentDictionary<string, string> claimState;

        private ClaimForm currentModality;

        /// <summary>
        /// Replaced for each submission, so only the wait of the latest request can be completed.
        /// </summary>
        private System.Threading.Tasks.TaskCompletionSource<IRequestTracked> completionSource;

        private System.Threading.CancellationTokenSource timeoutCancellation;

        /// <summary>
        /// Id of the latest submitted request, matched against incoming messages.
        /// </summary>
        private System.Guid currentRequestId;

        /// <summary>
        /// Set once a submission wait ends, by result or by timeout; from then on SaveState returns
        /// without saving.
        /// </summary>
        private bool submissionFinished;

        /// <summary>
        /// Dependencies are held as Lazy, so each service is resolved only on its first Value
        /// access.
        /// </summary>
        protected ClaimFlowBase(System.Lazy<IClaimFlowService> _claimFlowService, System.Lazy<IClaimQueue> _claimQueue, System.Lazy<IUserFeedbackService> _dialogService, System.Lazy<IAnalyticsService> _analyticsService, System.Lazy<IExceptionLogger> _exceptionLogger, System.Lazy<IPersistentQueue> _backgroundQueueService, System.Lazy<IJobQueueProcessor> _backgroundQueueProcessorService, System.Lazy<global::CommunityToolkit.Mvvm.Messaging.IMessenger> _messengerService) {
            claimFlowService = _claimFlowService;
            analyticsService = _analyticsService;
            feedbackService = _dialogService;
            claimQueue = _claimQueue;
            exceptionLogger = _exceptionLogger;
            persistentQueue = _backgroundQueueService;
            queueProcessor = _backgroundQueueProcessorService;
            messenger = _messengerService;
        }

        public abstract void RestoreState(System.Collections.Generic.Dictionary<string, string> state);

        protected System.Collections.Concurrent.ConcurrentDictionary<string, string> ClaimState {
            get {
                return claimState;
            }
            set {
                claimState = value;
            }
        }

        public abstract global::Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows.ClaimFlowType FlowType {
            get;
        }

        public string FlowName {
            get {
                return FlowType.ToString();
            }
        }

        public virtual ClaimForm CurrentModality {
            get {
                return currentModality;
            }
            set {
                SetAndNotify(ref currentModality, value);
            }
        }

        protected System.Lazy<global::CommunityToolkit.Mvvm.Messaging.IMessenger> MessengerLazy {
            get {
                return messenger;
            }
        }

        /// <summary>
        /// Read at each save, so every saved claim is stamped with the time of that save.
        /// </summary>
        private System.DateTime ClaimStartedDate {
            get {
                return System.DateTime.Now;
            }
        }

        /// <summary>
        /// Without this registration nothing completes the wait in SubmitRequestAsync, so it always
        /// returns null after the timeout.
        /// </summary>
        public virtual void Initialise() {
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Register<ContextualRequest>(messenger.Value, this, new global::CommunityToolkit.Mvvm.Messaging.MessageHandler<object, ContextualRequest>(OnClaimSubmissionCompleted));
        }

        protected override void OnDeactivated() {
            global::CommunityToolkit.Mvvm.Messaging.IMessengerExtensions.Unregister<ContextualRequest>(messenger.Value, this);
            base.OnDeactivated();
        }

        public abstract System.Threading.Tasks.Task SubmitClaimAsync(System.Action cancellationRequestedCallback);

        public virtual bool ValidateClaim() {
            return true;
        }

        /// <summary>
        /// Saves before returning, so the returned state matches what was persisted, unless
        /// submission has finished.
        /// </summary>
        public System.Collections.Concurrent.ConcurrentDictionary<string, string> GetCurrentState() {
            SaveState();
            return ClaimState;
        }

        protected void SaveIfDirty() {
            if (!IsDirty) {
                SaveState();
            }
        }

        protected virtual void SaveState() {
            if (submissionFinished) {
                return;
            }
            // ToDictionary copies the concurrent dictionary into a new plain dictionary, so later
            // edits to ClaimState do not change the saved claim.
            var claim = new global::Bravavel.Mobile.MyBravavel.Core.Services.Claims.PersistentClaim {
                ClaimStartedDate = ClaimStartedDate,
                ClaimData = System.Linq.Enumerable.ToDictionary(ClaimState, pair => pair.Key, pair => pair.Value),
                ClaimStartedModality = CurrentModality,
                ClaimFlowType = FlowType
            };
            claimFlowService.Value.SaveClaim(claim);
        }

        protected void CloseStoredClaim() {
            claimFlowService.Value.CloseClaim();
        }

        protected async System.Threading.Tasks.Task ShowTakesLongerDialogAsync() {
            // The saved claim is discarded before the message is shown; CloseStoredClaim is handed
            // to the message as its action.
            await DiscardSavedClaimAsync();
            await feedbackService.Value.ShowMessage(global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimSubmissionMessage, global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimSubmissionTakeLongerMessage, global::Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ContinueButton, new System.Action(CloseStoredClaim));
            analyticsService.Value.LogEvent(StringTable.Text083, null, false, false, null);
        }

        protected void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            SaveState();
        }

        protected async System.Threading.Tasks.Task<IRequestTracked> SubmitRequestAsync(ModalityBase request) {
            timeoutCancellation?.Cancel();
            timeoutCancellation = new System.Threading.CancellationTokenSource();
            var token = timeoutCancellation.Token;
            completionSource = new System.Threading.Tasks.TaskCompletionSource<IRequestTracked>();
            currentRequestId = request.RequestId;
            // The worker task is not awaited, so the wait below starts at once; its exceptions go
            // to the exception logger.
            TaskExtensions.ObserveExceptions(System.Threading.Tasks.Task.Run(async () => {
                await claimQueue.Value.PushAsync(request);
                await ProcessQueueAsync();
            }), exceptionLogger);
            var resultTask = completionSource.Task;
            // Whichever ends first wins. For example, a reply after 31 seconds arrives when null
            // has already been returned.
            var finished = await System.Threading.Tasks.Task.WhenAny(resultTask, System.Threading.Tasks.Task.Delay(30000, token));
            submissionFinished = true;
            if (finished != resultTask) {
                return null;
            }
            return await resultTask;
        }

        protected async System.Threading.Tasks.Task DiscardSavedClaimAsync() {
            await claimFlowService.Value.DiscardSavedClaimAsync();
        }

        protected bool SetAndNotify<e>(ref e backingStore, e value = default(e), [global::System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") {
            // SetProperty returns true only when the value changed, and only then is a save
            // attempted.
            if (base.SetProperty(ref backingStore, value, propertyName)) {
                SaveIfDirty();
                return true;
            }
            return false;
        }

        private async System.Threading.Tasks.Task ProcessQueueAsync() {
            // Enqueues a job keyed by the full type name of ClaimPushJob with no payload, then
            // runs the processor now instead of leaving the job for a later run.
            await persistentQueue.Value.QueueAsync(typeof(ClaimPushJob).FullName, null);
            await queueProcessor.Value.ProcessBackgroundQueueNowAsync(System.Threading.CancellationToken.None);
        }

        private void OnClaimSubmissionCompleted(object recipient, ContextualRequest message) {
            // Replies for older requests and messages without a Fallback are ignored.
            if (message?.Fallback != null && message.Fallback.RequestId == currentRequestId) {
                completionSource.SetResult(message.Fallback);
            }
        }


    }
}

/*
 * Drives the shared lifecycle of a claim flow view model. It keeps claim fields in a concurrent
 * string dictionary and persists a snapshot through the claim flow context whenever the data or
 * the modality changes. Submission pushes the request onto the upload queue, queues and runs a
 * background job, then waits up to thirty seconds for a messenger result whose request id matches
 * the pending one. Initialise must run before submitting so the result handler is registered, and
 * deactivation unregisters it. Once a submission wait ends, SaveState stops persisting.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;

namespace App.Claims
{
    /// <inheritdoc />
    internal abstract class ClaimFlowBase2 : ViewModelBase<ClaimFlowBase2>, IClaimFlow
    {
        private readonly Lazy<ClaimFlowContext> claimFlowContext;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IClaimUploadQueue> claimUploadQueue;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IJobQueue> jobQueue;
        private readonly Lazy<IJobQueueProcessor> jobQueueProcessor;
        private readonly Lazy<ISharedMessenger> sharedMessenger;
        /// <summary>
        /// When true, SetAndSave still updates the field but skips persisting; direct SaveState
        /// calls and collection change events ignore this flag.
        /// </summary>
        protected bool SuppressSave;
        private ConcurrentDictionary<string, string> claimData;
        private ClaimModality currentModality;
        private TaskCompletionSource<IRequestIdentified> submissionCompletion;
        private CancellationTokenSource submissionCancellation;
        /// <summary>
        /// Request id of the latest submission; result messages carrying any other id are ignored.
        /// </summary>
        private Guid pendingRequestId;
        /// <summary>
        /// Set when the submission wait ends, whether by result, delay or cancellation, and never
        /// reset here, so every later SaveState returns without saving.
        /// </summary>
        private bool isSubmitted = false;

        /// <summary>
        /// Gets the flow type.
        /// </summary>
        public abstract ClaimFlowType FlowType { get; }
        /// <inheritdoc />
        public abstract Task SubmitClaimAsync(Action onCompleted);

        /// <inheritdoc />
        public abstract void RestoreState(Dictionary<string, string> state);

        /// <summary>
        /// Gets or sets the claim data.
        /// </summary>
        protected ConcurrentDictionary<string, string> ClaimData
        {
            get
            {
                return claimData;
            }
            set
            {
                claimData = value;
            }
        }

        protected ClaimFlowBase2(Lazy<ClaimFlowContext> claimFlowContext, Lazy<IClaimUploadQueue> claimUploadQueue, Lazy<IExtendedDialogService> dialogService, Lazy<IAnalyticsTracker> analyticsTracker, Lazy<ILoggingService> loggingService, Lazy<IJobQueue> jobQueue, Lazy<IJobQueueProcessor> jobQueueProcessor, Lazy<ISharedMessenger> sharedMessenger)
        {
            this.claimFlowContext = claimFlowContext;
            this.analyticsTracker = analyticsTracker;
            this.dialogService = dialogService;
            this.claimUploadQueue = claimUploadQueue;
            this.loggingService = loggingService;
            this.jobQueue = jobQueue;
            this.jobQueueProcessor = jobQueueProcessor;
            this.sharedMessenger = sharedMessenger;
        }

        public string FlowName => FlowType.ToString();

        public virtual ClaimModality CurrentModality
        {
            get
            {
                return currentModality;
            }
            set
            {
                // A changed modality is persisted at once unless SuppressSave is set; assigning
                // the same value saves nothing.
                SetAndSave(ref currentModality, value);
            }
        }

        protected Lazy<ISharedMessenger> SharedMessenger
        {
            get
            {
                return sharedMessenger;
            }
        }

        private DateTime CurrentTime
        {
            get
            {
                return DateTime.Now;
            }
        }

        public virtual void Initialise()
        {
            // Without this registration the result message is never seen, and each submission
            // waits the full timeout and returns null.
            sharedMessenger.Value.Register<OptionedMessage>(this, OnSubmissionResultReceived);
        }

        protected override void OnDeactivated()
        {
            sharedMessenger.Value.Unregister<OptionedMessage>(this);
            base.OnDeactivated();
        }

        public virtual bool ValidateClaim()
        {
            return true;
        }

        public ConcurrentDictionary<string, string> GetCurrentState()
        {
            // Saves first so the persisted claim matches what is returned; the returned dictionary
            // is the same instance the flow keeps editing.
            SaveState();

            return ClaimData;
        }

        protected void SaveStateIfEnabled()
        {
            if (SuppressSave)
            {
                return;
            }

            SaveState();
        }

        protected virtual void SaveState()
        {
            if (isSubmitted)
            {
                return;
            }

            // ClaimStartedDate is stamped with the current local time on every save, and ClaimData
            // is copied into a plain dictionary snapshot.
            var claim = new PersistentClaim()
            {
                ClaimStartedDate = CurrentTime,
                ClaimData = ClaimData.ToDictionary(x => x.Key, x => x.Value),
                ClaimStartedModality = CurrentModality,
                ClaimFlowType = FlowType
            };
            claimFlowContext.Value.SaveClaim(claim);
        }

        protected void CloseClaim()
        {
            claimFlowContext.Value.CloseClaim();
        }

        protected async Task DiscardSavedClaimAsync()
        {
            await claimFlowContext.Value.DiscardSavedClaimAsync();
        }

        protected void OnClaimDataChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Saves on every collection change, whatever SuppressSave says.
            SaveState();
        }

        protected async Task<IRequestIdentified> SubmitWithTimeoutAsync(BaseClaimRequest request)
        {
            // Cancelling the previous token ends that earlier call's delay, so its WhenAny
            // finishes with the delay task and it returns null.
            if (submissionCancellation != null)
            {
                submissionCancellation.Cancel();
            }

            submissionCancellation = new CancellationTokenSource();
            var cancellationToken = submissionCancellation.Token;

            // A fresh completion source replaces the previous one, so only the latest submission
            // can be completed by OnSubmissionResultReceived.
            submissionCompletion = new TaskCompletionSource<IRequestIdentified>();
            pendingRequestId = request.RequestId;

            // The push and the job processing run in the background without being awaited; their
            // faults are logged instead of reaching the caller.
            TaskExtensions.ObserveFaultsWithLogging(Task.Run(async () =>
            {
                await claimUploadQueue.Value.PushAsync(request);
                await ProcessUploadQueueAsync();
            }), loggingService);

            var completionTask = submissionCompletion.Task;
            // Whichever finishes first wins: the matching result message, or the 30000 ms (30
            // second) delay.
            var completedTask = await Task.WhenAny(completionTask, Task.Delay(30000, cancellationToken));

            isSubmitted = true;
            // A null result means the wait ended by delay or cancellation rather than by a
            // matching message.
            return completedTask == completionTask
                ? await completionTask
                : null;
        }

        protected async Task HandleSlowSubmissionAsync()
        {
            // The saved claim is discarded before the message is shown, and CloseClaim is passed
            // to the dialog as its callback.
            await DiscardSavedClaimAsync();
            await dialogService.Value.ShowMessage(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimSubmissionMessage, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ClaimSubmissionTakeLongerMessage, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ContinueButton, CloseClaim);
            analyticsTracker.Value.LogEvent(AnalyticsEvents.ClaimSubmissionTakingLonger);
        }

        protected bool SetAndSave<e>(ref e field, e value = default(e))
        {
            // SetProperty reports true only when the value changed, so unchanged assignments
            // neither save nor return true.
            if (SetProperty(ref field, value, "NUSE\0e"))
            {
                SaveStateIfEnabled();
                return true;
            }

            return false;
        }

        private async Task ProcessUploadQueueAsync()
        {
            // Queues a job keyed by the full type name of ClaimQueueItem, then asks the processor
            // to run the background queue immediately with no cancellation.
            await jobQueue.Value.QueueAsync(typeof(ClaimQueueItem).FullName);
            await jobQueueProcessor.Value.ProcessBackgroundQueueNowAsync(CancellationToken.None);
        }

        private void OnSubmissionResultReceived(object sender, OptionedMessage message)
            {
                // Messages without a display payload, or for a different request id, leave the
                // pending submission waiting.
                if (message?.Display == null || message.Display.RequestId != pendingRequestId)
                {
                    return;
                }

                submissionCompletion.SetResult(message.Display);
            }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Steps;

namespace App.Claims
{
    /// <summary>
    ///     Base claim wizard
    /// </summary>
    public abstract class ClaimWizardBase : IClaimFlowService
    {
        /// <summary>
        /// The field is static, so every instance of the wizard shares the same cached claim data.
        /// SaveClaim, SetSavedClaimData, DiscardSavedClaimAsync and Reset all replace it for every
        /// instance.
        /// </summary>
        private static ConcurrentDictionary<string, string> claimData;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<ISavedClaimStore> repository;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Dictionary<ClaimStep, Type> stepActivityMapping = new Dictionary<ClaimStep, Type>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClaimWizardBase"/> class.
        /// </summary>
        /// <param name="userFeedbackService">User feedback service</param>
        /// <param name="analyticsService">Analytics service</param>
        /// <param name="repository">Saved claim store</param>
        /// <param name="mainThreadDispatcher">Main thread dispatcher</param>
        protected ClaimWizardBase(
            Lazy<IUserFeedbackService> userFeedbackService,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<ISavedClaimStore> repository,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this.userFeedbackService = userFeedbackService;
            this.analyticsService = analyticsService;
            this.repository = repository;
            this.mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        ///     Gets or sets the current flow being followed
        /// </summary>
        public IClaimFlow CurrentFlow { get; private set; }

        /// <summary>
        ///     Gets or sets the current claim step
        /// </summary>
        public int CurrentStepIndex { get; private set; }

        /// <summary>
        ///     Gets or sets the DI container lifetime scope
        /// </summary>
        protected ILifetimeScope LifetimeScope { get; private set; }

        /// <summary>
        ///     Completely closes the claim
        /// <remarks>
        ///     used by subclasses to close the claim when all steps are completed
        /// </remarks>
        /// </summary>
        public abstract void CloseClaim();

        /// <summary>
        ///     Navigates to the specified step
        /// </summary>
        /// <param name="step">Claim step</param>
        /// <returns>Awaitable task</returns>
        protected abstract Task NavigateToStepAsync(ClaimStep step);

        /// <summary>
        ///     Navigates back to the previous step
        /// </summary>
        /// <returns>Awaitable task</returns>
        protected abstract Task NavigateBackAsync();

        /// <summary>
        ///     Finishes the claim
        /// </summary>
        /// <param name="saved">Whether the claim was saved</param>
        protected abstract void FinishClaim(bool saved = false);

        /// <inheritdoc />
        public virtual async Task StartClaimAsync(ClaimFlowType claimType, ClaimForm modality, long? preSelectedMemberId)
        {
            // CreateFlow resolves every flow from this scope, so the scope has to be set first, by
            // ResumeClaimAsync or by a subclass through SetLifetimeScope.
            if (this.LifetimeScope == null)
            {
                throw new Exception("A lifetime scope must be set before a claim can be started");
            }

            var flow = this.CreateFlow(claimType);

            // For a claim type with no mapped flow, the index is set to -1 with no flow. A later
            // PreviousStepAsync then finishes the claim, and NextStepAsync does nothing.
            if (flow == null)
            {
                this.SetFlow(null, -1);
                return;
            }

            this.SetFlow(flow, 0);

            var persistedClaim = await this.repository.Value.GetSavedClaimDataAsync();

            // Saved progress is restored only when it holds at least one entry. It is restored
            // before Initialise, so Initialise sees the restored state.
            if (persistedClaim?.ClaimData?.Count > 0)
            {
                // Restore the offline state from caching
                this.CurrentFlow.RestoreState(persistedClaim.ClaimData);
            }

            flow.Initialise();

            this.CurrentFlow.CurrentModality = modality;

            var currentFlow = this.CurrentFlow;

            // Only the first matching interface or type receives the preselected member. A flow
            // that implements several of them is set through IMemberSelection.
            if (currentFlow is IMemberSelection memberSelection)
            {
                memberSelection.PreSelectedMemberId = preSelectedMemberId;
            }
            else if (currentFlow is IOrthodonticClaimStep orthodonticStep)
            {
                orthodonticStep.PreSelectedMemberId = preSelectedMemberId;
            }
            else if (currentFlow is ClaimFlow2 claimFlow)
            {
                claimFlow.PreSelectedMemberId = preSelectedMemberId;
            }

            var steps = await this.GetStepsAsync();
            // If the step list is empty, this is the default ClaimStep value, and navigation is
            // still attempted.
            var firstStep = steps.FirstOrDefault();
            await this.NavigateToStepAsync(firstStep);
        }

        /// <inheritdoc/>
        public async Task PreviousStepAsync()
        {
            // A value of -1 marks a wizard with no active flow, as set by Reset or by an unknown
            // claim type. Going back then ends the claim without asking.
            if (this.CurrentFlow == null || this.CurrentStepIndex == -1)
            {
                this.FinishClaim(false);
                return;
            }

            // Going back from the first step does not move the index. It asks the member to save
            // or discard instead.
            if (this.CurrentStepIndex == 0)
            {
                await this.ConfirmSaveClaimAsync();
                return;
            }

            var currentStep = this.CurrentStepIndex;
            this.CurrentStepIndex = currentStep - 1;
            await this.NavigateBackAsync();
        }

        /// <inheritdoc/>
        public async Task NextStepAsync()
        {
            if (this.CurrentFlow == null)
            {
                return;
            }

            var steps = await this.GetStepsAsync();

            // When the current step is the last one, the claim is submitted instead of advancing,
            // and the index stays where it is.
            if (steps.Length > this.CurrentStepIndex + 1)
            {
                var currentStep = this.CurrentStepIndex;
                this.CurrentStepIndex = currentStep + 1;
                var nextStep = steps[this.CurrentStepIndex];
                await this.NavigateToStepAsync(nextStep);
            }
            else
            {
                await this.SubmitClaimAsync();
            }
        }

        /// <inheritdoc/>
        public async Task CancelAsync()
        {
            if (this.CurrentFlow == null)
            {
                this.Reset();
                this.FinishClaimOnMainThread();
                return;
            }

            await this.ConfirmSaveClaimAsync();
        }

        /// <inheritdoc />
        public void RegisterStepType(ClaimStep step, Type activityType)
        {
            lock (this.stepActivityMapping)
            {
                if (this.stepActivityMapping.ContainsKey(step))
                {
                    this.stepActivityMapping[step] = activityType;
                }
                else
                {
                    this.stepActivityMapping.Add(step, activityType);
                }
            }
        }

        /// <inheritdoc />
        public void SaveClaim(PersistentClaim claim)
        {
            // The cache takes a copy of the claim data. The store write is started but not
            // awaited, so this method returns before the save completes.
            claimData = new ConcurrentDictionary<string, string>(claim.ClaimData);
            this.repository.Value.SaveClaimAsync(claim);
        }

        /// <inheritdoc />
        public void SetSavedClaimData(ConcurrentDictionary<string, string> claim)
        {
            claimData = claim;
        }

        /// <summary>
        ///     Intialises the flow progress from the point at which the user left the claim
        /// </summary>
        /// <param name="scope">DI lifetime scope</param>
        /// <param name="type">Claim flow type</param>
        /// <param name="step">Step to start from</param>
        /// <returns>Awaitable task</returns>
        public async Task ResumeClaimAsync(
            ILifetimeScope scope,
            ClaimFlowType type,
            int step)
        {
            // Get the lifetime scope for the flow
            if (scope != null)
            {
                // A different scope replaces the current one, and the old scope is disposed first.
                // Passing the same scope again keeps it, and a null scope keeps whatever scope is
                // already set.
                if (this.LifetimeScope == null || this.LifetimeScope != scope)
                {
                    // Reset the claim if a new flow was started
                    this.LifetimeScope?.Dispose();
                    this.SetLifetimeScope(scope);
                }
            }

            var flow = this.CreateFlow(type);

            this.SetFlow(flow, step);

            var persistedClaim = await this.repository.Value.GetSavedClaimDataAsync();

            // This falls back to the stored claim only when no cached data exists. If
            // DiscardSavedClaimAsync left an empty dictionary here, nothing is reloaded and an
            // empty state is restored.
            if (claimData == null && persistedClaim?.ClaimData != null)
            {
                // When there is no stored claim, the cache stays null and no state is restored.
                claimData = new ConcurrentDictionary<string, string>(persistedClaim.ClaimData);
            }

            // Restore the offline state from caching
            if (claimData != null)
            {
                // The restored data is a snapshot copy, not the shared concurrent instance, so
                // changes the flow makes do not write back into the static cache.
                this.CurrentFlow.RestoreState(claimData.ToDictionary(pair => pair.Key, pair => pair.Value));
            }
        }

        /// <inheritdoc />
        public async Task DiscardSavedClaimAsync()
        {
            claimData = new ConcurrentDictionary<string, string>();
            await this.repository.Value.DeleteSavedClaimAsync();
        }

        /// <inheritdoc />
        public async Task<ClaimStep[]> GetStepsAsync()
        {
            if (this.CurrentFlow == null)
            {
                return null;
            }

            // IStepProvider is checked first, so a flow that implements both interfaces gets its
            // steps from the async provider. A flow that implements neither throws.
            if (this.CurrentFlow is IStepProvider flow)
            {
                return (await flow.GetStepsAsync()).ToArray();
            }
            else if (this.CurrentFlow is IStepList stepList)
            {
                return stepList.Steps.ToArray();
            }
            else
            {
                throw new ArgumentException("The flow is not recognised.");
            }
        }

        /// <summary>
        ///     Reset the flow data after a claim has been completed
        /// </summary>
        protected virtual void Reset()
        {
            // Clearing the shared cache makes the next ResumeClaimAsync reload from the saved
            // claim store.
            claimData = null;

            // The scope is disposed here, so any flow resolved from it should not be used after
            // Reset.
            this.LifetimeScope?.Dispose();
            this.LifetimeScope = null;

            this.CurrentFlow = null;
            // -1 is the no-flow marker that PreviousStepAsync checks.
            this.CurrentStepIndex = -1;
        }

        /// <summary>
        ///     Gets the navigation step type from the claim type
        /// </summary>
        /// <param name="claimType">The claim flow type</param>
        /// <returns>Navigation step flow</returns>
        protected IClaimFlow CreateFlow(ClaimFlowType claimType)
        {
            switch (claimType)
            {
                case ClaimFlowType.RetailStandard:
                    return this.LifetimeScope.Resolve<RetailClaimWithReceiptsViewModel>();
                case ClaimFlowType.RetailNoReceipts:
                    return this.LifetimeScope.Resolve<RetailClaimViewModel>();
                case ClaimFlowType.RetailDental:
                    return this.LifetimeScope.Resolve<ClaimFlowViewModel>();
                case ClaimFlowType.OshcOther:
                    return this.LifetimeScope.Resolve<OshcOtherClaimFlow>();
                case ClaimFlowType.OshcMedicalProvider:
                    return this.LifetimeScope.Resolve<MedicalDoctorClaimViewModel2>();
                case ClaimFlowType.Pharmacy:
                    return this.LifetimeScope.Resolve<PharmacyClaimViewModel>();
                case ClaimFlowType.Generic:
                    return this.LifetimeScope.Resolve<GenericClaimViewModel>();
                case ClaimFlowType.DomesticMedical:
                    return this.LifetimeScope.Resolve<MedicalDoctorClaimViewModel>();
                default:
                    return null;
            }
        }

        /// <summary>
        ///     Sets the current claim flow and step
        /// </summary>
        /// <param name="flow">Claim flow</param>
        /// <param name="step">Step</param>
        protected void SetFlow(IClaimFlow flow, int step)
        {
            this.CurrentFlow = flow;
            this.CurrentStepIndex = step;
        }

        /// <summary>
        ///     Sets the lifetime scope for the claim flow
        /// </summary>
        /// <param name="scope">Lifetime scope</param>
        protected void SetLifetimeScope(ILifetimeScope scope)
        {
            if (scope == null)
            {
                throw new ArgumentNullException(nameof(scope));
            }

            this.LifetimeScope = scope;
        }

        /// <summary>
        ///     Gets the type to start for the specified step.
        /// </summary>
        /// <param name="step">Claim flow step</param>
        /// <returns>The type to start</returns>
        protected Type GetStepType(ClaimStep step)
        {
            lock (this.stepActivityMapping)
            {
                // This read takes the same lock as RegisterStepType, so a mapping registered from
                // another thread is seen in full.
                if (this.stepActivityMapping.ContainsKey(step))
                {
                    return this.stepActivityMapping[step];
                }
            }

            throw new Exception($"Could not find mapping for step {step} in the current flow");
        }

        /// <summary>
        ///     Gets the position of the current step relative to the claim questions
        /// </summary>
        /// <returns>The position, or -1 when outside the claim questions</returns>
        protected async Task<int> GetRemainingStepCountAsync()
        {
            if (this.CurrentFlow == null)
            {
                return -1;
            }

            var steps = await this.GetStepsAsync();
            // Example: steps [A, ClaimQuestions, ClaimQuestions, B] with the current index at 2
            // gives index 1, count 2 and offset 1, so 1 is returned. At index 3 the offset is 2,
            // which is not below the count, so -1 is returned.
            var indexOfClaimQuestions = Array.IndexOf(steps, ClaimStep.ClaimQuestions);
            var countOfClaimQuestions = steps.Count(_ => _ == ClaimStep.ClaimQuestions);
            // When the flow has no ClaimQuestions step, IndexOf gives -1 and the count is 0. The
            // offset is then the current index plus one, which is never below 0, so any index from
            // -1 upward returns -1.
            var countOfStepsBeforeClaimQuestions = this.CurrentStepIndex - indexOfClaimQuestions;

            return countOfStepsBeforeClaimQuestions >= countOfClaimQuestions
                ? -1
                : countOfStepsBeforeClaimQuestions;
        }

        /// <summary>
        ///     Submit the claim
        /// </summary>
        /// <returns>Awaitable task</returns>
        protected virtual async Task SubmitClaimAsync()
        {
            if (this.CurrentFlow == null)
            {
                return;
            }

            // The flow calls back into FinishSubmittedClaim, which finishes the wizard with saved
            // set to true.
            await this.CurrentFlow.SubmitClaimAsync(this.FinishSubmittedClaim);
        }

        /// <summary>
        ///     Shows the save confirmation dialog
        /// </summary>
        /// <returns>Awaitable task</returns>
        private async Task ConfirmSaveClaimAsync()
        {
            await this.LogStepEventAsync(StringTable.Text149);

            await this.userFeedbackService.Value.ShowMessage(
                AppResources.ClaimSaveConfirmationMessage,
                AppResources.ClaimSaveConfirmationTitle,
                AppResources.ClaimSaveConfirmationSaveButtonText,
                AppResources.CancelButton,
                AppResources.ClaimSaveConfirmationDiscardButtonText,
                this.OnDiscardSelected,
                this.OnSaveRequested);
        }

        /// <summary>
        ///     Finishes the claim on the main thread
        /// </summary>
        private void FinishClaimOnMainThread()
        {
            // The call is not awaited, so the caller carries on before FinishClaim runs.
            this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(() => this.FinishClaim(false));
        }

        /// <summary>
        ///     Logs an analytics event for the current step
        /// </summary>
        /// <param name="eventName">Event name</param>
        /// <returns>Awaitable task</returns>
        private async Task LogStepEventAsync(string eventName)
        {
            var steps = await this.GetStepsAsync();
            // ElementAtOrDefault gives null for an index of -1 or one past the end, and for a null
            // step list. In those cases no event is logged.
            var currentStep = steps?.ElementAtOrDefault(this.CurrentStepIndex);

            if (!currentStep.HasValue)
            {
                return;
            }

            this.analyticsService.Value.LogEvent(
                eventName,
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text019, currentStep.ToString()) },
                false,
                false,
                null);
        }

        /// <summary>
        ///     Finishes the claim once it has been submitted
        /// </summary>
        private void FinishSubmittedClaim()
        {
            this.FinishClaim(true);
        }

        /// <summary>
        ///     Action for when the Discard button is selected from the dialog
        /// </summary>
        private async void OnDiscardSelected()
        {
            // The event is logged before the discard, while the flow and index still exist. After
            // Reset, GetStepsAsync returns null and nothing would be logged.
            await this.LogStepEventAsync(StringTable.Text151);
            await this.DiscardSavedClaimAsync();
            // Reset runs after the stored claim is deleted, so the scope stays alive until the
            // delete finishes.
            this.Reset();
            this.FinishClaimOnMainThread();
        }

        /// <summary>
        ///     Action for when the Save or Cancel button is selected from the dialog
        /// </summary>
        /// <param name="save">Whether the claim is to be saved</param>
        private async void OnSaveRequested(bool save)
        {
            // When save is true, the claim is not written here. The wizard only finishes and
            // relies on data already saved through SaveClaim. When save is false, the dialog was
            // cancelled and the member stays on the current step.
            if (save)
            {
                await this.LogStepEventAsync(StringTable.Text150);
                this.FinishClaimOnMainThread();
            }
            else
            {
                await this.LogStepEventAsync(StringTable.Text152);
            }
        }
    }
}

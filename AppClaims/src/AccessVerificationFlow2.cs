namespace App.Claims
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Helpers.Constants;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;

    /// <summary>
    /// Manages the current policy, the linked policies and the access verification flow.
    /// </summary>
    public abstract partial class AccessVerificationFlow2 : PolicyService, IDisposable, CacheSettings
    {
        private const string CurrentPolicyKey = "mybupa.current.policy";
        private const string PoliciesKey = "mybupa.policies";
        private const string CompleteUrlFormat = "{0}://ava/complete";
        private readonly Lazy<ICacheService> settingsCache;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IIdentityManagementApi> identityApi;
        private readonly Lazy<IExtendedDialogService> accountService;
        private readonly Lazy<INavigationService> linkedPolicyService;
        private readonly Lazy<ILogoutService> policyAccessService;
        private readonly Lazy<IAnalyticsTracker> navigationService;
        private readonly Lazy<ISharedMessenger> messenger;
        private readonly SemaphoreSlim switchLock = new SemaphoreSlim(1);
        private readonly SemaphoreSlim loadLock = new SemaphoreSlim(1);
        private readonly Lazy<IConnectivity> connectivity;
        private readonly Lazy<IChatService> dialogService;
        private readonly Lazy<IMainThreadDispatcher> logService;
        private CancellationTokenSource cancelSource;
        private CancellationTokenSource linkedCancelSource;
        private int pendingCount;
        private bool isPolicyLoaded;
        private Policy2 currentPolicy;

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessVerificationFlow2"/> class.
        /// </summary>
        /// <param name="settingsCache">The settings cache.</param>
        /// <param name="identityApi">the identity management api.</param>
        /// <param name="secureKeyStore">The key store.</param>
        /// <param name="accountService">The dialog service.</param>
        /// <param name="linkedPolicyService">The navigation service.</param>
        /// <param name="policyAccessService">The logout service.</param>
        /// <param name="navigationService">The analytics tracker.</param>
        /// <param name="messenger">The shared message bus to use for sending notifications.</param>
        /// <param name="connectivity">The connectivity reference.</param>
        /// <param name="dialogService">The chat service.</param>
        /// <param name="logService">The main thread dispatcher.</param>
        protected AccessVerificationFlow2(
            Lazy<ICacheService> settingsCache,
            Lazy<IIdentityManagementApi> identityApi,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IExtendedDialogService> accountService,
            Lazy<INavigationService> linkedPolicyService,
            Lazy<ILogoutService> policyAccessService,
            Lazy<IAnalyticsTracker> navigationService,
            Lazy<ISharedMessenger> messenger,
            Lazy<IConnectivity> connectivity,
            Lazy<IChatService> dialogService,
            Lazy<IMainThreadDispatcher> logService)
        {
            this.settingsCache = settingsCache;
            this.secureKeyStore = secureKeyStore;
            this.identityApi = identityApi;
            this.accountService = accountService;
            this.linkedPolicyService = linkedPolicyService;
            this.policyAccessService = policyAccessService;
            this.navigationService = navigationService;
            this.messenger = messenger;
            this.connectivity = connectivity;
            this.dialogService = dialogService;
            this.logService = logService;
            this.cancelSource = new CancellationTokenSource();
            // The event handler keeps this instance reachable from the cache until Dispose removes
            // it.
            this.settingsCache.Value.ValueChanged += this.OnSettingChanged;

            // Both registrations use this instance as the recipient, so Dispose can remove them by
            // recipient.
            this.messenger.Value.Register<MembershipChangedMessage>(this, this.OnSessionEndedAsync);
            this.messenger.Value.Register<AuthorityChangedMessage>(this, this.OnLogout);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AccessVerificationFlow2"/> class.
        /// </summary>
        ~AccessVerificationFlow2()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Opens the access verification with the given request and callback url.
        /// </summary>
        /// <param name="request">The access request.</param>
        /// <param name="callbackUrl">The callback url.</param>
        /// <returns>A task.</returns>
        protected abstract Task RedirectToAccessVerification(AccessRequest request, string callbackUrl);

        /// <summary>
        /// Shows the success screen.
        /// </summary>
        /// <returns>The outcome of the screen.</returns>
        protected abstract Task<PolicyCollection> ShowSuccessScreenAsync();

        /// <summary>
        /// Shows the early exit screen.
        /// </summary>
        /// <returns>The outcome of the screen.</returns>
        protected abstract Task<PolicyCollection> ShowEarlyExitScreenForResultAsync();

        /// <summary>
        /// Notifies the user that the current policy has been switched.
        /// </summary>
        /// <param name="linkedMembershipKey">The key of the new policy.</param>
        protected abstract void NotifyUserPolicyHasSwitched(string linkedMembershipKey);

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets a value indicating whether the user is currently logged in.
        /// </summary>
        /// <returns>True if user is logged in.</returns>
        public async Task<bool> IsLoggedInAsync()
        {
            return await this.HasSessionIdAsync();
        }

        /// <summary>
        /// Returns a collection of policies that are stored and linked for the user.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>An array of policies.</returns>
        public async Task<Policy2[]> GetLinkedMembershipsAsync(CancellationToken cancellationToken)
        {
            return await this.GetLinkedMembershipsAsync(true, cancellationToken);
        }

        /// <inheritdoc/>
        public async Task<Policy2[]> GetLinkedMembershipsAsync(
            bool awaitableTask,
            CancellationToken cancellationToken)
        {
            // When awaitableTask is true, continuations resume on the captured context. When it is
            // false, they may continue on a pool thread.
            await this.loadLock.WaitAsync(cancellationToken)
                .ConfigureAwait(awaitableTask);

            try
            {
                var policies = await this.GetStoredMembershipListAsync()
                    .ConfigureAwait(awaitableTask);

                // Plugin calls run while loadLock is held, so a slow plugin delays
                // SetCurrentPolicyAsync and every other listing call.
                foreach (var plugin in this.linkedPolicyService.Value.GetAllActivePolicyPlugins())
                {
                    var linkedMemberships = await plugin
                    .GetAllLinkedMembershipsAsync();
                    foreach (var policy in linkedMemberships)
                    {
                        // Policies are de-duplicated by AlternateIdentifier together with
                        // GroupNumber. A stored entry wins over a plugin entry for the same pair,
                        // and the first plugin to report a pair wins over later plugins.
                        if (!policies.Exists(p => p.AlternateIdentifier == policy.AlternateIdentifier && p.GroupNumber == policy.GroupNumber))
                        {
                            policies.Add(policy);
                        }
                    }
                }

                return policies.ToArray();
            }
            finally
            {
                // Always remember to release the semaphore so other dependent thread
                // can proceed over here once it's done
                this.loadLock.Release();
            }
        }

        /// <summary>
        /// Retrieves the current membership identifier.
        /// </summary>
        /// <returns>A task sequence returning the membership identifier.</returns>
        public Task<Policy2> GetCurrentPolicyAsync()
        {
            return this.GetCurrentPolicyAsync(CancellationToken.None);
        }

        /// <summary>
        /// Retrieves the current membership identifier.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task sequence returning the membership identifier.</returns>
        public async Task<Policy2> GetCurrentPolicyAsync(CancellationToken cancellationToken)
        {
            await this.switchLock.WaitAsync(cancellationToken)
                .ConfigureAwait(true);

            try
            {
                // The cached value is used only when both fields are set. Otherwise the policy is
                // read again while switchLock is held.
                if (this.currentPolicy != null && this.isPolicyLoaded)
                {
                    return this.currentPolicy;
                }

                if (await this.IsLoggedInAsync())
                {
                    var userInformation = await this.GetCurrentMembershipAsync()
                    .ConfigureAwait(true);

                    // A null membership is not cached and is returned as is, so callers treat it
                    // as no current policy.
                    if (userInformation != null)
                    {
                        this.currentPolicy = userInformation;
                    }

                    return userInformation;
                }

                return null;
            }
            finally
            {
                // Always remember to release the semaphore so other dependent thread
                // can proceed over here once it's done
                this.switchLock.Release();
            }
        }

        /// <inheritdoc/>
        public async Task<PolicyApplyResult> SetCurrentPolicyAsync(
            Policy2 policy,
            bool pluginTriggered = false)
        {
            try
            {
                await this.loadLock.WaitAsync()
                    .ConfigureAwait(false);

                // Read before the new policy is stored, so the result below can tell a first
                // selection apart from a replacement. This takes switchLock, not loadLock, so
                // calling it while loadLock is held does not wait on itself.
                var currentPolicy = await this.GetCurrentPolicyAsync();

                var policyList = await this.GetStoredMembershipListAsync()
                .ConfigureAwait(false);

                // Matches on the same AlternateIdentifier and GroupNumber pair used for
                // de-duplication. SingleOrDefault throws if the stored list holds more than one
                // entry for that pair.
                var updatedPolicy = policyList.SingleOrDefault(p =>
                    p.AlternateIdentifier == policy.AlternateIdentifier && p.GroupNumber == policy.GroupNumber);

                if (updatedPolicy != null)
                {
                    // Update the membership with the latest details.
                    updatedPolicy.MembershipProductCode = policy.MembershipProductCode;
                    updatedPolicy.MembershipStatus = policy.MembershipStatus;
                    updatedPolicy.CommencementDate = policy.CommencementDate;

                    await this.UpdateStoredPolicies(policyList);
                }

                var updated = await this.secureKeyStore.Value.SetValueAsync(CurrentPolicyKey, policy)
                .ConfigureAwait(false);

                // Results are only reported for plugin-triggered changes. If there was no current
                // policy, the policy was linked and selected in one step. Otherwise it replaces
                // the existing selection. A failed store or a user-triggered change yields None.
                if (updated && pluginTriggered)
                {
                    if (currentPolicy == null)
                    {
                        return PolicyApplyResult.LinkedAndSelected;
                    }

                    return PolicyApplyResult.SelectCurrent;
                }

                return PolicyApplyResult.None;
            }
            finally
            {
                // Always remember to release the semaphore so other dependent thread
                // can proceed over here once it's done
                this.loadLock.Release();
                // Cleared on every exit, including failures, so the next GetCurrentPolicyAsync
                // reloads the current policy from storage instead of returning the cached one.
                this.currentPolicy = null;
            }
        }

        /// <inheritdoc/>
        public async Task SwitchToFirstActivePolicyOnLaunchAsync()
        {
            // Without a stored current membership, no policy is chosen on launch.
            if (!(await this.GetCurrentMembershipAsync() is Policy2 currentMembership))
            {
                return;
            }

            var cancellationToken = this.cancelSource?.Token ?? CancellationToken.None;

            var allPolicies = await this.GetAllLinkedPoliciesAsync(true, cancellationToken);

            // The stored selection is still linked, so it is kept.
            if (allPolicies.Any(p => p.LinkedMembershipKey == currentMembership.LinkedMembershipKey))
            {
                return;
            }

            // Takes the first match in list order, which puts stored policies ahead of
            // plugin-supplied ones. Only these three statuses count as active.
            var stillActivePolicy = allPolicies.FirstOrDefault(p =>
                p.MembershipStatus == Bravavel.Core.Enums.MembershipStatus.EligibleAndAccepted ||
                p.MembershipStatus == Bravavel.Core.Enums.MembershipStatus.EligibleWithOutstandingTerms ||
                p.MembershipStatus == Bravavel.Core.Enums.MembershipStatus.NotEligibleWithOutstandingTerms);

            if (stillActivePolicy == null)
            {
                return;
            }

            // A sign-out during the load replaces cancelSource and cancels this token, so no
            // switch or notification happens for a user who has already left.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // The user is notified after the store call returns. This call is not
            // plugin-triggered, so it always returns None, and that result is ignored.
            await this.SetCurrentPolicyAsync(stillActivePolicy);
            this.NotifyUserPolicyHasSwitched(stillActivePolicy.LinkedMembershipKey);
        }

        /// <inheritdoc/>
        Task<IMembershipIdentifier> CacheSettings.GetCurrentAsync()
        {
            // Returns the cached field without loading it, so this is null until
            // GetCurrentPolicyAsync has cached a value, and again after a sign-out or a policy
            // change.
            return Task.FromResult<IMembershipIdentifier>(this.currentPolicy);
        }

        /// <summary>
        /// Performs Access verification.
        /// </summary>
        /// <param name="cancellationToken">cancellation token.</param>
        /// <returns>A task.</returns>
        public async Task<VerificationResult> PerformAccessVerificationAsync(CancellationToken cancellationToken)
        {
            // The verification itself runs in CheckAccessAsync (initiate, redirect, complete, reload).
            return await this.CheckAccessAsync(cancellationToken);
        }

        /// <summary>
        /// Disposes the managed resources.
        /// </summary>
        /// <param name="disposing">Value indicating whether to dispose managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs on both the Dispose and the finalizer paths, whatever the value of disposing.
            // Touching the lazies here can create them.
            this.messenger.Value.Unregister<MembershipChangedMessage>(this);
            this.messenger.Value.Unregister<AuthorityChangedMessage>(this);
            this.settingsCache.Value.ValueChanged -= this.OnSettingChanged;
        }

        /// <summary>
        /// Both Completed and Expired map to Completed2. A missing result, a missing status or any
        /// other outcome gives null.
        /// </summary>
        private PolicyApplyResult? ToPolicySwitchResult(LookupResult result)
        {
            var status = result?.Context;
            if (!status.HasValue)
            {
                return null;
            }

            switch (status.Value)
            {
                case PermissionStatus2.First:
                    return PolicyApplyResult.Accepted;
                case PermissionStatus2.Second:
                    return PolicyApplyResult.Pending;
                case PermissionStatus2.Third:
                case PermissionStatus2.Fourth:
                    return PolicyApplyResult.Completed2;
                case PermissionStatus2.Fifth:
                    return PolicyApplyResult.Unauthorised;
            }

            return null;
        }

        /// <summary>
        /// Executes when the membership session ends.
        /// </summary>
        /// <param name="recipient">Message Sender.</param>
        /// <param name="message">Event instance.</param>
        private async void OnSessionEndedAsync(object recipient, MembershipChangedMessage message)
        {
            // Analytics context is cleared before local storage. Because this is async void, any
            // exception is raised on the context rather than returned to the sender.
            await this.navigationService.Value.ClearAnalyticsContext();
            await this.ClearLocalStorage();
        }

        private void OnLogout(object recipient, AuthorityChangedMessage message)
        {
            // The old source is cancelled before it is replaced, so launch switching and pending
            // syncs tied to the previous session stop. Later work then picks up the new token.
            this.cancelSource?.Cancel();
            this.cancelSource = new CancellationTokenSource();
            this.currentPolicy = null;
        }

        private void OnSettingChanged(object sender, PageChangedEventArgs args)
        {
            // Only changes to this one setting key trigger a sync.
            if (args.Key != ResourceStrings.GetString(62262))
            {
                return;
            }

            // A value that is missing or not a Policy2 array is passed on as null.
            Policy2[] oldPolicies = null;
            if (args.OldValue is Policy2[] previousPolicies)
            {
                oldPolicies = previousPolicies;
            }

            Policy2[] newPolicies = null;
            if (args.NewValue is Policy2[] changedPolicies)
            {
                newPolicies = changedPolicies;
            }

            // Any earlier sync still running is cancelled, so only the latest change is processed.
            // Linking to cancelSource lets a sign-out cancel the sync as well.
            this.linkedCancelSource?.Cancel();
            this.linkedCancelSource = CancellationTokenSource.CreateLinkedTokenSource(this.cancelSource.Token);
            var token = this.linkedCancelSource.Token;
            // Runs off the event thread. Faults are observed rather than left unobserved, since no
            // caller awaits this task.
            TaskExtensions.ObserveFaults(Task.Run(async () => await this.SyncPoliciesAsync(oldPolicies, newPolicies, token), token));
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using CommunityToolkit.Mvvm.Input;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// Policy list view model
    /// </summary>
#pragma warning disable CA1506
    public sealed class PolicyListViewModel : DeactivatableBase
    {
        /// <summary>
        /// The policies key
        /// </summary>
        public const string PoliciesKey = "mybupa.policies";

        /// <summary>
        /// The navigation service lazy
        /// </summary>
        private readonly Lazy<INavigationService> _navigationServiceLazy;

        /// <summary>
        /// The main thread dispatcher lazy
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcherLazy;

        /// <summary>
        /// The logging service
        /// </summary>
        private readonly Lazy<ILoggingService> _loggingServiceLazy;

        /// <summary>
        /// The dialog service
        /// </summary>
        private readonly Lazy<IExtendedDialogService> _dialogServiceLazy;

        /// <summary>
        /// The shared messenger
        /// </summary>
        private readonly Lazy<ISharedMessenger> _sharedMessengerLazy;

        /// <summary>
        /// The policy service lazy
        /// </summary>
        private readonly Lazy<PolicyService> _policyServiceLazy;

        /// <summary>
        /// The analytics event logger
        /// </summary>
        private readonly Lazy<IAnalyticsTracker> _analyticsEventLoggerLazy;

        /// <summary>
        /// The is busy
        /// </summary>
        private bool? _isBusy;

        /// <summary>
        /// The current policy
        /// </summary>
        private Policy2 _currentPolicy;

        /// <summary>
        /// The cancellation token source
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The membership intialization reponse source
        /// </summary>
        private TaskCompletionSource<Membership2> _membershipIntializationResponseSource;

        /// <summary>
        /// The selected membership identifier
        /// </summary>
        private IMembershipIdentifier _selectedMembershipIdentifier;

        /// <summary>
        /// The reload command
        /// </summary>
        private RelayCommand _reloadCommand;

        /// <summary>
        /// The select policy command
        /// </summary>
        private RelayCommand<Policy2> _selectPolicyCommand;

        /// <summary>
        /// A slim implementation of semaphore for quick reentranacy.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new(1);

        /// <summary>
        /// The linked policies
        /// </summary>
        private readonly ObservableCollection<Policy2> _linkedPolicies = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="PolicyListViewModel"/> class.
        /// </summary>
        /// <param name="navigationServiceLazy">The navigation service lazy.</param>
        /// <param name="mainThreadDispatcherLazy">The main thread dispatcher lazy.</param>
        /// <param name="dialogServiceLazy">The dialog service lazy.</param>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="policyService">The policy service.</param>
        /// <param name="analyticsEventLogger">The analytics event logger.</param>
        /// <param name="sharedMessenger">The shared messenger.</param>
        public PolicyListViewModel(
            Lazy<INavigationService> navigationServiceLazy,
            Lazy<IMainThreadDispatcher> mainThreadDispatcherLazy,
            Lazy<IExtendedDialogService> dialogServiceLazy,
            Lazy<ILoggingService> loggingService,
            Lazy<PolicyService> policyService,
            Lazy<IAnalyticsTracker> analyticsEventLogger,
            Lazy<ISharedMessenger> sharedMessenger)
        {
            _navigationServiceLazy = navigationServiceLazy;
            _mainThreadDispatcherLazy = mainThreadDispatcherLazy;
            _dialogServiceLazy = dialogServiceLazy;
            _loggingServiceLazy = loggingService;
            _policyServiceLazy = policyService;
            _analyticsEventLoggerLazy = analyticsEventLogger;
            _sharedMessengerLazy = sharedMessenger;
            // The first load runs from the constructor and uses the wait dialog rather than the
            // busy flag.
            LoadPolicies(false);
            _sharedMessengerLazy.Value.Register<ChatReadyMessage>(this, OnChangedPolicyMessageReceived);
        }

        /// <summary>
        /// Gets whether the list is refreshing.
        /// </summary>
        public bool? IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value, ResourceStrings.GetString(8456));
        }

        /// <summary>
        /// Gets the current policy.
        /// </summary>
        public Policy2 CurrentPolicy
        {
            get => _currentPolicy;
            private set => SetProperty(ref _currentPolicy, value, ResourceStrings.GetString(8537));
        }

        /// <summary>
        /// Gets the reload command.
        /// </summary>
        public RelayCommand ReloadCommand => _reloadCommand ??= new RelayCommand(OnReloadCommand);

        /// <summary>
        /// Gets the select policy command.
        /// </summary>
        public RelayCommand<Policy2> SelectPolicyCommand => _selectPolicyCommand ??= new RelayCommand<Policy2>(OnSelectPolicyCommandAsync);

        /// <summary>
        /// Gets the linked policies.
        /// </summary>
        public ObservableCollection<Policy2> LinkedPolicies => _linkedPolicies;

        /// <summary>
        /// Logs the policy list view event.
        /// </summary>
        public void LogPolicyListViewEvent()
        {
            _analyticsEventLoggerLazy.Value.LogEvent(AnalyticsEvents.PolicyListViewed, null, false, false, null);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            _sharedMessengerLazy.Value.Unregister<MembershipChangedMessage2>(this);
            _sharedMessengerLazy.Value.Unregister<ChatReadyMessage>(this);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts loading the linked policies in the background.
        /// </summary>
        /// <param name="showWait">if set to <c>true</c> the busy flag is used instead of the wait dialog.</param>
        private void LoadPolicies(bool showWait)
        {
            // Cancelling the previous load means only the latest load goes on to set the list and
            // current policy; an older one stops at its next cancellation check.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            if (showWait)
            {
                _analyticsEventLoggerLazy.Value.LogEvent(AnalyticsEvents.PolicyListRefreshed, null, false, false, null);
            }

            var cancellationToken = _cancellationTokenSource.Token;
            try
            {
                _ = Task.Run(() => RunLoadAsync(showWait, cancellationToken), cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Loads the linked policies and selects the current one.
        /// </summary>
        /// <param name="showWait">if set to <c>true</c> the busy flag is used instead of the wait dialog.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// returns task.
        /// </returns>
        private async Task RunLoadAsync(bool showWait, CancellationToken cancellationToken)
        {
            // Tracks whether the semaphore was acquired, because WaitAsync can throw on
            // cancellation and an unacquired slot must not be released.
            var isLockTaken = false;
            try
            {
                if (showWait)
                {
                    IsBusy = true;
                }
                else
                {
                    // The wait dialog is shown before the lock is awaited, so it is visible while
                    // a selection holds the lock. The finally block dismisses it on every path.
                    await _dialogServiceLazy.Value.ShowWaitAsync();
                }

                await _semaphoreSlim.WaitAsync(cancellationToken).ConfigureAwait(false);
                isLockTaken = true;

                cancellationToken.ThrowIfCancellationRequested();
                var hasLinkedPolicies = await PopulateAllLinkedPoliciesAsync(showWait, cancellationToken).ConfigureAwait(false);
                cancellationToken.ThrowIfCancellationRequested();

                if (hasLinkedPolicies)
                {
                    var selectedPolicy = await _policyServiceLazy.Value.GetCurrentPolicyAsync(cancellationToken).ConfigureAwait(false);

                    cancellationToken.ThrowIfCancellationRequested();
                    // Matched by membership number and suffix rather than by reference. The result
                    // is null when the service returns no policy or none in the list matches.
                    CurrentPolicy = LinkedPolicies.FirstOrDefault(policy => policy.MembershipNumber == selectedPolicy?.MembershipNumber && policy.Suffix == selectedPolicy?.Suffix);
                    OnPropertyChanged(ResourceStrings.GetString(8555));
                }
            }
            finally
            {
                // Cleared on both paths, including the initial load that never set it.
                IsBusy = false;
                if (!showWait)
                {
                    await _dialogServiceLazy.Value.DismissWaitAsync();
                }

                if (isLockTaken)
                {
                    _semaphoreSlim.Release();
                }
            }
        }

        /// <summary>
        /// Fetch linked policies and populates the list.
        /// </summary>
        /// <param name="forceRefresh">if set to <c>true</c> the policies are refreshed.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>
        /// Returns whether any linked policy was loaded.
        /// </returns>
        private async Task<bool> PopulateAllLinkedPoliciesAsync(bool forceRefresh, CancellationToken cancellationToken)
        {
            Policy2[] policies = null;
            Exception exception = null;
            var isCancelled = false;

            try
            {
                policies = await _policyServiceLazy.Value.GetAllLinkedPoliciesAsync(forceRefresh, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException)
            {
                isCancelled = true;
            }
            catch (Exception ex)
            {
                exception = ex;
            }

            if (exception != null)
            {
                await _loggingServiceLazy.Value.LogHandledExceptionAsync(exception);
                // Dismissed here, ahead of the error dialog and back navigation; for a refresh the
                // busy flag is cleared later by the caller's finally.
                await _dialogServiceLazy.Value.DismissWaitAsync();
                await MessageDialogExtensions.ShowSomethingWentWrongAsync(_dialogServiceLazy, !(exception is ApiException));
                // On a load failure the screen is left rather than shown with an empty list.
                _navigationServiceLazy.Value.GoBack();
                return false;
            }

            if (isCancelled)
            {
                // A cancelled load leaves the list untouched for the newer load to fill.
                return false;
            }

            await PopulatePolicies(policies);

            // Null or empty yields false, so the current-policy lookup is skipped.
            return policies != null && policies.Any();
        }

        /// <summary>
        /// Populates the policies.
        /// </summary>
        /// <param name="policies">The policies.</param>
        /// <returns>
        /// returns task.
        /// </returns>
        private async Task PopulatePolicies(Policy2[] policies)
        {
            // The list is bound to the UI, so it is changed on the main thread. Clearing first
            // means a null result leaves an empty list.
            await _mainThreadDispatcherLazy.Value.InvokeOnMainThreadAsync(() =>
            {
                LinkedPolicies.Clear();

                if (policies == null)
                {
                    return;
                }

                foreach (var policy in policies)
                {
                    LinkedPolicies.Add(policy);
                }
            });
        }

        /// <summary>
        /// Sets the membership identifer.
        /// </summary>
        /// <param name="membershipIdentifier">The membership identifier.</param>
        private void SetMembershipIdentifer(IMembershipIdentifier membershipIdentifier)
        {
            _selectedMembershipIdentifier = membershipIdentifier;
            _sharedMessengerLazy.Value.Register<RefreshRequestedMessage>(this, OnChangedMembershipMessageReceived);
        }

        // Only linked policies can be selected.
        private async Task HandlePolicySelectionAsync(Policy2 selectPolicy)
        {
            // Null, the already current policy, or a policy not in the list returns before the
            // lock is taken, so repeated taps on the current policy do nothing.
            if (selectPolicy == null || (CurrentPolicy != null && CurrentPolicy.Equals(selectPolicy)) || !LinkedPolicies.Contains(selectPolicy))
            {
                return;
            }

            // Wait for previous selection.
            await _semaphoreSlim.WaitAsync().ConfigureAwait(false);

            // Show waiting indicator
            await _dialogServiceLazy.Value.ShowWaitAsync();

            Exception exception = null;
            var selectStatus = PolicyApplyResult.None2;

            try
            {
                try
                {
                    // The source and identifier are set before the service call, so a membership
                    // response that arrives while SetCurrentPolicyAsync is still running is still
                    // captured.
                    _membershipIntializationResponseSource = new TaskCompletionSource<Membership2>();
                    SetMembershipIdentifer(selectPolicy);

                    selectStatus = await _policyServiceLazy.Value.SetCurrentPolicyAsync(selectPolicy, false).ConfigureAwait(false);

                    // Wait for the membership response, at most a minute.
                    if (selectStatus == default(PolicyApplyResult) || selectStatus == PolicyApplyResult.Pending)
                    {
                        // Whichever task finishes first ends the wait; a timeout does not throw.
                        // Whether a response actually arrived is decided afterwards in
                        // GetSelectPolicyStatus.
                        await Task.WhenAny(_membershipIntializationResponseSource.Task, Task.Delay(TimeSpan.FromSeconds(60d)));
                    }
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }
            finally
            {
                // Runs in finally so the status is resolved, and a timed-out switch is rolled
                // back, even after an exception. This happens before the lock is released, so a
                // queued selection never sees this one's half-reset state.
                try
                {
                    selectStatus = await GetSelectPolicyStatus(selectStatus);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }

                // Hide wait indicator
                await _dialogServiceLazy.Value.DismissWaitAsync();

                // Released only after the wait state is cleared; the same lock also serialises
                // list loads against selections.
                _semaphoreSlim.Release();
                _analyticsEventLoggerLazy.Value.LogEvent(AnalyticsEvents.PolicySelected, null, false, true, null);
            }

            // Outside the finally so dialogs and navigation happen after the wait indicator is
            // gone and the lock is free. An exception takes precedence over any status.
            await HandleSelectedPolicyStatus(selectStatus, selectPolicy, exception);
        }

        private async Task HandleSelectedPolicyStatus(PolicyApplyResult selectStatus, Policy2 selectedPolicy, Exception exception)
        {
            if (exception != null)
            {
                await MessageDialogExtensions.ShowSomethingWentWrongAsync(_dialogServiceLazy, !(exception is ApiException));
                return;
            }

            switch (selectStatus)
            {
                case PolicyApplyResult.Accepted:
                    CurrentPolicy = selectedPolicy;
                    ((NavigationService)_navigationServiceLazy.Value).NavigateTo(ResourceStrings.GetString(8809));
                    break;
                case PolicyApplyResult.Pending:
                    ((NavigationService)_navigationServiceLazy.Value).NavigateTo(ResourceStrings.GetString(8829));
                    break;
                case PolicyApplyResult.Unauthorised:
                    await MessageDialogExtensions.ShowSomethingWentWrongAsync(_dialogServiceLazy, true);
                    break;
                default:
                    await MessageDialogExtensions.ShowSomethingWentWrongAsync(_dialogServiceLazy, false);
                    break;
            }
        }

        /// <summary>
        /// Gets the select policy status, reverting the selection when no membership response arrived.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// select policy status.
        /// </returns>
        private async Task<PolicyApplyResult> GetSelectPolicyStatus(PolicyApplyResult result)
        {
            try
            {
                // Runs only when the first call left the switch unresolved and no matching
                // membership response arrived within the wait. The previous policy is then
                // restored, the member is signed out, and Completed2 is returned, which lands in
                // the default branch and shows the generic error.
                // Cancelling the source makes a late membership response a no-op, because the
                // handler completes it only through TrySetResult.
                if ((result == default(PolicyApplyResult) || result == PolicyApplyResult.Pending) && _membershipIntializationResponseSource.TrySetCanceled())
                {
                    // CurrentPolicy still holds the earlier policy here, since only the Accepted
                    // branch assigns it.
                    await _policyServiceLazy.Value.SetCurrentPolicyAsync(CurrentPolicy, false).ConfigureAwait(false);
                    _sharedMessengerLazy.Value.Send(new LogoutMessage(null, null));
                    return PolicyApplyResult.Completed2;
                }
            }
            finally
            {
                // Inside finally, so the wait state is cleared even when the revert call throws.
                // The next selection then starts with no identifier and no pending source.
                _sharedMessengerLazy.Value.Unregister<MembershipChangedMessage2>(this);
                _sharedMessengerLazy.Value.Unregister<RefreshRequestedMessage>(this);
                _selectedMembershipIdentifier = null;
                _membershipIntializationResponseSource = null;
            }

            return result;
        }

        private void OnChangedPolicyMessageReceived(object recipient, ChatReadyMessage message)
        {
            var selectedPolicy = message.ChangedPolicy;
            // Policies that are not in the loaded list are ignored.
            if (LinkedPolicies.Contains(selectedPolicy))
            {
                CurrentPolicy = selectedPolicy;
            }
        }

        private void OnChangedMembershipMessageReceived(object recipient, RefreshRequestedMessage message)
        {
            var membership = message.ChangedMembershipData;
            // Only a response for the membership being switched to completes the wait; responses
            // for other memberships are ignored.
            if (_selectedMembershipIdentifier != null &&
                _selectedMembershipIdentifier.Equals(membership))
            {
                // Null-conditional and Try form because the source may already be completed,
                // cancelled, or cleared by GetSelectPolicyStatus.
                _membershipIntializationResponseSource?.TrySetResult(message.ChangedMembershipData);
            }
        }

        /// <summary>
        /// A manual reload forces a refresh, uses the busy flag, and records a refresh event.
        /// </summary>
        private void OnReloadCommand() => LoadPolicies(true);

        private async void OnSelectPolicyCommandAsync(Policy2 policy) => await HandlePolicySelectionAsync(policy);
    }
#pragma warning restore CA1506
}

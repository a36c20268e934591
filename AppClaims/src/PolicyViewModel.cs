namespace App.Claims;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Refit;

/// <summary>
/// Represents the view model which encapsulates the logic for the policy listing view.
/// </summary>
public sealed class PolicyViewModel : ViewModelBase
{
    /// <summary>
    /// The key of the policies screen.
    /// </summary>
    public const string PoliciesKey = "mybupa.policies";

    private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcherLazy;
    private readonly Lazy<IBackstackNavigationService> navigationServiceLazy;
    private readonly Lazy<IUserFeedbackService> initLoaderLazy;
    private readonly Lazy<IExceptionLogger> exceptionLoggerLazy;
    private readonly Lazy<IPolicyService> policyServiceLazy;
    private readonly Lazy<IAnalyticsService> tealiumServiceLazy;
    private readonly Lazy<IMessenger> messengerLazy;
    private readonly SemaphoreSlim semaphore = new (initialCount: 1);
    private readonly ObservableCollection<MembershipRecord> linkedPolicies = new ();

    private bool? isBusy;
    private MembershipRecord? currentPolicy;

    private CancellationTokenSource? refreshCancellationTokenSource;
    private TaskCompletionSource<MembershipInfo>? resultTask;

    private IMemberIdentity? healthCheckPolicy;
    private RelayCommand? reloadCommand;
    private RelayCommand<MembershipRecord>? selectPolicyCommand;

    /// <summary>
    /// Initializes a new instance of the <see cref="PolicyViewModel"/> class.
    /// </summary>
    /// <param name="navLazy">The <see cref="IBackstackNavigationService"/>.</param>
    /// <param name="dispatcherLazy">The <see cref="IMainThreadDispatcher"/>.</param>
    /// <param name="loaderLazy">The <see cref="IUserFeedbackService"/>.</param>
    /// <param name="errorLazy">The <see cref="IExceptionLogger"/>.</param>
    /// <param name="policyLazy">The <see cref="IPolicyService"/>.</param>
    /// <param name="tealiumLazy">The <see cref="IAnalyticsService"/>.</param>
    /// <param name="messengerLazy">The <see cref="IMessenger"/>.</param>
    public PolicyViewModel(
        Lazy<IBackstackNavigationService> navLazy,
        Lazy<IMainThreadDispatcher> dispatcherLazy,
        Lazy<IUserFeedbackService> loaderLazy,
        Lazy<IExceptionLogger> errorLazy,
        Lazy<IPolicyService> policyLazy,
        Lazy<IAnalyticsService> tealiumLazy,
        Lazy<IMessenger> messengerLazy)
    {
        this.navigationServiceLazy = navLazy;
        this.mainThreadDispatcherLazy = dispatcherLazy;
        this.initLoaderLazy = loaderLazy;
        this.exceptionLoggerLazy = errorLazy;
        this.policyServiceLazy = policyLazy;
        this.tealiumServiceLazy = tealiumLazy;
        this.messengerLazy = messengerLazy;

        // The first load is not forced, so cached data may be used, and it shows the blocking wait
        // dialog instead of IsBusy.
        this.RefreshScreen(false);

        this.messengerLazy.Value.Register<PairHolder>(this, this.OnPolicySelectedMessage);
    }

    /// <summary>
    /// Gets a value indicating whether the screen is loading.
    /// </summary>
    public bool? IsBusy
    {
        get => this.isBusy;
        private set => this.SetProperty(ref this.isBusy, value);
    }

    /// <summary>
    /// Gets the current policy for programmatic use.
    /// </summary>
    public MembershipRecord? CurrentPolicy
    {
        get => this.currentPolicy;

        private set => this.SetProperty(ref this.currentPolicy, value);
    }

    /// <summary>
    /// Gets the command for refreshing the policies.
    /// </summary>
    public RelayCommand ReloadCommand => this.reloadCommand ??= new RelayCommand(() =>
        this.RefreshScreen(true));

    /// <summary>
    /// Gets the command for changing the selected policy given the policy tapped by the user.
    /// </summary>
    public RelayCommand<MembershipRecord> SelectPolicyCommand => this.selectPolicyCommand ??=
        new RelayCommand<MembershipRecord>(this.SelectPolicy);

    /// <summary>
    /// Gets the linked policies as an observable collection.
    /// </summary>
    public ObservableCollection<MembershipRecord> LinkedPolicies => this.linkedPolicies;

    /// <summary>
    /// Records that the policy listing screen has been viewed.
    /// </summary>
    public void LogView()
    {
        this.tealiumServiceLazy.Value.LogEvent(StringTable.Text212, null, false, false, null);
    }

    /// <summary>
    /// Disposable pattern dispose method.
    /// </summary>
    /// <param name="isDisposing">Whether the instance is actually disposing or not.</param>
    protected override void Dispose(bool isDisposing)
    {
        // Removes every messenger registration, so that the messenger no longer calls a disposed
        // instance.
        this.messengerLazy.Value.UnregisterAll(this);

        base.Dispose(isDisposing);
    }

    /// <summary>
    /// Called to refresh or initially load the data on the page.
    /// </summary>
    /// <param name="forceRefresh">Whether the retrieval of data should skip any caches.</param>
    private void RefreshScreen(bool forceRefresh)
    {
        // Cancels any load still running, so only the newest refresh updates the collection and
        // the current policy.
        this.refreshCancellationTokenSource?.Cancel();
        this.refreshCancellationTokenSource = new ();

        if (forceRefresh)
        {
            this.tealiumServiceLazy.Value.LogEvent(StringTable.Text214, null, false, false, null);
        }

        var cancellationToken = this.refreshCancellationTokenSource.Token;

        try
        {
            // The load runs without being awaited. Exceptions thrown inside the task are not seen
            // by this catch.
            _ = Task.Run(() => this.RefreshScreenInternalAsync(forceRefresh, cancellationToken), cancellationToken)
                .ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Common code for retrieving and setting up the data on the page.
    /// </summary>
    /// <param name="forceRefresh">Whether the retrieval of data should skip any caches.</param>
    /// <param name="cancellationToken">Whether the operation has been cancelled by the caller.</param>
    private async Task RefreshScreenInternalAsync(bool forceRefresh, CancellationToken cancellationToken)
    {
        if (forceRefresh)
        {
            this.IsBusy = true;
        }
        else
        {
            await this.initLoaderLazy.Value.ShowWaitAsync();
        }

        // Cancellation can make WaitAsync throw before the semaphore is taken. Releasing it then
        // would raise the count above one.
        var semaphoreEntered = false;

        try
        {
            await this.semaphore.WaitAsync(cancellationToken).ConfigureAwait(false);
            semaphoreEntered = true;

            cancellationToken.ThrowIfCancellationRequested();

            var policiesLoaded = await this.LoadPoliciesAsync(
                forceRefresh,
                cancellationToken).ConfigureAwait(false);

            cancellationToken.ThrowIfCancellationRequested();

            if (policiesLoaded)
            {
                var currentPolicy = await this.policyServiceLazy.Value
                    .GetCurrentPolicyAsync(cancellationToken)
                    .ConfigureAwait(false);

                cancellationToken.ThrowIfCancellationRequested();

                // Matches on both membership number and suffix. If the service returns no current
                // policy, only a record whose number and suffix are both null can match. Otherwise
                // CurrentPolicy becomes null.
                this.CurrentPolicy = this.LinkedPolicies.FirstOrDefault(policy =>
                    policy.MembershipNumber == currentPolicy?.MembershipNumber &&
                    policy.Suffix == currentPolicy?.Suffix);

                // Raised again explicitly because SetProperty does not notify when the matched
                // value is equal to the old one.
                this.OnPropertyChanged(nameof(this.CurrentPolicy));
            }
        }
        finally
        {
            this.IsBusy = false;

            // The wait dialog is only shown for the non-forced load, so it is only dismissed in
            // that case.
            if (!forceRefresh)
            {
                await this.initLoaderLazy.Value.DismissWaitAsync();
            }

            if (semaphoreEntered)
            {
                this.semaphore.Release();
            }
        }
    }

    /// <summary>
    /// Retrieves the linked policies and populates <see cref="LinkedPolicies"/> with them.
    /// </summary>
    /// <param name="forceRefresh">Whether the retrieval of data should skip any caches.</param>
    /// <param name="cancellationToken">Whether the operation has been cancelled by the caller.</param>
    /// <returns>
    /// False when the operation is cancelled or fails, or the retrieval of data returns no policies;
    /// otherwise <c>true</c>.
    /// </returns>
    private async Task<bool> LoadPoliciesAsync(bool forceRefresh, CancellationToken cancellationToken)
    {
        MembershipRecord[]? allPolicies = null;
        Exception? loadException = null;
        var cancelled = false;

        try
        {
            allPolicies = await this.policyServiceLazy.Value.GetAllLinkedPoliciesAsync(
                forceRefresh,
                cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();
        }
        catch (OperationCanceledException)
        {
            cancelled = true;
        }
        catch (Exception exception)
        {
            loadException = exception;
        }

        // On failure, the error is logged, the wait dialog is dismissed here, the generic error is
        // shown, and the screen goes back. The caller's finally block dismisses the dialog again.
        if (loadException is not null)
        {
            await this.exceptionLoggerLazy.Value.LogHandledExceptionAsync(loadException);
            await this.initLoaderLazy.Value.DismissWaitAsync();
            await AsyncDialogExtensions.ShowGenericErrorAsync(this.initLoaderLazy, loadException is not ApiException);
            this.navigationServiceLazy.Value.GoBack();
            return false;
        }

        // A cancelled load leaves the collection untouched, so a newer refresh can fill it
        // instead.
        if (cancelled)
        {
            return false;
        }

        // A null result clears the list. An empty result also leaves the list empty, and returns
        // false so that no current policy is looked up.
        await this.UpdateCollectionContentsOnMainThreadAsync(allPolicies);

        return allPolicies is not null && allPolicies.Any();
    }

    /// <summary>
    /// Updates the <see cref="LinkedPolicies"/> collection on the main thread.
    /// </summary>
    /// <param name="policies">The collection to populate the <see cref="LinkedPolicies"/> with.</param>
    private async Task UpdateCollectionContentsOnMainThreadAsync(MembershipRecord[]? policies)
        => await this.mainThreadDispatcherLazy.Value
            .InvokeOnMainThreadAsync(() =>
            {
                // Runs on the main thread because the collection is bound to the view.
                this.LinkedPolicies.Clear();
                if (policies is null)
                {
                    return;
                }

                for (var i = 0; i < policies.Length; i++)
                {
                    var policy = policies[i];
                    this.LinkedPolicies.Add(policy);
                }
            });

    /// <summary>
    /// Receives a message when a policy has been selected elsewhere in the app, and sets
    /// <see cref="CurrentPolicy"/> if it's linked.
    /// </summary>
    /// <param name="recipient">The recipient of the message.</param>
    /// <param name="message">The message object.</param>
    private void OnPolicySelectedMessage(object recipient, PairHolder message)
    {
        var policy = message.Second;
        // A policy chosen elsewhere is only adopted if it is among the loaded linked policies.
        if (this.LinkedPolicies.Contains(policy))
        {
            this.CurrentPolicy = policy;
        }
    }

    /// <summary>
    /// Method called when a particular policy is tapped by the user.
    /// </summary>
    /// <param name="policy">The policy the view wants to display.</param>
    private async void SelectPolicy(MembershipRecord? policy)
    {
        // This is async void because it is called by the command. ApplyPolicyAsync catches errors
        // from the change request itself.
        await this.ApplyPolicyAsync(policy);
    }

    /// <summary>
    /// Makes the given linked policy the current one, waiting for its membership state if required.
    /// </summary>
    /// <param name="policy">The policy to make current.</param>
    private async Task ApplyPolicyAsync(MembershipRecord? policy)
    {
        // Ignores a null tap, a tap on the policy already current, or a policy that is no longer
        // in the listed set. In these cases no loader is shown and no event is logged.
        if (policy is null ||
            (this.CurrentPolicy?.Equals(policy) ?? false) ||
            !this.LinkedPolicies.Contains(policy))
        {
            return;
        }

        // Uses the same semaphore as the refresh, so a policy switch and a policy load never run
        // at the same time.
        await this.semaphore.WaitAsync().ConfigureAwait(false);
        await this.initLoaderLazy.Value.ShowWaitAsync();

        Exception? changeException = null;
        var result = PolicyChangeResult.Unknown;
        var previousPolicy = this.CurrentPolicy;

        try
        {
            // A fresh task is created for each change. It must exist before the listener is
            // registered and before the request is sent, so a quick reply is not lost.
            this.resultTask = new TaskCompletionSource<MembershipInfo>();
            this.WatchForMembershipState(policy);

            result = await this.policyServiceLazy.Value
                .SetCurrentPolicyAsync(policy, false)
                .ConfigureAwait(false);

            // A default (unset) result is treated like AwaitingResponse, so both wait for a
            // membership state message before going on.
            if (result == default || result == PolicyChangeResult.AwaitingResponse)
            {
                // Waits for whichever finishes first: the matching membership state, or 60
                // seconds. A timeout does not throw. It is detected afterwards in
                // FinishPolicyChangeAsync because the result task is still incomplete.
                await Task.WhenAny(this.resultTask.Task, Task.Delay(TimeSpan.FromSeconds(60)));
            }
        }
        catch (Exception exception)
        {
            changeException = exception;
        }
        finally
        {
            // This runs even when SetCurrentPolicyAsync throws. It must run before the semaphore
            // is released, so that a refresh cannot start while the listener and result task are
            // still set.
            result = await this.FinishPolicyChangeAsync(result, previousPolicy);
            await this.initLoaderLazy.Value.DismissWaitAsync();
            this.semaphore.Release();
            this.tealiumServiceLazy.Value.LogEvent(StringTable.Text213, null, false, true, null);
        }

        await this.HandleOutcomeAsync(result, policy, changeException);
    }

    /// <summary>
    /// Starts listening for membership state messages about the given policy.
    /// </summary>
    /// <param name="policy">The policy whose membership state is awaited.</param>
    private void WatchForMembershipState(IMemberIdentity policy)
    {
        this.healthCheckPolicy = policy;
        this.messengerLazy.Value.Register<MembershipState>(this, this.OnMembershipStateReceived);
    }

    /// <summary>
    /// Stops waiting for the membership state, reverting the policy change if no state arrived in time.
    /// </summary>
    /// <param name="result">The result of the policy change.</param>
    /// <param name="previousPolicy">The policy current before the change.</param>
    /// <returns>The final result of the policy change.</returns>
    private async Task<PolicyChangeResult> FinishPolicyChangeAsync(PolicyChangeResult result, MembershipRecord? previousPolicy)
    {
        try
        {
            // This only applies when the change was waiting and no membership state arrived.
            // Cancelling first means a late message can no longer complete the task, because its
            // handler uses TrySetResult.
            if ((result == default || result == PolicyChangeResult.AwaitingResponse) &&
                this.resultTask!.TrySetCanceled())
            {
                // Sets the current policy back to the one in use before the switch. CurrentPolicy
                // may already hold the new policy, because the service announces the switch.
                await this.policyServiceLazy.Value
                    .SetCurrentPolicyAsync(previousPolicy, false)
                    .ConfigureAwait(false);
                this.messengerLazy.Value.Send(new SequencePair(null, null));
                // Accepted has no case in HandleOutcomeAsync, so a timed-out change ends in the
                // default branch and shows the generic error.
                return PolicyChangeResult.Accepted;
            }
        }
        finally
        {
            // Only the MembershipState registration is removed. The PairHolder registration made
            // in the constructor stays.
            this.messengerLazy.Value.Unregister<MembershipState>(this);
            this.healthCheckPolicy = null;
            // Clearing these fields makes OnMembershipStateReceived ignore any messages that
            // arrive after the wait has ended.
            this.resultTask = null;
        }

        return result;
    }

    /// <summary>
    /// Receives a <see cref="MembershipState"/> message and completes the pending wait when it
    /// belongs to the policy being changed to.
    /// </summary>
    /// <param name="recipient">The recipient of the message.</param>
    /// <param name="message">The message object.</param>
    private void OnMembershipStateReceived(object recipient, MembershipState message)
    {
        var membership = message.Membership;
        if (this.healthCheckPolicy != null && this.healthCheckPolicy.Equals(membership))
        {
            // Uses TrySetResult because the task may already have been cancelled by a timeout or
            // completed by an earlier message, and SetResult would then throw.
            this.resultTask?.TrySetResult(message.Membership);
        }
    }

    /// <summary>
    /// Navigates or shows an error depending on the outcome of the policy change.
    /// </summary>
    /// <param name="result">The result of the policy change.</param>
    /// <param name="policy">The policy that was changed to.</param>
    /// <param name="exception">The exception raised during the change, if any.</param>
    private async Task HandleOutcomeAsync(PolicyChangeResult result, MembershipRecord policy, Exception? exception)
    {
        if (exception is not null)
        {
            // When the change threw, the exception decides the dialog flag and the result is
            // ignored.
            await AsyncDialogExtensions.ShowGenericErrorAsync(this.initLoaderLazy, exception is not ApiException);
            return;
        }

        switch (result)
        {
            // CurrentPolicy is updated only for Pending and AwaitingResponse. In every other
            // outcome it keeps the policy that was current before the switch.
            case PolicyChangeResult.Pending:
                this.CurrentPolicy = policy;
                this.navigationServiceLazy.Value.NavigateTo(HomeViewModel.HealthCheckPresenter);
                break;
            case PolicyChangeResult.AwaitingResponse:
                this.CurrentPolicy = policy;
                this.navigationServiceLazy.Value.NavigateTo(HomeViewModel.MedicalOverviewPresenter);
                break;
            case PolicyChangeResult.Cancelled:
                await AsyncDialogExtensions.ShowGenericErrorAsync(this.initLoaderLazy, true);
                break;
            default:
                await AsyncDialogExtensions.ShowGenericErrorAsync(this.initLoaderLazy, false);
                break;
        }
    }
}

namespace App.Claims;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Constants;
using Bravavel.Mobile.MyBravavel.Core.Model.Auth;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Refit;

/// <summary>
/// Base class which handles the policies linked to the user, including switching between them,
/// as well as access verification.
/// </summary>
public abstract class PolicyManager : IPolicyService, IDisposable, ICurrentUserProvider
{
    /// <summary>
    /// The key with which to store and retrieve the current policy stored locally.
    /// </summary>
    internal const string CurrentPolicyKey = "mybupa.current.policy";

    /// <summary>
    /// The key with which to store and retrieve the locally stored policies.
    /// </summary>
    private const string CachedPoliciesKey = "mybupa.policies";

    /// <summary>
    /// The format of the custom-scheme redirect URI.
    /// </summary>
    private const string RedirectUriFormat = "{0}://ava/complete";

    /// <summary>
    /// The custom-scheme redirect URI to be used to capture the result from the system browser.
    /// </summary>
    protected static readonly Uri VerificationCompleteUri = new Uri(string.Format(RedirectUriFormat, Constants.BravavelApp.ApplicationScheme));

    /// <summary>
    /// <see cref="ICacheService2"/>.
    /// </summary>
    private readonly Lazy<ICacheService2> cacheService;

    /// <summary>
    /// <see cref="IStorageService"/>.
    /// </summary>
    private readonly Lazy<IStorageService> storageService;

    /// <summary>
    /// <see cref="IIdentityManagementApi"/>.
    /// </summary>
    private readonly Lazy<IIdentityManagementApi> identityApi;

    /// <summary>
    /// <see cref="IUserFeedbackService"/>.
    /// </summary>
    private readonly Lazy<IUserFeedbackService> userFeedbackService;

    /// <summary>
    /// <see cref="IBackstackNavigationService"/>.
    /// </summary>
    private readonly Lazy<IBackstackNavigationService> navigationService;

    /// <summary>
    /// <see cref="ISessionService"/>.
    /// </summary>
    private readonly Lazy<ISessionService> sessionService;

    /// <summary>
    /// <see cref="IMessagingService"/>.
    /// </summary>
    private readonly Lazy<IMessagingService> messagingService;

    /// <summary>
    /// <see cref="IAnalyticsService"/>.
    /// </summary>
    private readonly Lazy<IAnalyticsService> analyticsService;

    /// <summary>
    /// <see cref="IMessenger"/>.
    /// </summary>
    private readonly Lazy<IMessenger> messenger;

    /// <summary>
    /// <see cref="IConnectivity" />.
    /// </summary>
    private readonly Lazy<IConnectivity> connectivity;

    /// <summary>
    /// Manages the synchronisation of setting the current policy.
    /// </summary>
    private readonly SemaphoreSlim semaphore = new (1);

    /// <summary>
    /// Manages the synchronisation of comparing changes to the linked policies.
    /// </summary>
    private readonly SemaphoreSlim policyComparisonSemaphore = new (1);

    /// <summary>
    /// Root token source, cancelled when the user session is reset.
    /// </summary>
    private CancellationTokenSource policyTokenSource;

    /// <summary>
    /// Token source to allow us to cancel the current comparison of linked policies when they change again.
    /// </summary>
    private CancellationTokenSource tokenSource;

    /// <summary>
    /// Whether a policy switch triggered by a membership message is in progress (0 or 1).
    /// </summary>
    private int policyAccountSwitchCount;

    /// <summary>
    /// Whether the current policy is being set.
    /// </summary>
    private bool policySwitchIndicatorOn;

    /// <summary>
    /// Cache for the current policy.
    /// </summary>
    private MembershipRecord currentPolicy;

    /// <summary>
    /// Initializes a new instance of the <see cref="PolicyManager"/> class.
    /// </summary>
    /// <param name="cacheService"><see cref="ICacheService2"/>.</param>
    /// <param name="identityApi"><see cref="IIdentityManagementApi"/>.</param>
    /// <param name="storageService"><see cref="IStorageService"/>.</param>
    /// <param name="userFeedbackService"><see cref="IUserFeedbackService"/>.</param>
    /// <param name="navigationService"><see cref="IBackstackNavigationService"/>.</param>
    /// <param name="sessionService"><see cref="ISessionService"/>.</param>
    /// <param name="messagingService"><see cref="IMessagingService"/>.</param>
    /// <param name="analyticsService"><see cref="IAnalyticsService"/>.</param>
    /// <param name="messenger"><see cref="IMessenger"/>.</param>
    /// <param name="connectivity"><see cref="IConnectivity"/>.</param>
    protected PolicyManager(
        Lazy<ICacheService2> cacheService,
        Lazy<IIdentityManagementApi> identityApi,
        Lazy<IStorageService> storageService,
        Lazy<IUserFeedbackService> userFeedbackService,
        Lazy<IBackstackNavigationService> navigationService,
        Lazy<ISessionService> sessionService,
        Lazy<IMessagingService> messagingService,
        Lazy<IAnalyticsService> analyticsService,
        Lazy<IMessenger> messenger,
        Lazy<IConnectivity> connectivity)
    {
        this.cacheService = cacheService;
        this.identityApi = identityApi;
        this.storageService = storageService;
        this.userFeedbackService = userFeedbackService;
        this.navigationService = navigationService;
        this.sessionService = sessionService;
        this.messagingService = messagingService;
        this.analyticsService = analyticsService;
        this.messenger = messenger;
        this.connectivity = connectivity;
        this.policyTokenSource = new CancellationTokenSource();

        // Reading Value here creates the cache service and messenger at construction. The other
        // services stay lazy until first used.
        this.cacheService.Value.ValueChanged += this.AccountSecurityValueChanged;
        this.messenger.Value.Register<MembershipIdentity2>(this, this.OnMembershipIdentityMessage);
        this.messenger.Value.Register<PlainWrapper>(this, this.OnResetMessage);
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="PolicyManager"/> class.
    /// </summary>
    ~PolicyManager()
    {
        this.Dispose(false);
    }

    /// <inheritdoc />
    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Determines if the user is logged in based on the availability of the stored access token.
    /// </summary>
    /// <returns>If the user is logged in or not.</returns>
    public async Task<bool> IsLoggedInAsync()
    {
        string accessToken = await this.GetRefreshTokenAsync().ConfigureAwait(false);
        // Login state depends only on a non-empty access token inside the stored refresh token
        // cookie, not on its expiry.
        return !string.IsNullOrEmpty(accessToken);
    }

    /// <summary>
    /// Gets all the policies linked to the user.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to allow the operation to be cancelled.</param>
    /// <returns>Returns a list of policies.</returns>
    public async Task<MembershipRecord[]> GetAllLinkedPoliciesAsync(CancellationToken cancellationToken)
    {
        return await this.GetAllLinkedPoliciesAsync(false, cancellationToken);
    }

    /// <summary>
    /// Gets all the policies linked to the user.
    /// </summary>
    /// <param name="forceRefresh">Whether to expire the cached policies and wait for them to be retrieved again.</param>
    /// <param name="cancellationToken">The cancellation token to allow the operation to be cancelled.</param>
    /// <returns>Returns a list of policies.</returns>
    public async Task<MembershipRecord[]> GetAllLinkedPoliciesAsync(bool forceRefresh, CancellationToken cancellationToken)
    {
        TaskCompletionSource<MembershipRecord[]> source = null;

        if (forceRefresh)
        {
            // Expiring the entry makes GetAsync start RetrieveMembershipsTask, which completes
            // source when the fetch ends.
            await this.cacheService.Value.SetExpiredAsync(new[] { StorageKeys.CachedMemberships }).ConfigureAwait(false);
            source = new TaskCompletionSource<MembershipRecord[]>();
        }

        MembershipRecord[] memberships = await this.cacheService.Value.GetAsync<TaskCompletionSource<MembershipRecord[]>, MembershipRecord[]>(StorageKeys.CachedMemberships, source, this.RetrieveMembershipsTask, cancellationToken).ConfigureAwait(false);

        // Without a forced refresh, or when offline, the result is returned without waiting for a
        // refetch.
        if (source == null || this.connectivity.Value.Current != NetworkAccess.Internet)
        {
            return memberships;
        }

        // Wait for the refreshed memberships, but fall back to what we have after a minute.
        using (CancellationTokenSource timeoutSource = new CancellationTokenSource(TimeSpan.FromMinutes(1)))
        {
            // Whichever completes first wins. If the refetch has not finished within a minute, the
            // caller gets the memberships GetAsync returned, which may be the expired ones. If the
            // refetch fails first, awaiting source.Task rethrows its exception here.
            timeoutSource.Token.Register(() => source.TrySetResult(memberships), false);
            return await source.Task.ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Gets the currently selected policy.
    /// </summary>
    /// <returns>The currently selected policy.</returns>
    public Task<MembershipRecord> GetCurrentPolicyAsync()
    {
        return this.GetCurrentPolicyAsync(CancellationToken.None);
    }

    /// <summary>
    /// Gets the currently selected policy.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token to allow the operation to be cancelled.</param>
    /// <returns>The currently selected policy, or null if the user is not logged in or the operation was cancelled.</returns>
    public async Task<MembershipRecord> GetCurrentPolicyAsync(CancellationToken cancellationToken)
    {
        try
        {
            bool isLoggedIn = await this.IsLoggedInAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            if (!isLoggedIn)
            {
                if (this.currentPolicy != null)
                {
                    // When logged out, a policy still held in memory triggers a re-check of the
                    // stored policy; the method still returns null.
                    await this.SwitchToFirstActivePolicyOnLaunchAsync();
                }

                return null;
            }

            // Wait for any policy being set to finish.
            await this.WaitForPolicyUpdateAsync().ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            if (this.currentPolicy == null)
            {
                this.currentPolicy = await this.GetStoredPolicyAsync(cancellationToken).ConfigureAwait(false);
            }

            cancellationToken.ThrowIfCancellationRequested();
            // The result is discarded. The call only makes sure the linked policies are loaded
            // into the cache before returning.
            await this.GetAllLinkedPoliciesAsync(cancellationToken).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();
            return this.currentPolicy;
        }
        catch (OperationCanceledException)
        {
        }

        // Reached only on cancellation, which is reported as null rather than thrown.
        return null;
    }

    /// <summary>
    /// Sets the current policy.
    /// </summary>
    /// <param name="policy">The policy.</param>
    /// <param name="deferSwitch">Whether to only store the policy for a later switch.</param>
    /// <returns>The result of the operation.</returns>
    public async Task<PolicyChangeResult> SetCurrentPolicyAsync(MembershipRecord policy, bool deferSwitch = false)
    {
        // An incomplete policy is accepted without being stored or switched to.
        if (policy?.MembershipNumber == null || policy.Suffix == null)
        {
            return PolicyChangeResult.Accepted;
        }

        if (deferSwitch)
        {
            // The deferred policy is saved under a separate key, and the current policy is left
            // unchanged.
            await this.SavePendingPolicyAsync(policy).ConfigureAwait(false);
            return PolicyChangeResult.Pending;
        }

        PolicyChangeResult? result = null;
        MembershipRecord previousPolicy = null;

        try
        {
            await this.semaphore.WaitAsync();
            this.policySwitchIndicatorOn = true;

            MembershipRecord[] policies = await this.GetCachedPoliciesAsync().ConfigureAwait(false);
            if (policies == null)
            {
                // This return is taken with result still null, so the finally block skips the
                // switch and the caller gets Accepted rather than Unknown.
                return PolicyChangeResult.Accepted;
            }

            if (!policies.Any(item => item.MembershipNumber == policy.MembershipNumber && item.Suffix == policy.Suffix))
            {
                result = PolicyChangeResult.Accepted;
                return PolicyChangeResult.Accepted;
            }

            previousPolicy = await this.GetStoredPolicyAsync(CancellationToken.None).ConfigureAwait(false);
            LookupResult lookupResult = await this.GetSessionAsync(policy);
            result = this.GetPolicyChangeResult(lookupResult);
        }
        finally
        {
            if (result.HasValue)
            {
                switch (result.GetValueOrDefault())
                {
                    case PolicyChangeResult.Pending:
                    case PolicyChangeResult.Restricted:
                        // Both Pending and Restricted switch to the new policy. The stored flag is
                        // true only for Restricted, and a Restricted result is returned unchanged.
                        bool switched = await this.SwitchCurrentPolicyAsync(previousPolicy, policy);
                        IPreferenceStore preferences = this.storageService.Value;
                        await preferences.SaveBoolAsync(StorageKeys.CachedPolicySwitched, result == PolicyChangeResult.Restricted);

                        if (result != PolicyChangeResult.Restricted)
                        {
                            result = switched ? PolicyChangeResult.Pending : PolicyChangeResult.Accepted;
                        }

                        break;
                    case PolicyChangeResult.Cancelled:
                        result = PolicyChangeResult.Cancelled;
                        break;
                }
            }

            this.policySwitchIndicatorOn = false;
            this.semaphore.Release();
        }

        // Unknown when the session lookup gave no usable status.
        return result.GetValueOrDefault(PolicyChangeResult.Unknown);
    }

    /// <summary>
    /// Switches to the first available active <see cref="MembershipRecord"/> as the current account for the application
    /// if the stored policy is no longer valid.
    /// </summary>
    /// <returns>A <see cref="Task"/>.</returns>
    public async Task SwitchToFirstActivePolicyOnLaunchAsync()
    {
        MembershipRecord[] policies = await this.GetAllLinkedPoliciesAsync(CancellationToken.None);
        // An empty removed list means the switch happens only if the stored policy is missing or
        // its lookup is not First.
        await this.SwitchFromRemovedPoliciesAsync(new MembershipRecord[] { }, policies);
    }

    /// <inheritdoc />
    Task<IMemberIdentity> ICurrentUserProvider.GetCurrentAsync()
    {
        // Returns only the in-memory policy, without loading from storage, so it is null until the
        // policy has been read or set.
        return Task.FromResult<IMemberIdentity>(this.currentPolicy);
    }

    /// <summary>
    /// Performs Access Verification, then reloads the linked policies.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A <see cref="PolicySet"/> with the outcome, or null if the user left the verification.</returns>
    public async Task<PolicySet> PerformAccessVerificationAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            AccessVerificationSession session = null;
            AccessVerificationStatus verificationStatus;
            PolicySet result;
            ProviderSearchMode nextStep;

            try
            {
                // Call AVA Initiate endpoint to get a session ID
                session = await this.identityApi.Value.InitiateAccessVerificationAsync(VerificationCompleteUri.AbsoluteUri, cancellationToken);
                string accessToken = await this.GetRefreshTokenAsync();
                await this.userFeedbackService.Value.DismissWaitAsync();
                this.LogEvent(StringTable2.Text018, true);

                // Call into the view to launch the verification.
                await this.RedirectToAccessVerification(session, accessToken);
            }
            finally
            {
                // This runs even when initiating or redirecting throws. A null session yields
                // Error without calling the API, and any exception then propagates after the wait
                // indicator is dismissed.
                verificationStatus = await this.CompleteAccessVerificationAsync(session, cancellationToken);
                await this.userFeedbackService.Value.DismissWaitAsync();
            }

            try
            {
                await this.userFeedbackService.Value.ShowWaitAsync();
                MembershipRecord[] policies = await this.GetAllLinkedPoliciesAsync(true, cancellationToken);
                result = new PolicySet(policies, verificationStatus);
                nextStep = await this.ShowVerificationResultAsync(result);
            }
            finally
            {
                await this.userFeedbackService.Value.DismissWaitAsync();
            }

            // Primary restarts the whole verification with a new session. Secondary exits with
            // null. Any other step returns the outcome.
            if (nextStep == ProviderSearchMode.Primary)
            {
                // Start the verification again.
                continue;
            }

            if (nextStep == ProviderSearchMode.Secondary)
            {
                this.messenger.Value.Send(new ToggleMessage(this, false));
                this.LogEvent(StringTable.Text057);
                return null;
            }

            return result;
        }
    }

    /// <summary>
    /// Redirects the user to the access verification.
    /// </summary>
    /// <param name="session">The session from the initiate request.</param>
    /// <param name="accessToken">The access token of the user.</param>
    /// <returns>A <see cref="Task"/>.</returns>
    protected abstract Task RedirectToAccessVerification(AccessVerificationSession session, string accessToken);

    /// <summary>
    /// Shows the success screen after a completed verification.
    /// </summary>
    /// <returns>The next step chosen by the user.</returns>
    protected abstract Task<ProviderSearchMode> ShowSuccessScreenAsync();

    /// <summary>
    /// Shows the early exit screen when the verification is still in progress.
    /// </summary>
    /// <returns>The next step chosen by the user.</returns>
    protected abstract Task<ProviderSearchMode> ShowEarlyExitScreenForResultAsync();

    /// <summary>
    /// Notifies the user that the current policy has been switched.
    /// </summary>
    /// <param name="message">The message to announce.</param>
    protected abstract void NotifyUserPolicyHasSwitched(string message);

    /// <summary>
    /// Performs actual disposal of the instance.
    /// </summary>
    /// <param name="disposing">Whether this instance is disposing.</param>
    protected virtual void Dispose(bool disposing)
    {
        // Also runs from the finalizer with disposing false; unregistering does not depend on the
        // flag.
        this.messenger.Value.Unregister<MembershipIdentity2>(this);
        this.messenger.Value.Unregister<PlainWrapper>(this);
        this.cacheService.Value.ValueChanged -= this.AccountSecurityValueChanged;
    }

    /// <summary>
    /// Maps the result of a session lookup to a <see cref="PolicyChangeResult"/>.
    /// </summary>
    /// <param name="lookupResult">The session lookup result.</param>
    /// <returns>The matching result, or null if there is none.</returns>
    private PolicyChangeResult? GetPolicyChangeResult(LookupResult lookupResult)
    {
        PermissionStatus2? status = lookupResult?.Context;
        if (!status.HasValue)
        {
            return null;
        }

        switch (status.GetValueOrDefault())
        {
            case PermissionStatus2.First:
                return PolicyChangeResult.Pending;
            case PermissionStatus2.Second:
                return PolicyChangeResult.Restricted;
            case PermissionStatus2.Third:
            case PermissionStatus2.Fourth:
                return PolicyChangeResult.Accepted;
            case PermissionStatus2.Fifth:
                return PolicyChangeResult.Cancelled;
        }

        return null;
    }

    /// <summary>
    /// Handles a membership message by switching away from the stored policy if it is no longer valid.
    /// </summary>
    /// <param name="recipient">The message recipient.</param>
    /// <param name="message">The message instance.</param>
    private async void OnMembershipIdentityMessage(object recipient, MembershipIdentity2 message)
    {
        // Only one message handler runs at a time: the exchange moves the count from 0 to 1, and
        // later messages are dropped until the finally resets it. Messages are also ignored while
        // SetCurrentPolicyAsync holds the switch indicator.
        if (this.policySwitchIndicatorOn || Interlocked.CompareExchange(ref this.policyAccountSwitchCount, 1, 0) != 0)
        {
            return;
        }

        try
        {
            MembershipRecord[] policies = await this.GetCachedPoliciesAsync();
            if (policies == null)
            {
                return;
            }

            if (policies.Any(item => item.MembershipNumber == message.MembershipNumber && item.Suffix == message.MembershipSuffix))
            {
                // An empty removed list means only the lookup decides whether the stored policy is
                // replaced.
                await this.SwitchFromRemovedPoliciesAsync(Array.Empty<MembershipRecord>(), policies);
            }
        }
        finally
        {
            Interlocked.Exchange(ref this.policyAccountSwitchCount, 0);
        }
    }

    /// <summary>
    /// Handles the reset message by cancelling pending work and forgetting the current policy.
    /// </summary>
    /// <param name="recipient">The message recipient.</param>
    /// <param name="message">The message instance.</param>
    private void OnResetMessage(object recipient, PlainWrapper message)
    {
        // Cancelling the root source cancels every comparison token linked to it. The new source
        // serves comparisons started after the reset.
        this.policyTokenSource?.Cancel();
        this.policyTokenSource = new CancellationTokenSource();
        // Clearing the cache makes the next GetCurrentPolicyAsync reload the policy from storage.
        this.currentPolicy = null;
    }

    /// <summary>
    /// An event handler to compare the linked policies whenever they change in the cache.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The event args.</param>
    private void AccountSecurityValueChanged(object sender, CacheChangedEventArgs e)
    {
        if (e.Key != StorageKeys.CachedMemberships)
        {
            return;
        }

        MembershipRecord[] oldPolicies = e.OldValue as MembershipRecord[];
        MembershipRecord[] newPolicies = e.NewValue as MembershipRecord[];

        // Cancel any previous comparison...
        this.tokenSource?.Cancel();

        // Create a new linked token source for this comparison...
        this.tokenSource = CancellationTokenSource.CreateLinkedTokenSource(this.policyTokenSource.Token);
        CancellationToken cancellationToken = this.tokenSource.Token;
        TaskExtensions.FireAndForget(Task.Run(() => this.ComparePoliciesAsync(oldPolicies, newPolicies, cancellationToken), cancellationToken));
    }

    /// <summary>
    /// Updates the current policy and reports whether a new policy was selected.
    /// </summary>
    /// <param name="oldPolicy">The previous policy.</param>
    /// <param name="newPolicy">The new policy.</param>
    /// <returns>Whether there is a new policy.</returns>
    private async Task<bool> SwitchCurrentPolicyAsync(MembershipRecord oldPolicy, MembershipRecord newPolicy)
    {
        await this.UpdateCurrentPolicyAsync(oldPolicy, newPolicy);
        // True for any non-null new policy, whether or not it differs from the old one.
        return newPolicy != null;
    }

    /// <summary>
    /// Waits until no policy is being set.
    /// </summary>
    /// <returns>A <see cref="Task"/>.</returns>
    private async Task WaitForPolicyUpdateAsync()
    {
        await this.semaphore.WaitAsync().ConfigureAwait(false);
        this.semaphore.Release();
    }

    /// <summary>
    /// Gets the cached linked policies.
    /// </summary>
    /// <returns>The cached policies.</returns>
    private async Task<MembershipRecord[]> GetCachedPoliciesAsync()
    {
        return await this.cacheService.Value.GetCachedValueAsync<MembershipRecord[]>(StorageKeys.LongRunCachedMemberships);
    }

    /// <summary>
    /// Get the policy stored locally.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The stored policy.</returns>
    private async Task<MembershipRecord> GetStoredPolicyAsync(CancellationToken cancellationToken)
    {
        try
        {
            IPreferenceStore preferences = this.storageService.Value;
            string currentPolicyJson = await preferences.GetStringAsync(CurrentPolicyKey).ConfigureAwait(false);
            cancellationToken.ThrowIfCancellationRequested();

            if (!string.IsNullOrEmpty(currentPolicyJson))
            {
                return JsonConvert.DeserializeObject<MembershipRecord>(currentPolicyJson);
            }
        }
        catch (JsonException)
        {
        }

        return null;
    }

    /// <summary>
    /// Compares the old and new linked policies, switching away from removed policies and broadcasting the changes.
    /// </summary>
    /// <param name="oldPolicies">The old policies.</param>
    /// <param name="newPolicies">The new policies.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>A <see cref="Task"/>.</returns>
    private async Task ComparePoliciesAsync(MembershipRecord[] oldPolicies, MembershipRecord[] newPolicies, CancellationToken cancellationToken)
    {
        bool acquired = false;

        try
        {
            try
            {
                // If cancellation happens while waiting, WaitAsync throws before acquired is set,
                // so the finally block does not release a slot it never took.
                await this.policyComparisonSemaphore.WaitAsync(cancellationToken);
                acquired = true;
                cancellationToken.ThrowIfCancellationRequested();

                if (EnumerableExtensions.IsNullOrEmpty(oldPolicies) && EnumerableExtensions.IsNullOrEmpty(newPolicies))
                {
                    return;
                }

                IEnumerable<MembershipRecord> addedPolicies;
                IEnumerable<MembershipRecord> removedPolicies;

                if (EnumerableExtensions.IsNullOrEmpty(oldPolicies))
                {
                    addedPolicies = newPolicies;
                    removedPolicies = Enumerable.Empty<MembershipRecord>();
                }
                else if (EnumerableExtensions.IsNullOrEmpty(newPolicies))
                {
                    addedPolicies = Enumerable.Empty<MembershipRecord>();
                    removedPolicies = oldPolicies;
                }
                else
                {
                    // SequenceEqual uses element Equals and order. Below, added and removed are
                    // matched by number and suffix only. Example: old {A/1, B/1}, new {B/1, C/2}
                    // gives added {C/2} and removed {A/1}.
                    if (oldPolicies.SequenceEqual(newPolicies))
                    {
                        return;
                    }

                    addedPolicies = newPolicies.Where(policy => !oldPolicies.Any(item => policy.MembershipNumber == item.MembershipNumber && policy.Suffix == item.Suffix));
                    removedPolicies = oldPolicies.Where(policy => !newPolicies.Any(item => policy.MembershipNumber == item.MembershipNumber && policy.Suffix == item.Suffix));
                }

                MembershipRecord[] removedPolicyArray = removedPolicies != null ? removedPolicies.ToArray() : null;

                if (removedPolicyArray != null && !CollectionExtensions2.IsEmpty(removedPolicyArray))
                {
                    await this.SwitchFromRemovedPoliciesAsync(removedPolicyArray, newPolicies);
                }

                // Sent even when nothing was removed. addedPolicies is a deferred query and is
                // evaluated by whoever enumerates it.
                this.messenger.Value.Send(new SequencePair(removedPolicyArray, addedPolicies));
            }
            catch (OperationCanceledException)
            {
            }
        }
        finally
        {
            if (acquired)
            {
                this.policyComparisonSemaphore.Release();
            }
        }
    }

    /// <summary>
    /// Switches to another policy if the stored policy was removed or is no longer valid.
    /// </summary>
    /// <param name="removedPolicies">The removed policies.</param>
    /// <param name="policies">The current list of policies.</param>
    /// <returns>A <see cref="Task"/> result.</returns>
    private async Task SwitchFromRemovedPoliciesAsync(MembershipRecord[] removedPolicies, MembershipRecord[] policies)
    {
        MembershipRecord storedPolicy = await this.GetStoredPolicyAsync(CancellationToken.None);
        bool isStoredPolicyRemoved = removedPolicies.Any(item => item.MembershipNumber == storedPolicy?.MembershipNumber && item.Suffix == storedPolicy?.Suffix);
        LookupResult lookupResult = await this.GetSessionAsync(storedPolicy);
        // The stored policy is kept only if the lookup returns First. A missing or incomplete
        // stored policy gives a null lookup and is always replaced.
        bool isStoredPolicyValid = lookupResult != null && lookupResult.Context == PermissionStatus2.First;

        if (!isStoredPolicyRemoved && isStoredPolicyValid)
        {
            return;
        }

        // Except also drops duplicates and compares with MembershipRecord.Equals, not by number
        // and suffix.
        IEnumerable<MembershipRecord> remainingPolicies = policies.Except(new MembershipRecord[] { storedPolicy });
        MembershipRecord newPolicy = await this.SwitchToFirstAvailablePolicyAsync(remainingPolicies.ToArray());

        if (newPolicy != null)
        {
            this.analyticsService.Value.LogEvent(StringTable.Text071, null, false, true, null);

            if (!this.messagingService.Value.IsInConversation)
            {
                await this.navigationService.Value.NavigateToWithBackstackAsync(PageIds.MyBravavelApp.HomeScreen, Enumerable.Empty<string>(), PageIds.MyBravavelApp.HomeScreen, null);

                string oldProductName = storedPolicy?.ProductName ?? string.Empty;
                string newProductName = newPolicy?.ProductName;
                if (newProductName != null)
                {
                    this.NotifyUserPolicyHasSwitched(string.Format(AppResources.PolicyChangedAccessibilityHint, oldProductName, newProductName));
                }

                // SetCurrentPolicyAsync already stored and broadcast the new policy when it
                // returned Pending, so this path skips the second update.
                return;
            }
        }

        // Reached when nothing could be switched to, or during a conversation. With a null new
        // policy, the stored policy is deleted, and the no-active-policies screen may be shown.
        await this.UpdateCurrentPolicyAsync(storedPolicy, newPolicy);
    }

    /// <summary>
    /// Sets the first policy that can be switched to as the current policy.
    /// </summary>
    /// <param name="policies">The candidate policies.</param>
    /// <returns>The policy switched to, or null if none.</returns>
    private async Task<MembershipRecord> SwitchToFirstAvailablePolicyAsync(MembershipRecord[] policies)
    {
        if (EnumerableExtensions.IsNullOrEmpty(policies))
        {
            return null;
        }

        for (int index = 0; index < policies.Length; index++)
        {
            // Candidates are tried in array order, skipping nulls, and the first one that returns
            // Pending is returned.
            MembershipRecord policy = policies.ElementAtOrDefault(index);
            if (policy == null)
            {
                continue;
            }

            if (this.semaphore.CurrentCount == 0)
            {
                await this.WaitForPolicyUpdateAsync();
            }

            if (await this.SetCurrentPolicyAsync(policy, false) == PolicyChangeResult.Pending)
            {
                return policy;
            }
        }

        return null;
    }

    /// <summary>
    /// Looks up the session for a policy.
    /// </summary>
    /// <param name="policy">The policy.</param>
    /// <returns>The lookup result, or null if the policy is incomplete.</returns>
    private async Task<LookupResult> GetSessionAsync(MembershipRecord policy)
    {
        try
        {
            if (policy?.MembershipNumber == null || policy.Suffix == null)
            {
                return null;
            }

            return await this.sessionService.Value.GetSessionAsync(policy.MembershipNumber.Value, policy.Suffix.Value, true).ConfigureAwait(false);
        }
        catch (ApiException)
        {
            // Mapping of failures: an ApiException becomes Fourth, which GetPolicyChangeResult
            // treats as Accepted. Any other exception, including cancellation, becomes Fifth,
            // which maps to Cancelled.
            return new LookupResult(null, PermissionStatus2.Fourth);
        }
        catch (Exception)
        {
            return new LookupResult(null, PermissionStatus2.Fifth);
        }
    }

    /// <summary>
    /// Completes the access verification for the session.
    /// </summary>
    /// <param name="session">The verification session.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The verification status.</returns>
    private async Task<AccessVerificationStatus> CompleteAccessVerificationAsync(AccessVerificationSession session, CancellationToken cancellationToken)
    {
        if (session == null || string.IsNullOrEmpty(session.SessionId))
        {
            return AccessVerificationStatus.Error;
        }

        return await this.identityApi.Value.CompleteAccessVerificationAsync(session.SessionId, cancellationToken);
    }

    /// <summary>
    /// Retrieves the memberships from the API.
    /// </summary>
    /// <param name="source">The source to complete with the result.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>An array of policies.</returns>
    private async Task<MembershipRecord[]> RetrieveMembershipsTask(
        TaskCompletionSource<MembershipRecord[]> source,
        CancellationToken cancellationToken)
    {
        MembershipRecord[] memberships = null;

        try
        {
            // The fetch ignores the passed token, so a cancelled caller does not stop it and
            // source is still completed. A failed fetch faults source and hands null to the cache.
            memberships = await this.identityApi.Value.GetMembershipsAsync(CancellationToken.None)
                .ConfigureAwait(false);

            source?.TrySetResult(memberships);
        }
        catch (Exception exception)
        {
            source?.TrySetException(exception);
        }

        return memberships;
    }

    /// <summary>
    /// Stores or removes the current policy, updates it and broadcasts the change.
    /// </summary>
    /// <param name="oldPolicy">The previous policy.</param>
    /// <param name="newPolicy">The new policy.</param>
    /// <returns>A <see cref="Task"/> result.</returns>
    private async Task UpdateCurrentPolicyAsync(MembershipRecord oldPolicy, MembershipRecord newPolicy)
    {
        IPreferenceStore preferences = this.storageService.Value;

        if (newPolicy == null)
        {
            await preferences.DeleteItemAsync(CurrentPolicyKey);
        }
        else
        {
            // Storage is written before the field and the message, so listeners that read storage
            // see the new policy.
            await preferences.SaveStringAsync(CurrentPolicyKey, JsonConvert.SerializeObject(newPolicy));
        }

        // Examples: null to null is no change, null to X is a change, and X to Y is decided by
        // X.Equals(Y).
        bool hasPolicyChanged = (oldPolicy == null) != (newPolicy == null) || (oldPolicy != null && !oldPolicy.Equals(newPolicy));

        this.currentPolicy = newPolicy;
        this.messenger.Value.Send(new PairHolder(this, oldPolicy, newPolicy));
        bool isInConversation = this.messagingService.Value.IsInConversation;

        // The error screen is shown only when a policy was lost, and never during a conversation.
        if (newPolicy == null && hasPolicyChanged && !isInConversation)
        {
            INavigationService navigation = this.navigationService.Value;
            navigation.NavigateTo(PageIds.MyBravavelApp.MainTabbedScreen, ErrorViewModel.ErrorReason.NoActivePolicies);
        }
    }

    /// <summary>
    /// Gets the access token stored for the user.
    /// </summary>
    /// <returns>The access token, or null if there is none.</returns>
    private async Task<string> GetRefreshTokenAsync()
    {
        IPreferenceStore preferences = this.storageService.Value;
        string jsonCookies = await preferences.GetStringAsync(StorageKeys.BefRefreshTokenCookie).ConfigureAwait(false);
        if (jsonCookies == null)
        {
            return null;
        }

        try
        {
            // A missing or unparsable cookie counts as logged out. A JSON null deserialises to
            // null, and the resulting exception is also caught here.
            return JsonConvert.DeserializeObject<BffApiTokenDetails>(jsonCookies).AccessToken;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Stores a policy to switch to later.
    /// </summary>
    /// <param name="policy">The policy.</param>
    /// <returns>A <see cref="Task"/>.</returns>
    private Task SavePendingPolicyAsync(MembershipRecord policy)
    {
        IPreferenceStore preferences = this.storageService.Value;
        return preferences.SaveStringAsync(StorageKeys.PendingPolicy, JsonConvert.SerializeObject(policy));
    }

    /// <summary>
    /// Shows the screen matching the outcome of the access verification.
    /// </summary>
    /// <param name="result">The verification outcome.</param>
    /// <returns>The next step.</returns>
    private async Task<ProviderSearchMode> ShowVerificationResultAsync(PolicySet result)
    {
        // Without an active policy: Error and ExceededVerificationAttempts return Tertiary without
        // logging, InProgress shows the early exit screen, and any other status returns Default.
        if (!result.HasActivePolicy)
        {
            switch (result.VerificationStatus)
            {
                case AccessVerificationStatus.Error:
                case AccessVerificationStatus.ExceededVerificationAttempts:
                    return ProviderSearchMode.Tertiary;
                case AccessVerificationStatus.InProgress:
                    this.LogEvent(StringTable2.Text017, true);
                    return await this.ShowEarlyExitScreenForResultAsync();
            }

            this.LogEvent(StringTable.Text056);
            return ProviderSearchMode.Default;
        }

        // With an active policy, the success screen is shown only for Completed, otherwise Default
        // is returned without a screen.
        if (result.VerificationStatus == AccessVerificationStatus.Completed)
        {
            this.LogEvent(StringTable.Text056);
            return await this.ShowSuccessScreenAsync();
        }

        return ProviderSearchMode.Default;
    }

    /// <summary>
    /// Logs an analytics event.
    /// </summary>
    /// <param name="eventName">The event name.</param>
    /// <param name="isUserAction">Whether the event is a user action.</param>
    private void LogEvent(string eventName, bool isUserAction = false)
    {
        this.analyticsService.Value.LogEvent(eventName, null, isUserAction, false, null);
    }

    /// <summary>
    /// Holds a list of policies.
    /// </summary>
    public class PoliciesHolder
    {
        private readonly MembershipRecord[] policies;

        /// <summary>
        /// Initializes a new instance of the <see cref="PoliciesHolder"/> class.
        /// </summary>
        /// <param name="policies">The policies.</param>
        public PoliciesHolder(MembershipRecord[] policies)
        {
            this.policies = policies;
        }

        /// <summary>
        /// Gets the policies.
        /// </summary>
        public MembershipRecord[] Policies => this.policies;
    }
}

/*
 * Loads the linked policies within one timeout, picks the first policy as current, resolves the
 * session and then goes to startup or to failure navigation. A separate check turns a fetched
 * membership into a PermissionStatus2 result and removes the stored session whenever the
 * membership is missing or not active. Other helpers reset after the account service is ready,
 * flag a guest session and store a UTC timestamp only once.
 */
#nullable enable
namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Services.Session;
    using CommunityToolkit.Mvvm.Messaging;

    internal sealed partial class SessionManager : ISessionService, IPolicyLinking
    {
        private async Task PrefetchAsync(bool keepAlive)
        {
            // The token source cancels after sessionTimeout, so the policy lookup and session
            // resolution share one deadline.
            CancellationTokenSource cancellation = new CancellationTokenSource(sessionTimeout);
            PolicySet? accountInfo = await GetAllLinkedPolicies(cancellation.Token);
            await lazySyncService.Value.ShowWaitAsync();

            // With no policy set or no active policy, the user is saved and the method returns
            // early, skipping policy selection and navigation.
            if (accountInfo == null || !accountInfo.HasActivePolicy)
            {
                await SaveUserAsync(accountInfo, keepAlive);
                return;
            }

            MembershipRecord userContext = accountInfo.FirstPolicy;
            await lazyDataMigrator.Value.SetCurrentPolicyAsync(userContext, true);

            PermissionStatus2 status = await ResolveSessionAsync(accountInfo.Policies, userContext, cancellation.Token);
            // Any status other than First goes to failure navigation; only First reaches the
            // dismiss and startup steps.
            if (status != PermissionStatus2.First)
            {
                await NavigateOnFailureAsync(status);
                return;
            }

            await lazySyncService.Value.DismissWaitAsync();
            NavigateToStartup();
        }

        private async Task ReadyCheckAsync()
        {
            await lazyAccountService.Value.IsReadyAsync();
            await ResetAsync();
        }

        private async Task MarkReadyAsync()
        {
            isGuestSession = true;
            await SetLoggingOutAsync(true);
        }

        private async Task<PermissionStatus2> FetchSessionAsync(
            long personId,
            int sessionId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            MembershipResponse? membership = await GetMembershipAsync(personId, sessionId, cancellationToken);
            // Checked right after the lookup, so a cancelled request throws before the stored
            // session is removed or any result is returned.
            cancellationToken.ThrowIfCancellationRequested();

            if (membership == null)
            {
                await RemoveSessionAsync(personId, sessionId);
                throw new SessionException(StringTable3.GetString(39174));
            }

            if (IsActiveMembership(membership, personId, sessionId))
            {
                return PermissionStatus2.First;
            }

            // An inactive membership always drops the session; under-age gives Second with no
            // message, otherwise MembershipIdentity2 is sent and Third returned.
            await RemoveSessionAsync(personId, sessionId);

            bool underAge = IsUnderAge(membership);
            if (!underAge)
            {
                lazyMessenger.Value.Send(new MembershipIdentity2(personId, sessionId, true));
            }

            return underAge ? PermissionStatus2.Second : PermissionStatus2.Third;
        }

        private async Task SaveDateTimeAsync()
        {
            DateTime? stored = await lazyStorageService.Value.GetDateTimeAsync(StringTable3.GetString(39045));
            // Saved only when absent, so the first stored UTC time is kept across later calls.
            if (!stored.HasValue)
            {
                await lazyStorageService.Value.SaveDateTimeAsync(StringTable3.GetString(39045), DateTime.UtcNow);
            }
        }
    }
}
#nullable restore

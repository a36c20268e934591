namespace App.Claims;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Refit;

/// <summary>
/// Manages the member session and the linking of policies.
/// </summary>
internal sealed partial class SessionManager : ISessionService, IPolicyLinking
{
    /// <summary>
    /// Creates a session for the membership and returns its details.
    /// </summary>
    /// <param name="membershipId">The membership number.</param>
    /// <param name="suffix">The suffix.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The membership details, or null when the service returned none.</returns>
    private async Task<MembershipResponse> GetMembershipAsync(
        long? membershipId,
        int? suffix,
        CancellationToken cancellationToken)
    {
        try
        {
            var sessionId = Guid.NewGuid();
            var body = new ClientInfo
            {
                MemberNumber = membershipId,
                Suffix = suffix,
                Platform = this.lazyRetryPolicy.Value.PlatformString,
                Version = this.lazyRetryPolicy.Value.AppVersion,
            };
            // The same session id is used to link the membership, tying the link to this session.
            var response = await this.lazyIdentityApi.Value.CreateSessionAsync(body, sessionId, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();

            if (response != null)
            {
                await this.AddSessionAsync(sessionId, membershipId, suffix);
                return response;
            }

            // With no details returned, the session is stored but nothing is linked. Callers get
            // null.
            await this.RemoveSessionAsync(membershipId, suffix);
            return null;
        }
        catch (ApiException apiException)
        {
            await this.lazyDeviceRegistry.Value.LogHandledExceptionAsync(apiException);
            // Only service errors store the session before rethrowing. Other errors are just
            // logged.
            await this.RemoveSessionAsync(membershipId, suffix);
            throw;
        }
        catch (Exception exception)
        {
            await this.lazyDeviceRegistry.Value.LogHandledExceptionAsync(exception);
            throw;
        }
    }

    /// <summary>
    /// Checks the membership of the given policy and saves it when it is usable.
    /// </summary>
    /// <param name="policy">The policy.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The outcome of the check.</returns>
    private async Task<PermissionStatus2> ExchangeTokenAsync(
        MembershipRecord policy,
        CancellationToken cancellationToken)
    {
        // A missing number or suffix gets the same Third result as an inactive membership.
        if (!policy.MembershipNumber.HasValue || !policy.Suffix.HasValue)
        {
            return PermissionStatus2.Third;
        }

        var apiToken = await this.GetApiTokenAsync();

        // Without a token the service is never called, and Fourth is returned.
        if (apiToken == null)
        {
            return PermissionStatus2.Fourth;
        }

        var membershipNumber = policy.MembershipNumber;
        var suffix = policy.Suffix;
        var response = await this.GetMembershipAsync(membershipNumber, suffix, cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();

        if (this.IsUnderAge(response))
        {
            return PermissionStatus2.Second;
        }

        if (!this.IsActiveMembership(response, membershipNumber, suffix))
        {
            return PermissionStatus2.Third;
        }

        // Only a membership that passes both the age and the active checks is saved.
        await this.SaveSettingsAsync(response.Membership);

        return PermissionStatus2.First;
    }

    /// <summary>
    /// Checks the given policy and, while its member is under age, moves on to the next policy.
    /// </summary>
    /// <param name="policies">The ordered policies.</param>
    /// <param name="policy">The policy to check.</param>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>The outcome of the check.</returns>
    private async Task<PermissionStatus2> ResolveSessionAsync(
        MembershipRecord[] policies,
        MembershipRecord policy,
        CancellationToken cancellationToken)
    {
        var result = await this.ExchangeTokenAsync(policy, cancellationToken);
        cancellationToken.ThrowIfCancellationRequested();

        if (result == PermissionStatus2.Second)
        {
            // Finds the checked policy's position so the walk moves forward in the given order.
            var index = Array.IndexOf(policies, policy);
            var nextPolicy = policies.ElementAtOrDefault(index + 1);

            if (nextPolicy != null)
            {
                // Each recursive call sets the current policy itself, so only the policy where the
                // walk stops becomes current. Earlier under-age policies are never saved.
                return await this.ResolveSessionAsync(policies, nextPolicy, cancellationToken);
            }

            // Every policy from this one onward is under age. The last policy still becomes
            // current, and Second is returned.
            await this.lazyDataMigrator.Value.SetCurrentPolicyAsync(policy, true);
            return result;
        }

        await this.lazyDataMigrator.Value.SetCurrentPolicyAsync(policy, true);
        return result;
    }

    /// <summary>
    /// Loads the policy data while the waiting indicator is shown.
    /// </summary>
    /// <param name="isBlocking">Whether the load blocks the user.</param>
    /// <returns>A task that completes once the load has finished.</returns>
    public async Task LinkPoliciesAsync(bool isBlocking)
    {
        try
        {
            try
            {
                await this.lazySyncService.Value.ShowWaitAsync();
                await this.PrefetchAsync(isBlocking);
            }
            catch (Exception exception)
            {
                // Load errors are handled here, so they reach the caller only if the handler
                // rethrows.
                await this.HandleErrorAsync(exception);
            }
        }
        finally
        {
            // The indicator is dismissed even when showing it failed or the error handler throws.
            await this.lazySyncService.Value.DismissWaitAsync();
        }
    }
}

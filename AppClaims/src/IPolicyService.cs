/*
 * Disposable contract for policies: it checks login, lists linked policies with an optional forced
 * refresh, reads or sets the current policy, and verifies access.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IPolicyService
        : IDisposable
    {
        Task<bool> IsLoggedInAsync();

        Task<MembershipRecord[]> GetAllLinkedPoliciesAsync(CancellationToken cancellationToken);

        Task<MembershipRecord[]> GetAllLinkedPoliciesAsync(
            bool forceRefresh,
            CancellationToken cancellationToken);

        Task<MembershipRecord> GetCurrentPolicyAsync();

        Task<MembershipRecord> GetCurrentPolicyAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Returns one of the eight PolicyChangeResult values; force defaults to false.
        /// </summary>
        Task<PolicyChangeResult> SetCurrentPolicyAsync(MembershipRecord policy, bool force = false);

        Task<PolicySet> PerformAccessVerificationAsync(
            CancellationToken cancellationToken);

        Task SwitchToFirstActivePolicyOnLaunchAsync();
    }
}

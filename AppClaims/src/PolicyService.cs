namespace App.Claims
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The other version's policy service (AccessVerificationFlow2): the current and linked policies
    /// and the access verification, under the name its callers use.
    /// </summary>
    public interface PolicyService : IDisposable
    {
        Task<bool> IsLoggedInAsync();

        Task<Policy2[]> GetAllLinkedPoliciesAsync(CancellationToken cancellationToken);

        Task<Policy2[]> GetAllLinkedPoliciesAsync(bool forceNetworkCall, CancellationToken cancellationToken);

        Task<Policy2> GetCurrentPolicyAsync();

        Task<Policy2> GetCurrentPolicyAsync(CancellationToken cancellationToken);

        Task<PolicyApplyResult> SetCurrentPolicyAsync(Policy2 policy, bool pluginTriggered = false);

        Task<VerificationResult> PerformAccessVerificationAsync(CancellationToken cancellationToken);

        Task SwitchToFirstActivePolicyOnLaunchAsync();
    }
}

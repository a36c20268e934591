using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    internal sealed partial class MembershipService2 : IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Checks if the current membership is cached with both an id and a suffix.
        /// </summary>
        /// <returns>Boolean value to determine if the membership is ready.</returns>
        private async Task<bool> IsReadyAsync2()
        {
            try
            {
                // The lock keeps this check from reading the identifier and cache while a load is
                // changing them.
                await this.loadLock.WaitAsync();

                if (this.membershipIdentifier == null)
                {
                    return false;
                }

                // Ready only when the current identifier is cached and its membership has both an
                // id and a suffix; a cached entry missing either still counts as not ready.
                return this.membershipCache.TryGetValue(this.membershipIdentifier, out Membership2 membership)
                    && membership.MembershipId.HasValue
                    && membership.MembershipSuffix.HasValue;
            }
            finally
            {
                this.loadLock.Release();
            }
        }

        /// <summary>
        /// Gets the latest member.
        /// </summary>
        private async Task GetLatestMemberAsync()
        {
            // One fresh token is shared by both server calls and every membership load started by
            // this refresh.
            CancellationToken cancellationToken = this.RenewCancellationToken();
            Policy2 currentMember = await this.profileApi.Value.GetCurrentPolicyAsync(cancellationToken);
            // A null current policy leaves the stored identifier and the cache as they were.
            if (currentMember == null)
            {
                return;
            }

            // Set before the linked policies are fetched, so readiness checks already look up the
            // new current policy.
            this.membershipIdentifier = currentMember;
            IMembershipIdentifier[] memberArray = await this.profileApi.Value.GetAllLinkedPoliciesAsync(cancellationToken);
            await this.LinkMembershipsAsync(currentMember, memberArray, true, cancellationToken);
        }

        /// <summary>
        /// Applies a changed policy, loading its membership when it is not cached yet.
        /// </summary>
        /// <param name="message">Message holding the changed policy.</param>
        private async void ApplyPolicyChange(ChatReadyMessage message)
        {
            // A null identifier means there is no current policy, so cached data is cleared
            // instead of loaded.
            this.membershipIdentifier = message.Identifier;
            if (this.membershipIdentifier == null)
            {
                await this.ClearAsync();
                return;
            }

            // Only an uncached policy triggers a load; a cached membership is sent as it stands.
            if (!this.membershipCache.TryGetValue(this.membershipIdentifier, out Membership2 membership))
            {
                await this.SyncMembershipAsync(true).ConfigureAwait(false);
                this.membershipCache.TryGetValue(message.Identifier, out membership);
            }

            this.messenger.Value.Send(new RefreshRequestedMessage(this, true, membership));
        }

        /// <summary>
        /// Clears the store.
        /// </summary>
        private async void ClearStore()
        {
            await this.ClearAsync();
        }

        /// <summary>
        /// Forget membership given membership number on logout.
        /// </summary>
        /// <param name="message">Logout message holding the remaining policies.</param>
        private async void ForgetMembership(LogoutMessage message)
        {
            Policy2 currentMember = await this.profileApi.Value.GetCurrentPolicyAsync().ConfigureAwait(false);
            this.membershipIdentifier = currentMember;

            // A message with no policies is treated as an empty list, so an empty dependant set is
            // saved.
            List<Policy2> membersList = message.LeftItems?.ToList();
            if (membersList == null)
            {
                membersList = new List<Policy2>();
            }

            // The current policy is taken out so that only the other policies are saved as
            // dependants.
            if (membersList.Contains(currentMember))
            {
                membersList.Remove(currentMember);
            }

            await this.SaveDependantsAsync(membersList.ToArray()).ConfigureAwait(false);
            await this.SyncMembershipAsync(false).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the current membership and the linked memberships.
        /// </summary>
        /// <param name="identifier">Current policy.</param>
        /// <param name="identifiers">Linked policies.</param>
        /// <param name="force">Boolean value to indicate the current membership is loaded first.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        private async Task LinkMembershipsAsync(
            IMembershipIdentifier identifier,
            IMembershipIdentifier[] identifiers,
            bool force,
            CancellationToken cancellationToken)
        {
            IdentifierUpdater updater = new IdentifierUpdater
            {
                TargetIdentifier = identifier,
                Owner = this,
                Token = cancellationToken,
            };

            // Without a current identifier nothing is loaded, linked policies included.
            if (updater.TargetIdentifier == null)
            {
                return;
            }

            if (force)
            {
                // The current membership is started first; the filter below skips it so it is not
                // loaded twice.
                Task currentTask = this.GetOrStartMembershipTask(updater.TargetIdentifier, true, updater.Token);
                List<Task> linkedTasks = identifiers
                    .Where(updater.IsDifferentIdentifier)
                    .Select<IMembershipIdentifier, Task>(updater.ApplyIdentifierAsync)
                    .ToList();
                if (linkedTasks.Count > 0)
                {
                    // Linked loads are not awaited, so this method finishes once the current
                    // membership is loaded; their faults are only logged.
                    TaskExtensions.ObserveFaultsWithLogging(Task.WhenAll(linkedTasks), this.logger);
                }

                await currentTask;
            }
            else
            {
                // Without force every linked load is awaited together, and a fault in any of them
                // reaches the caller.
                await Task.WhenAll(identifiers
                    .Select<IMembershipIdentifier, Task>(updater.ApplyIdentifierWithCheckAsync)
                    .ToList());
            }
        }
        #endregion
    }
}

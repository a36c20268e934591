/*
 * Handlers of HomeScreenViewModel: URL processing forwarded to the external-link check, a sign-out
 * answer that logs out only when confirmed, and messenger handlers that reload membership,
 * session, claims, hospital cover or address data, or copy claim figures out of a message.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class HomeScreenViewModel
    {
        public Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> parameters, bool useDeeplink) => IsExternalLinkAsync(url, useDeeplink);

        private async void ToggleAutoRenewAsync(bool signOut)
        {
            // A false answer leaves the user signed in and does nothing.
            if (signOut)
            {
                await LogoutAsync();
            }
        }

        private async Task ConfirmCancelAsync(bool fromNotification) => await IsValidCodeAsync(null);

        /// <summary>
        /// These handlers are async void, so an exception from the awaited call goes to the
        /// synchronization context, not to the messenger that raised the message.
        /// </summary>
        private async void OnProfileUpdated(object recipient, MembershipState message) => await LoadMembershipAsync();

        /// <summary>
        /// Re-initialises with the connection the message carries.
        /// </summary>
        private async void OnSessionUpdated(object recipient, HandleHolder message) => await InitialiseAsync(message.Connection);

        private async void OnClaimUpdated(object recipient, PlainWrapper message) => await ClearMembershipData();

        private void OnContextChanged(object recipient, DestinationHolder message)
        {
            // A null Destination sets both values to null instead of keeping the old ones.
            LastExtrasClaimValue = message.Destination?.LastExtraClaimValue;
            PendingClaimsCount = message.Destination?.PendingClaimsCount;
        }

        private async void OnAddressChanged(object recipient, ObjectArgument message) => await InitializeAsync2();

        private async void OnBenefitsUpdated(object recipient, SlotCollection message) => await RefreshHospitalCoverAsync();
    }
}

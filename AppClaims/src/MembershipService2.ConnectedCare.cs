/*
 * Answers connected-care and membership questions for the current member. It gets person details
 * through policyApi, passing FetchPersonsByIdAsync as the fetch function, and loads a list from a
 * configuration string, keeping it in the exclusions field. It also checks feature flags and
 * eligibility. Readiness-dependent checks await IsReadyAsync before reading Membership.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class MembershipService2 : IDisposable
    {
        private async Task<IList<PersonDetails>> FetchItemsAsync()
        {
            IMembershipIdentifier identifier = membershipIdentifier;
            return await policyApi.Value.GetAsync<IMembershipIdentifier, PersonDetails[]>(
                ResourceStrings.GetString(36119),
                identifier,
                FetchPersonsByIdAsync,
                CancellationToken.None);
        }

        private async Task<IList<CachedItem>> LoadCachedListAsync()
        {
            // Once a non-null list has been deserialized, later calls return it without reading
            // configuration again; an empty string or null result leaves the field null, so the
            // next call reads configuration again.
            if (exclusions != null)
            {
                return exclusions;
            }

            string json = await contactApi.Value.GetStringAsync(ConfigurationKeys.UltimateHealthCover);
            if (!string.IsNullOrEmpty(json))
            {
                exclusions = JsonConvert.DeserializeObject<IList<CachedItem>>(json);
            }

            // The empty fallback list is not stored in exclusions.
            return exclusions ?? new List<CachedItem>();
        }

        private async Task RefreshAndSubscribeAsync()
        {
            // Callers must already hold loadLock, because the finally block releases it.
            try
            {
                await RefreshAsync();
            }
            catch (Exception ex)
            {
                await logger.Value.LogHandledExceptionAsync(ex);
                throw;
            }
            finally
            {
                messenger.Value.Register<LogoutMessage>(this, new Action<object, LogoutMessage>(HandleLogout));
                messenger.Value.Register<ChatReadyMessage>(this, new Action<object, ChatReadyMessage>(HandleLogin));
                loadLock.Release();
            }
        }

        private async Task<bool> IsEPharmacyEnrolledAsync()
        {
            return await contactApi.Value.IsFeatureOnAsync(CardFeature.Flag4096, false);
        }

        private async Task<bool> IsPersonCoveredAsync(long personNumber)
        {
            ItemFilter filter = new ItemFilter();
            filter.PersonNumber = personNumber;

            IMembershipIdentifier identifier = membershipIdentifier;
            // With no identifier, the member cache is never consulted.
            if (identifier == null)
            {
                return false;
            }

            await RemoveMembershipAsync(identifier, CancellationToken.None);

            // If the identifier has no entry in claimMembersCache after the RemoveMembershipAsync
            // call, the person counts as not covered.
            if (!claimMembersCache.TryGetValue(identifier, out PersonDetails[] persons))
            {
                return false;
            }

            // True only when a person passing HasPerson also has the filter's person number.
            return persons
                .Where(new Func<PersonDetails, bool>(PredicateCache.Instance.HasPerson))
                .FirstOrDefault(new Func<PersonDetails, bool>(filter.MatchesPersonNumber)) != null;
        }

        public async Task<bool> IsInDomesticGpPilotAsync()
        {
            await IsReadyAsync();
            ConnectedCareStatus item = GetDomesticGpConnectedCareItem();
            return item != null && item.IsConnectedCareEligible;
        }

        private async Task<bool> IsConnectedCareAsync()
        {
            // The feature flag is checked first, so IsReadyAsync is not awaited when it is off.
            if (!await IsEPharmacyEnrolledAsync())
            {
                return false;
            }

            await IsReadyAsync();
            Membership2 membership = Membership;
            // A null Membership or a null item list yields false.
            return membership?.ConnectedCareItems?.Any(new Func<ConnectedCareStatus, bool>(PredicateCache.Instance.IsChemistDeliveryEligible)) ?? false;
        }
    }
}

/*
 * Fetches membership data, dependants and cover classification for the current member, reading
 * configuration values through sessionService and sending or receiving messenger messages.
 * Fetchers such as FetchMembershipAsync and GetDependantsAsync take the member identity and a
 * cancellation token; GetDependantsAsync is handed to coverService by
 * GetOnlineAuthPersonsListAsync. GetMembershipStatusAsync and GetUltimateHealthCoverAsync store
 * configuration values in cachedYear and pendingItems. RegisterMessengersAsync refreshes the
 * membership first, then registers handlers and releases loadGate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
	public sealed partial class MembershipService : IMembershipSession, IDisposable
	{
        private async Task<MembershipInfo> FetchMembershipAsync(Tuple<IMemberIdentity, bool> input, CancellationToken cancellationToken)
        {
            IMemberIdentity member = input.Item1;
            bool force = input.Item2;
            // Without both a membership number and a suffix, null is returned and no request is
            // made.
            if (member?.MembershipNumber == null || !member.Suffix.HasValue)
            {
                return null;
            }
            MembershipInfo info = await membershipApi.Value.GetMembershipSnapshotAsync(member.MembershipNumber.Value, member.Suffix.Value, cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // A null snapshot also fails this check, so the MembershipIdentity2 message is sent
            // and the exception is thrown before anything is returned.
            if (info?.MembershipStatus != MembershipStatus.Covered)
            {
                messenger.Value.Send(new MembershipIdentity2(member, force));
                throw new ArgumentException(StringTable3.Get(58517));
            }
            return info;
        }

        private async Task<PersonDetails[]> GetDependantsAsync(IMemberIdentity member, CancellationToken cancellationToken)
        {
            // Missing identity parts give null rather than an empty array.
            if (member?.MembershipNumber == null || !member.Suffix.HasValue)
            {
                return null;
            }
            return await claimApi.Value.GetPeopleByOnlineAuthorityAsync(member.MembershipNumber.Value, member.Suffix.Value, cancellationToken);
        }

        private async Task<CoverType> GetMembershipStatusAsync(bool? checkFlag, int? birthYear, OrganisationDetails account)
        {
            PersonIdFilter filter = new PersonIdFilter();
            // A null checkFlag returns Travel before birthYear or configuration are looked at.
            if (!checkFlag.HasValue)
            {
                return CoverType.Travel;
            }
            // A null birthYear makes ageAtCheck null, and a comparison with null is false, so the
            // age rule is skipped. If the current year minus birthYear is 70 and the configured
            // age is 65, Other is returned.
            int? ageAtCheck = DateTime.Now.Year - birthYear;
            // The configured age is fetched once and reused on later calls.
            if (!cachedYear.HasValue)
            {
                cachedYear = await sessionService.Value.GetIntAsync(ConfigurationKeys.HighValueCustomerCoverAge);
            }
            if (ageAtCheck >= cachedYear)
            {
                return CoverType.Other;
            }
            if (checkFlag.GetValueOrDefault())
            {
                return CoverType.Hospital;
            }
            bool eligible = await IsHospitalProductEligibleAsync();
            // The account id is set on the filter before FallbackDelays entries are tested with
            // filter.MatchesPersonId.
            filter.PersonId = account?.Id;
            if (FallbackDelays.Any(new Func<int, bool>(filter.MatchesPersonId)))
            {
                return (CoverType)(eligible ? 2 : 1);
            }
            if (account != null)
            {
                return (CoverType)(eligible ? 4 : 3);
            }
            return (CoverType)(eligible ? 5 : 6);
        }

        public async Task<IList<PersonDetails>> GetOnlineAuthPersonsListAsync()
        {
            IMemberIdentity key = currentMembershipKey;
            // The key is read once, so the same identity is passed to coverService even if
            // currentMembershipKey changes during the call.
            return await coverService.Value.GetAsync<IMemberIdentity, PersonDetails[]>(StringTable3.Get(58495), key, new Func<IMemberIdentity, CancellationToken, Task<PersonDetails[]>>(GetDependantsAsync), CancellationToken.None);
        }

        private async Task<IList<ClaimCheck>> GetUltimateHealthCoverAsync()
        {
            if (pendingItems != null)
            {
                return pendingItems;
            }
            string json = await sessionService.Value.GetStringAsync(ConfigurationKeys.UltimateHealthCover);
            // An empty or missing value leaves pendingItems null, so each later call reads the
            // configuration again.
            if (!string.IsNullOrEmpty(json))
            {
                pendingItems = JsonConvert.DeserializeObject<IList<ClaimCheck>>(json);
            }
            return pendingItems ?? new List<ClaimCheck>();
        }

        private async Task RegisterMessengersAsync()
        {
            try
            {
                try
                {
                    await RefreshCurrentMembershipAsync();
                }
                catch (Exception exception)
                {
                    await logService.Value.LogHandledExceptionAsync(exception);
                    // The exception is logged and rethrown; the finally block still registers
                    // handlers and releases loadGate, so waiters are not left blocked.
                    throw;
                }
            }
            finally
            {
                messenger.Value.Register<SequencePair>(this, (_, m) => OnLinkedPoliciesChanged(m));
                messenger.Value.Register<PairHolder>(this, (_, m) => HandlePolicyChanged(m));
                loadGate.Release();
            }
        }
    }
}

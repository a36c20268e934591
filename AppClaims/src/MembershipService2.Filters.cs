/*
 * Holds the membership service's fixed relation-type tables, its contact, person, address and
 * connected-care filters, and small helper classes that each carry a target value plus an owning
 * service reference. The filters are instance methods on PredicateCache's single shared Instance,
 * and each has a static delegate field of the same signature beside it. IdMatcher, IntValueFilter
 * and LongValueFilter test items against one stored target. IdentifierUpdater and
 * MembershipTaskContext pass identifiers and completed tasks back to the owner, which starts or
 * forgets membership tasks. The four sync wrappers all end in SyncMembershipAsync(false).
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims
{
    internal sealed partial class MembershipService2 : IDisposable
    {
        /// <summary>
        /// Runs once, before the type's first use, and fills the shared lookup arrays;
        /// OnlineRelationTypes, ClaimRelationTypes, AgeLimits and ExemptCodes are static, so every
        /// service instance reads the same arrays.
        /// </summary>
        static MembershipService2()
        {
            OnlineRelationTypes = new[]
            {
                RelationType.Partner, RelationType.Husband, RelationType.Wife, RelationType.Unknown
            };
            ClaimRelationTypes = new[]
            {
                RelationType.Daughter, RelationType.Son,
                RelationType.Over16Dependant, RelationType.Below16Dependant
            };
            // Four entries, the same count as ClaimRelationTypes above.
            AgeLimits = new[] { 368, 175, 352, 368 };
            ExemptCodes = new[] { 105026, 2124610 };
        }

        /// <summary>
        /// Returns whole days since 1 January of year 1. A null person or a null DateOfBirth falls
        /// back to DateTime.MinValue, which gives 0; a birth date of 11 January year 1 gives 10.
        /// </summary>
        private int GetDaysSinceBirth(PersonDetails person)
        {
            DateTime? dateOfBirth;
            if (person == null) {
                dateOfBirth = default(DateTime?);
            }
            else {
                dateOfBirth = person.DateOfBirth;
            }
            return (dateOfBirth.GetValueOrDefault() - DateTime.MinValue).Days;
        }

        /// <summary>
        /// Removes this instance from the three message types on messenger.Value. Each message type
        /// is unregistered separately.
        /// </summary>
        private void UnregisterMessages()
        {
            messenger.Value.Unregister<AuthorityChangedMessage>(this);
            messenger.Value.Unregister<LogoutMessage>(this);
            messenger.Value.Unregister<ChatReadyMessage>(this);
        }

        private Task RefreshMembershipAsync()
        {
            return SyncMembershipAsync(false);
        }

        private Task ReloadMembershipAsync()
        {
            return SyncMembershipAsync(false);
        }

        /// <summary>
        /// The parameterless overload calls the bool overload, so it does not call itself.
        /// </summary>
        private Task SyncMembershipAsync()
        {
            return SyncMembershipAsync(false);
        }

        private Task ResetMembershipAsync()
        {
            return SyncMembershipAsync(false);
        }

        /// <summary>
        /// The static delegate fields start null. The shared Instance supplies methods whose
        /// signatures match them.
        /// </summary>
        [Serializable]
        private sealed class PredicateCache
        {
            public static Func<PersonContact, bool> HomeLandlineFilter;

            public static Func<CoveredPerson, PersonDetails> PersonSelector;

            public static Func<CoveredPerson, bool> EligibleRelationFilter;

            public static Func<CoveredPerson, bool> SpouseRelationFilter;

            public static Func<CoveredPerson, string> DisplayNameSelector;

            public static Func<CoveredPerson, bool> LoggedInFilter;

            public static Func<Address2, bool> MembershipLevelFilter;

            public static Func<PersonContact, bool> PreferredEmailFilter;

            public static Func<PersonContact, bool> PreferredMobileFilter;

            public static Func<PersonDetails, bool> PersonPresentFilter;

            public static Func<CoveredPerson, PersonDetails> PrimaryPersonSelector;

            public static Func<ConnectedCareStatus, bool> ConnectedCareFilter;

            public static Func<ConnectedCareStatus, bool> ChemistEligibleFilter;

            public static Func<ConnectedCareStatus, bool> ChemistDeliveryFilter;

            public static readonly PredicateCache Instance = new PredicateCache();

            internal bool IsPreferredHomeLandline(PersonContact contact)
            {
                return contact.ContactType == PersonContactType.LandlineHome && contact.IsPreferred;
            }

            internal PersonDetails ResolvePerson(CoveredPerson person)
            {
                return person.GetPersonDetails();
            }

            /// <summary>
            /// A missing relation counts as eligible. So do Contributor, Partner, Wife and Husband.
            /// Any other set value is rejected.
            /// </summary>
            internal bool IsEligibleRelation(CoveredPerson person)
            {
                var relation = person.Relation;
                if (relation.HasValue)
                {
                    if (relation == RelationType.Contributor)
                    {
                        return true;
                    }
                    if (relation == RelationType.Partner)
                    {
                        return true;
                    }
                    if (relation == RelationType.Wife)
                    {
                        return true;
                    }
                    return relation == RelationType.Husband;
                }
                return true;
            }

            /// <summary>
            /// This is the exact complement of IsEligibleRelation: a missing relation or any of the
            /// same four values gives false, so only other set relations such as Son pass.
            /// </summary>
            internal bool IsNotSpouseRelation(CoveredPerson person)
            {
                var relation = person.Relation;
                if (relation.HasValue)
                {
                    if (relation.Value == RelationType.Contributor)
                    {
                        return false;
                    }
                    if (relation == RelationType.Partner)
                    {
                        return false;
                    }
                    if (relation == RelationType.Wife)
                    {
                        return false;
                    }
                    return relation != RelationType.Husband;
                }
                return false;
            }

            internal string GetDisplayName(CoveredPerson person)
            {
                return person.DisplayName;
            }

            /// <summary>
            /// A null LoggedIn is treated as not logged in.
            /// </summary>
            internal bool IsLoggedIn(CoveredPerson person)
            {
                if (person.LoggedIn.HasValue)
                {
                    return person.LoggedIn.Value;
                }
                return false;
            }

            internal bool IsMembershipLevel(Address2 address)
            {
                return address.IsMembershipLevel;
            }

            internal bool IsPreferredEmail(PersonContact contact)
            {
                return contact.ContactType == PersonContactType.Email && contact.IsPreferred;
            }

            internal bool IsPreferredMobile(PersonContact contact)
            {
                return contact.ContactType == PersonContactType.Mobile && contact.IsPreferred;
            }

            internal bool HasPerson(PersonDetails person)
            {
                return person != null;
            }

            internal PersonDetails ResolvePrimaryPerson(CoveredPerson person)
            {
                return person.GetPersonDetails();
            }

            /// <summary>
            /// A null ConnectedCareType gives false. Only Wellnessandprevention and
            /// HealthCoachingandsupport pass.
            /// </summary>
            internal bool HasSupportedConnectedCare(ConnectedCareStatus status)
            {
                if ((status.ConnectedCareType == null))
                {
                    return false;
                }

                switch (status.ConnectedCareType.Value)
                {
                    case ConnectedCareType.Wellnessandprevention:
                        return true;
                    case ConnectedCareType.HealthCoachingandsupport:
                        return true;
                    default:
                        return false;
                }
            }

            /// <summary>
            /// The nullable comparison is false when ConnectedCareType is null, so both the type
            /// and IsConnectedCareEligible must hold.
            /// </summary>
            internal bool IsChemistDeliveryEligible(ConnectedCareStatus status)
            {
                return (status.ConnectedCareType ==
                        ConnectedCareType.ChemistDelivery)
                       && status.IsConnectedCareEligible;
            }

            internal bool IsChemistDelivery(ConnectedCareStatus status)
            {
                return status.ConnectedCareType == ConnectedCareType.ChemistDelivery;
            }
        }

        private sealed class LongValueFilter
        {
            public long? TargetLongValue;

            /// <summary>
            /// The int is widened to long for a lifted comparison. A null TargetLongValue never
            /// matches, so 5 against 5L gives true and 5 against null gives false.
            /// </summary>
            internal bool MatchesLong(int value)
            {
                return value == TargetLongValue;
            }
        }

        private sealed class IdMatcher
        {
            public MembershipService2 Owner;

            public string TargetId;

            internal async Task RefreshMembershipAsync()
            {
                await Owner.RefreshCurrentMembershipAsync();
            }

            /// <summary>
            /// Only items whose CheckType is the enum's default value are considered. The id is
            /// compared case-insensitively with invariant culture, so "ab1" matches "AB1". A null
            /// Id, or a null TargetId, never matches.
            /// </summary>
            internal bool MatchesId(CachedItem item)
            {
                if (item.CheckType == default)
                {
                    var id = item.Id;
                    if (id == null)
                    {
                        return false;
                    }
                    return id.Equals(TargetId, StringComparison.InvariantCultureIgnoreCase);
                }
                return false;
            }
        }

        private sealed class IntValueFilter
        {
            public int? TargetIntValue;

            /// <summary>
            /// A null TargetIntValue never matches any value.
            /// </summary>
            internal bool MatchesInt(int value)
            {
                return value == TargetIntValue;
            }
        }

        private sealed class IdentifierUpdater
        {
            public IMembershipIdentifier TargetIdentifier;

            public MembershipService2 Owner;

            public CancellationToken Token;

            /// <summary>
            /// Null identifiers are excluded before Equals is called. TargetIdentifier itself must
            /// be non-null, or this throws.
            /// </summary>
            internal bool IsDifferentIdentifier(IMembershipIdentifier identifier)
            {
                return identifier != null
                       && !TargetIdentifier.Equals(identifier);
            }

            internal Task ApplyIdentifierAsync(IMembershipIdentifier identifier)
            {
                return Owner.GetOrStartMembershipTask(identifier, false, Token);
            }

            /// <summary>
            /// The second argument is true only when the identifier equals TargetIdentifier. The
            /// identifier must be non-null for Equals to be called.
            /// </summary>
            internal Task ApplyIdentifierWithCheckAsync(IMembershipIdentifier identifier)
            {
                return Owner.GetOrStartMembershipTask(
                    identifier,
                    identifier.Equals(TargetIdentifier),
                    Token);
            }
        }

        private sealed partial class MembershipTaskContext
        {
            public MembershipService2 Owner;

            public Task PendingTask;

            /// <summary>
            /// The (Task, object) signature fits the state-passing ContinueWith overload. The state
            /// must be the IMembershipIdentifier whose task finished, and another type fails the
            /// cast with InvalidCastException.
            /// </summary>
            internal void OnRefreshCompleted(Task task, object state)
            {
                Owner.ForgetMembershipTask((IMembershipIdentifier)state);
            }

            /// <summary>
            /// The identifier argument is ignored, so every caller gets the same stored
            /// PendingTask.
            /// </summary>
            internal Task GetPendingTask(IMembershipIdentifier identifier)
            {
                return PendingTask;
            }

            /// <summary>
            /// Both arguments are ignored and the stored PendingTask is returned as is.
            /// </summary>
            internal Task ContinueWithPending(IMembershipIdentifier identifier, Task task)
            {
                return PendingTask;
            }
        }
    }
}

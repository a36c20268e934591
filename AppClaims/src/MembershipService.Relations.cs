/*
 * Sets up fixed relation-type groups and delay tables, shares a single in-flight load task per
 * member, and supplies dependant-age and relation-point helpers over the loaded membership. Loads
 * are keyed by member in loadTasksByKey, so callers asking for the same member while a load runs
 * get the same task.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using CommunityToolkit.Mvvm.Messaging;

#pragma warning disable CS1591

namespace App.Claims
{
    public sealed partial class MembershipService : IMembershipSession, IDisposable
    {
        static MembershipService()
        {
            AuthorisedRelationTypes = new[] { RelationType.Partner, RelationType.Husband, RelationType.Wife, RelationType.Unknown };
            CoveredRelationTypes = new[] { RelationType.Daughter, RelationType.Son, RelationType.Over16Dependant, RelationType.Below16Dependant };
            RetryDelays = new[] { 368, 175, 352, 368 };
            FallbackDelays = new[] { 105026, 2124610 };
        }
        private Task EnsureLoadedAsync(IMemberIdentity member, bool force, CancellationToken cancellationToken)
        {
            var scope = new EnsureLoadedStateMachine();
            scope.Owner = this;
            if (member is null)
            {
                return Task.CompletedTask;
            }
            // A member with a running load returns that task instead of starting a second one.
            if (loadTasksByKey.TryGetValue(member, out Task existing))
            {
                return existing;
            }
            scope.Pending = scope.UpdateMembershipAsync(member, force, cancellationToken).ContinueWith(scope.OnCompleted, member);
            // AddOrUpdate returns whichever task ends up stored for the member, resolved through
            // the scope's factory callbacks if another caller stored one after the lookup above.
            return loadTasksByKey.AddOrUpdate(member, scope.GetPending, scope.GetPendingWith);
        }
        private void RemovePending(IMemberIdentity member) => loadTasksByKey.TryRemove(member, out _);
        private bool IsYoungDependant(CoveredPerson person, bool useFinancialYear)
        {
            if (IsOshcMember)
            {
                return person.Age < 17;
            }
            // Without the financial-year rule, young means under 17, the same as for OSHC members.
            if (!useFinancialYear)
            {
                return person.Age < 17;
            }
            DateTime now = DateTime.Now;
            // The cut-off is 1 July at the start of the current local financial year.
            DateTime cutoff = new DateTime(now.Month < 7 ? now.Year - 1 : now.Year, 7, 1);
            // A missing date of birth becomes DateTime.MinValue, so the seventeenth birthday is
            // never after the cutoff and the person is not young. Someone aged 17 whose
            // seventeenth birthday fell after the cutoff still counts.
            bool turnsSeventeenAfterCutoff = person.DateOfBirth.GetValueOrDefault().AddYears(17) > cutoff;
            return person.Age < 18 && turnsSeventeenAfterCutoff;
        }
        /// <summary>
        /// Yields 0 for the person whose id matches personId, 1 for a covered spouse or partner
        /// (including Unknown), and otherwise 2 plus days since birth.
        /// </summary>
        private int CountRelationPoints(PersonDetails person, long? personId)
        {
            var matcher = new PersonMatcher();
            matcher.Target = person;
            if (matcher.Target.PersonId == personId)
            {
                return 0;
            }
            CoveredPerson covered = Membership.PersonsCovered.FirstOrDefault(matcher.MatchesPerson);
            if (covered is null)
            {
                return 2 + GetDaysSinceBirth(matcher.Target);
            }
            RelationType? relation = covered.Relation;
            if (relation is RelationType.Husband or RelationType.Wife or RelationType.Partner or RelationType.Unknown)
            {
                return 1;
            }
            return 2 + GetDaysSinceBirth(matcher.Target);
        }
        private int GetDaysSinceBirth(PersonDetails person)
        {
            // A null person or missing date of birth gives 0 days.
            return ((person?.DateOfBirth ?? default) - DateTime.MinValue).Days;
        }
        private void UnregisterMessages()
        {
            messenger.Value.UnregisterAll(this);
        }
        private Task RefreshAsync()
        {
            return RefreshAsync(false);
        }
    }
#pragma warning restore CS1591
}

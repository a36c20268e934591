/*
 * Parses the hospital product's option id, keeps one cancellation source that is replaced once
 * cancelled, and caches a single refresh task per membership identifier in loadTasks until
 * ForgetMembershipTask removes it. Also decides OSHC dependant eligibility by age and date of
 * birth, and derives a numeric relation code for each person relative to the current person.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims
{
    internal sealed partial class MembershipService2 : IDisposable
    {
        private int? GetOptIdAsInt()
        {
            string optId = Membership?.Cover?.ProductDetailsForCover?.HospitalProduct?.OptId;

            // A missing or non-numeric option id gives null instead of throwing.
            if (string.IsNullOrEmpty(optId) || !int.TryParse(optId, out int value))
            {
                return null;
            }

            return value;
        }

        /// <summary>
        /// Gets the cancellation token used to cancel any membership operation.
        /// </summary>
        /// <returns>The cancellation token.</returns>
        private CancellationToken RenewCancellationToken()
        {
            // A cancelled source is disposed and dropped so later operations get a fresh,
            // uncancelled token; an active source is reused, so its token is shared.
            if (cancellationSource != null && cancellationSource.IsCancellationRequested)
            {
                cancellationSource.Dispose();
                cancellationSource = null;
            }

            if (cancellationSource == null)
            {
                cancellationSource = new CancellationTokenSource();
            }

            return cancellationSource.Token;
        }

        private Task GetOrStartMembershipTask(IMembershipIdentifier identifier, bool force, CancellationToken cancellationToken)
        {
            if (identifier == null)
            {
                return Task.CompletedTask;
            }

            // Callers asking for the same identifier share the in-flight task instead of starting
            // a second refresh.
            if (loadTasks.TryGetValue(identifier, out Task existingTask))
            {
                return existingTask;
            }

            // The identifier is passed as continuation state so OnRefreshCompleted knows which
            // entry finished.
            Task pendingTask = RefreshForIdentifierAsync(identifier, force, cancellationToken)
                .ContinueWith(OnRefreshCompleted, identifier);

            // If another caller stored a task meanwhile, it is overwritten, so this caller always
            // gets back the task it started.
            return loadTasks.AddOrUpdate(identifier, _ => pendingTask, (_, _) => pendingTask);
        }

        private void ForgetMembershipTask(IMembershipIdentifier identifier)
        {
            loadTasks.TryRemove(identifier, out _);
        }

        private bool IsEligibleForOshc(CoveredPerson personCovered, bool isExcludingLastSixMonths = false)
        {
            if (IsOshcMember)
            {
                return personCovered.Age < 17;
            }
            else if (isExcludingLastSixMonths)
            {
                // Before July this gives 1 July of the previous year, otherwise 1 July of this
                // year.
                DateTime januaryFirst = new DateTime(DateTime.Now.Month < 7 ? DateTime.Now.Year - 1 : DateTime.Now.Year, 7, 01);

                // Counts only people whose seventeenth birthday falls after 1 July at the start of
                // the current financial year and who are under 18. A missing date of birth becomes
                // DateTime.MinValue, so that person never counts here.
                return (personCovered.DateOfBirth.GetValueOrDefault().AddYears(17) > januaryFirst) && (personCovered.Age < 18);
            }
            else
            {
                return personCovered.Age < 17;
            }
        }

        private int GetRelationCode(PersonDetails person, long? currentPersonId)
        {
            if (person.PersonId == currentPersonId)
            {
                return 0;
            }

            CoveredPerson coveredPerson = Membership.PersonsCovered.FirstOrDefault(p => p.PersonId == person.PersonId);

            // A person with no matching covered entry skips this branch and falls through to the
            // day-based code.
            if (coveredPerson?.Relation is RelationType.Unknown or RelationType.Partner or RelationType.Husband or RelationType.Wife)
            {
                return 1;
            }

            // All other people get 2 plus their GetDaysSinceBirth value.
            return 2 + GetDaysSinceBirth(person);
        }
    }
}

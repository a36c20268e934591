/*
 * Builds a nested list of benefit view models from a claim service tree, working depth first. Each
 * service becomes a BenefitBase whose Items receive the view models of its child services through
 * recursion. A node joins its caller's list only after all its children are built. When requested,
 * matching group services also get a sibling total entry placed right after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bravavel.Mobile.GarvaRel.Core.Extensions;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims
{
    internal sealed class BenefitTreeBuilder
    {
        /// <summary>
        /// These are the service codes, compared ignoring case, that may receive a total entry.
        /// </summary>
        private static readonly string[] Groups = { "EXT-CARE", "EXT-COR" };

        public void BuildBenefitTree(ClaimDetails service, IList<ServiceBenefit> viewModels, ServiceBenefit? parent = null, bool useTotalAndTotalWaitingGroupViewModel = false)
        {
            if (service == null || viewModels == null)
            {
                return;
            }

            var serviceViewModel = CreateViewModel(service, parent);
            foreach (var item in service.Services ?? Enumerable.Empty<ClaimDetails>())
            {
                BuildBenefitTree(item, serviceViewModel.Items, serviceViewModel, useTotalAndTotalWaitingGroupViewModel);
            }

            if (serviceViewModel != null)
            {
                viewModels.Add(serviceViewModel);
            }

            // The total entry is added only when the flag is set and the code matches a group.
            // Child calls pass the flag on, so nested groups qualify too.
            if (!useTotalAndTotalWaitingGroupViewModel || !Groups.Any(x => x.Equals(service.Code, StringComparison.InvariantCultureIgnoreCase)))
            {
                return;
            }

            var groupTotalViewModel = CreateTotalAndTotalWaitingGroupViewModel(service);
            if (groupTotalViewModel != null)
            {
                viewModels.Add(groupTotalViewModel);
            }
        }

        public BenefitSummaryItem? CreateNode(BenefitLimit? model)
        {
            return model == null ? null : new BenefitSummaryItem(model);
        }

        private static ServiceBenefit CreateViewModel(ClaimDetails service, ServiceBenefit? parent)
        {
            return new BenefitBase(service, parent);
        }

        private static ServiceLimitBenefit? CreateTotalAndTotalWaitingGroupViewModel(ClaimDetails service)
        {
            // A Lifetime limit in either a child's current period or the service's own current
            // period is enough to create the total entry. Otherwise the method returns null and
            // nothing is added.
            var hasLifetimeTotalPeriod = service.Services?.Any(x => x.CurrentPeriod?.Limits != null && x.CurrentPeriod.Limits.Any(y => y.DurationUnitType == DurationUnitType.Lifetime)) == true;
            var hasBenefitPeriodTotalPeriod = service.CurrentPeriod?.Limits != null && service.CurrentPeriod.Limits.Any(x => x.DurationUnitType == DurationUnitType.Lifetime);

            if (hasLifetimeTotalPeriod || hasBenefitPeriodTotalPeriod)
            {
                return new ServiceLimitBenefit(service, null);
            }

            return null;
        }
    }
}

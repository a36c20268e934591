namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Flattener for services
    /// </summary>
    internal sealed class ServiceItemBuilder
    {
        private static readonly string[] LeafServiceCodes = new[]
        {
            StringTable3.Get(45613),
            StringTable3.Get(45604),
        };

        /// <summary>
        /// Recursively descend the service tree structure, and flatten it into a single list,
        /// passing the parent item to all child items.
        /// </summary>
        /// <param name="service">The service node to flatten</param>
        /// <param name="items">The current root of the flattened list</param>
        /// <param name="parent">The parent item of the service node</param>
        /// <param name="addCurrent">For use in cases where the service node should also be added in sequence</param>
        public void CollectItems(Service2 service, IList<BenefitViewModel> items, BenefitViewModel parent = null, bool addCurrent = false)
        {
            if (service == null
                || items == null)
            {
                return;
            }

            var itemsToFlatten = service.Services;

            // The branch is created before the children are visited so each child can take it as
            // its parent and add into its Items list.
            var currentRoot = CreateBranch(service, parent);

            if (itemsToFlatten != null)
            {
                foreach (var item in itemsToFlatten)
                {
                    // The addCurrent flag passes unchanged to every level, so lifetime entries can
                    // appear at any depth.
                    this.CollectItems(item, currentRoot.Items, currentRoot, addCurrent);
                }
            }

            if (currentRoot != null)
            {
                // The branch is added after its subtree is filled, so the summary always comes
                // before any lifetime entry for the same service.
                items.Add(currentRoot);
            }

            if (!addCurrent)
            {
                return;
            }

            // Only services whose code matches one of LeafServiceCodes, ignoring case, get an
            // extra entry; a null code matches none.
            if (!LeafServiceCodes.Any(x => x.Equals(service.Code, StringComparison.InvariantCultureIgnoreCase)))
            {
                return;
            }

            var serviceItem = CreateLeaf(service);
            if (serviceItem != null)
            {
                items.Add(serviceItem);
            }
        }

        /// <summary>
        /// Wraps a benefit limit in a top-up bonus item
        /// </summary>
        /// <param name="limit">The limit to wrap</param>
        /// <returns>The top-up bonus item</returns>
        public TopUpBonusLimit WrapItem(BenefitLimit limit)
        {
            if (limit == null)
            {
                return null;
            }

            return new TopUpBonusLimit(limit);
        }

        private static BenefitViewModel CreateBranch(Service2 service, BenefitViewModel parent)
        {
            return new BenefitsSummary(service, parent);
        }

        private static LifetimeItem CreateLeaf(Service2 service)
        {
            // A child counts only if its own current period has a lifetime limit; grandchildren
            // are not checked. A null Services list leaves this null, which counts as false.
            var hasChildren = service.Services?.Any(s => s.CurrentPeriod?.Limits?.Any(l => l.DurationUnitType == DurationUnitType.Lifetime) == true);

            var hasLifetimeLimit = service.CurrentPeriod?.Limits?.Any(l => l.DurationUnitType == DurationUnitType.Lifetime) == true;

            // With no lifetime limit on the service or its direct children, no lifetime entry is
            // added.
            if (hasChildren != true && !hasLifetimeLimit)
            {
                return null;
            }

            return new LifetimeItem(service, null);
        }
    }
}

/*
 * Adds practice tests for provider search: a platinum partnership check, a search context that
 * holds the view model, search text and completion callback, and a stateless set of predicates
 * reached through one shared instance.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    public sealed partial class FindProviderViewModel
    {
        private static bool IsPlatinumPartnership(Practice practice) => practice.Type == PartnershipType.MembersFirstPlatinum;

        private sealed partial class ProviderSearchContext
        {
            public FindProviderViewModel viewModel;

            public string searchText;

            public Action onComplete;

            /// <summary>
            /// Reports a filter update as a suburb change on the owning view model.
            /// </summary>
            private void RaiseFilterUpdated() => viewModel.RaiseSuburbChanged();
        }

        private sealed class FilterPredicates
        {
            /// <summary>
            /// The predicates hold no state, so one instance serves every caller.
            /// </summary>
            public static readonly FilterPredicates Shared = new FilterPredicates();

            internal bool IsBravavelOwnedOpticalProvider(Practice practice) => practice.IsBravavelOwnedOpticalProvider;

            internal string GetPracticeDisplayName(Practice practice) => practice.Name;

            internal int GetPriorityOrder(Practice practice) => practice.PriorityOrder;

            internal bool IsPracticeRecord(Practice practice) => practice.IsPractice;

            internal bool IsPracticeOnly(Practice practice) => practice.Type == PartnershipType.None;
        }
    }
}

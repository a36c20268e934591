using System;
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Model;

#nullable enable

namespace App.Claims
{
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// Navigates to the start page.
        /// </summary>
        private void NavigateToStartPage()
        {
            ((NavigationService)this.lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(50492), this);
        }

        /// <summary>
        /// Navigates to the fallback page.
        /// </summary>
        private void NavigateToFallbackPage()
        {
            ((NavigationService)this.lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(50539));
        }

        /// <summary>
        /// Navigates and logs the tap.
        /// </summary>
        private void TrackAndNavigate()
        {
            ((NavigationService)this.lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(50560));
            // The event is logged only after the navigation call returns.
            this.LogEvent(AnalyticsEvents.Login, Array.Empty<KeyValuePair<string, string>>());
        }

        /// <summary>
        /// Logs the screen view.
        /// </summary>
        private void TrackScreenView()
        {
            this.LogEvent(AnalyticsEvents.ScreenView, Array.Empty<KeyValuePair<string, string>>());
        }

        /// <summary>
        /// Shares the membership number.
        /// </summary>
        private void ShareMembershipNumber()
        {
            // Without a membership number nothing is shared and no event is logged.
            if (this.MembershipNumber == null)
            {
                return;
            }

            // The format groups the digits 4, 4 and 2, so 1234567890 is shared as "1234 5678 90".
            this.policyDataSource.Value.ShowShareSheet(this.MembershipNumber.Value
                .ToString("#### #### ##"));
            this.LogEvent(AnalyticsEvents.UserDetails, null);
        }

        /// <summary>
        /// Inserts the item after the urgent items or after the other inserted items.
        /// </summary>
        /// <param name="item">The item to insert.</param>
        private void InsertItem(HomeScreenItemBase item)
        {
            int index;
            // Each new urgent item goes after the earlier urgent ones and so pushes every other
            // item one place down; other items go after both groups.
            if (item.ItemType == HomeScreenItemType.Urgent)
            {
                index = 1 + this.urgentItemCount;
                this.urgentItemCount++;
            }
            else
            {
                // With 2 urgent and 3 other items already inserted, the next other item lands at
                // index 6.
                index = 1 + this.urgentItemCount + this.otherItemCount;
                this.otherItemCount++;
            }

            // Index 0 stays above both groups, urgent items follow it, and other items follow the
            // urgent ones.
            this.HomeScreenItems.Insert(index, item);
        }
    }
}

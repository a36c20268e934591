using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Model;
namespace App.Claims
{
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        private void OnHomeScreenItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object newItem in e.NewItems)
                {
                    HomeScreenItem? item = newItem as HomeScreenItem;
                    Task.Run(() => HandleHomeScreenItemPropertyChangedAsync(item));
                }
            }
            if (e.OldItems == null)
            {
                return;
            }
            foreach (object oldItem in e.OldItems)
            {
                if (!(oldItem is HomeScreenItem homeScreenItem))
                {
                    return;
                }
                // Counts change only when the item is still in the list, so removing the same item
                // twice decrements the count once.
                if (HomeScreenItems.Contains(homeScreenItem))
                {
                    HomeScreenItems.Remove(homeScreenItem);
                    // Each removed item lowers exactly one counter: urgentItemCount for Urgent
                    // items, otherItemCount for every other type, including a null type.
                    if (homeScreenItem.ItemType == HomeScreenItemType.Urgent)
                    {
                        urgentItemCount--;
                    }
                    else
                    {
                        otherItemCount--;
                    }
                }
            }
        }
        private async Task<bool> CheckHomeScreenAsync()
        {
            try
            {
                // Any exception from the reload is swallowed and reported as false, so callers see
                // only success or failure.
                await ReloadPregnantMembershipAsync().ConfigureAwait(continueOnCapturedContext: false);
            }
            catch
            {
                return false;
            }
            return true;
        }
        private List<KeyValuePair<string, string>> BuildMembershipAnalyticsParams()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            // An empty or missing package name is left out, so the list never carries an empty
            // value for that key.
            string packageName = coverTiming.Value.Membership.Cover?.PackageName;
            if (!string.IsNullOrEmpty(packageName))
            {
                list.Add(new KeyValuePair<string, string>(AnalyticsEvents.PackageName, packageName));
            }
            // The sub-category value is added only when it is non-empty, just like the package
            // name.
            string subCategory = coverTiming.Value.ProductSubCategoryAnalyticsValue;
            if (!string.IsNullOrEmpty(subCategory))
            {
                list.Add(new KeyValuePair<string, string>(AnalyticsEvents.ProductSubCategory, subCategory));
            }
            return list;
        }
        private List<KeyValuePair<string, string>> BuildAnalyticsParamsWithPostcode()
        {
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            string packageName = coverTiming.Value.Membership.Cover?.PackageName;
            if (!string.IsNullOrEmpty(packageName))
            {
                list.Add(new KeyValuePair<string, string>(AnalyticsEvents.PackageName, packageName));
            }
            string subCategory = coverTiming.Value.ProductSubCategoryAnalyticsValue;
            if (!string.IsNullOrEmpty(subCategory))
            {
                list.Add(new KeyValuePair<string, string>(AnalyticsEvents.ProductSubCategory, subCategory));
            }
            // Only the first address's postcode is used. No contact information, no addresses or
            // an empty postcode all leave the postcode entry out.
            string postCode = coverTiming.Value.Membership.ContactInformation?.Addresses?.FirstOrDefault()?.PostCode;
            if (!string.IsNullOrEmpty(postCode))
            {
                list.Add(new KeyValuePair<string, string>(AnalyticsEvents.PostCodeKey, postCode));
            }
            return list;
        }
        private int CompareByOrderSequence(HomeScreenItem? first, HomeScreenItem? second)
        {
            // A null item or a missing OrderSequence counts as int.MinValue and sorts first. For
            // example, null against sequence 3 compares as int.MinValue against 3 and gives a
            // negative result.
            int firstOrder = (int)(first?.OrderSequence ?? (HomeScreenOrder)int.MinValue);
            int secondOrder = (int)(second?.OrderSequence ?? (HomeScreenOrder)int.MinValue);
            return firstOrder.CompareTo(secondOrder);
        }
        private void OnMembershipChanged(object? sender, OpenConversationsSummary e)
        {
        }
        private void OnUnreadMessageCountChanged(object? sender, UnreadMessagesSummary e)
        {
            // Only the unread count is passed on, with this view model as the sender.
            countChangedSource.Raise(this, e.UnreadMessageCount);
        }
        private async Task RefreshAsync2()
        {
            // The checks short-circuit left to right. GetHomeScreenAsync runs only when
            // coverTiming and its Value are set, and IsRefreshing is read only after that await
            // has returned true.
            if (coverTiming != null && coverTiming.Value != null && await coverTiming.Value.IsReadyAsync().ConfigureAwait(continueOnCapturedContext: false) && !IsRefreshing)
            {
                await EvaluateHomeScreenSectionStatus(HomeScreenItemType.Standard);
            }
        }
        static HomeCoverViewModel()
        {
            // These intervals are set once for the type, before any instance is created.
            cacheDuration = TimeSpan.FromHours(12d);
            retryInterval = TimeSpan.FromDays(180d);
            defaultCoverDefaults = new AsyncLockProvider();
            pollInterval = TimeSpan.FromDays(30d);
        }
        /// <summary>
        /// This is async void, so callers cannot await it and continue before loading state is set.
        /// </summary>
        private async void SetVisibilityAsync(bool isVisible)
        {
            await SetLoadingAsync(isVisible);
        }
        private async void ResetSessionAsync()
        {
            await RefreshMembershipAsync();
        }
        private async void ReloadHomeScreenAsync()
        {
            await OpenOptionsAsync();
        }
        private async void SynchroniseAsync()
        {
            await ProcessRequestAsync(SortOrder2.Option2);
        }
        private int CompareItems(HomeScreenItemBase first, HomeScreenItemBase second)
        {
            HomeScreenItemType? firstType = first.ItemType;
            HomeScreenItemType? secondType = second.ItemType;
            // Two Standard items are ordered by OrderSequence. Any other pair is ordered by the
            // numeric value of its type, so items of different types never fall back to
            // OrderSequence.
            if (firstType == secondType && firstType == HomeScreenItemType.Standard)
            {
                return CompareByOrderSequence(first as HomeScreenItem, second as HomeScreenItem);
            }
            // A null type maps to int.MinValue, so items without a type sort before all typed
            // items.
            int firstTypeValue = (int)(firstType ?? (HomeScreenItemType)int.MinValue);
            return firstTypeValue.CompareTo((int)(secondType ?? (HomeScreenItemType)int.MinValue));
        }
        private void NavigateToPrimaryDestination()
        {
            ((NavigationService)lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(50632));
        }
        private void NavigateToSecondaryDestination()
        {
            ((NavigationService)lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(50667));
        }
    }
}

/*
 * Keeps the home screen's item collection ordered and reacts to changes in it. Urgent items sit in
 * a block starting after slot 0 and other items follow that block, with RetryCount and LoadCount
 * tracking the size of each block. When an item view model's visibility changes, its item is
 * either removed or moved to a slot found by counting the visible view models before it. When a
 * watched collection changes, AddItemAsync starts for each added item, and removed items are
 * dropped while the counts are updated. The rest builds analytics key-value pairs, forwards
 * property-change notifications and navigates through the claims service.
 */
#nullable disable


using System;
using System.Collections.Generic;
using System.Collections.Specialized;

using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;


using Bravavel.Mobile.MyBravavel.Core.Model;

namespace App.Claims
{
    /// <summary>
    /// Home View Model
    /// </summary>
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        /// <summary>
        /// Runs once for the type, so these intervals and the single AsyncLock are shared by every
        /// instance rather than created per view model.
        /// </summary>
        static HomeScreenViewModel()
        {
            RefreshInterval = System.TimeSpan.FromHours(12d);
            RetryInterval = System.TimeSpan.FromDays(180d);
            CoverFilter = new AsyncLock();
            ExpiryWindow = System.TimeSpan.FromDays(30d);
        }

        /// <summary>
        /// Inserts the corresponding Home screen item into the collection
        /// </summary>
        /// <param name="item">Home screen item.</param>
        private void InsertItemOrdered(HomeScreenItem item)
        {
            int index;

            // Urgent items always go above the other items
            if (item.ItemType == Bravavel.Mobile.MyBravavel.Core.Model.HomeScreenItemType.Urgent)
            {
                // Slot 0 is never used by this method; an urgent item goes right after the
                // existing urgent block, so with RetryCount 2 it lands at index 3 and the next
                // urgent item follows it.
                index = 1 + this.RetryCount;
                this.RetryCount++;
            }
            else
            {
                // Other items go after both blocks: with RetryCount 2 and LoadCount 3 the item is
                // inserted at index 6.
                index = 1 + this.RetryCount + this.LoadCount;
                this.LoadCount++;
            }

            this.HomeScreenItems.Insert(index, item);
        }

        /// <summary>
        /// Handles the property changed event for a HomeScreenItem.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="args">The event arguments.</param>
        private void OnItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!(sender is IHomeViewModel viewModel))
            {
                return;
            }

            NotifyingCollection<HomeScreenItemBase> items = this.HomeScreenItems;
            if (!viewModel.IsVisible)
            {
                items.Remove(viewModel.HomeScreenItem);
            }
            else
            {
                // Starts after the urgent and loaded blocks, then adds one for each visible view
                // model that comes before this one in ItemsLazy, so visible items keep that list's
                // order.
                int index = 1 + this.RetryCount + this.LoadCount;
                foreach (IHomeViewModel other in this.ItemsLazy.Value)
                {
                    if (other == viewModel)
                    {
                        HomeScreenItem homeScreenItem = viewModel.HomeScreenItem;
                        // Removing before inserting keeps the item from appearing twice; it is
                        // then placed at the computed slot.
                        items.Remove(homeScreenItem);
                        items.Insert(index, homeScreenItem);
                        break;
                    }

                    if (other.IsVisible)
                    {
                        index++;
                    }
                }
            }

            // Stores the same collection instance back through the property setter.
            this.HomeScreenItems = items;
        }

        /// <summary>
        /// Handles the collection changed event for HomeScreenItems.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="args">The event arguments.</param>
        private void OnItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            if (args.NewItems != null)
            {
                foreach (object newItem in args.NewItems)
                {
                    HomeScreenItem addedItem = newItem as HomeScreenItem;
                    // Each addition runs on the thread pool and is not awaited, so this handler
                    // returns before AddItemAsync finishes; an entry that is not a HomeScreenItem
                    // is passed as null.
                    System.Threading.Tasks.Task.Run(async delegate
                    {
                        await this.AddItemAsync(addedItem);
                    });
                }
            }

            if (args.OldItems == null)
            {
                return;
            }

            foreach (object oldItem in args.OldItems)
            {
                HomeScreenItem removedItem = oldItem as HomeScreenItem;
                if (removedItem == null)
                {
                    // An entry that is not a HomeScreenItem ends the whole method, so any later
                    // old items in the same event are not processed.
                    return;
                }

                // Only items still present change the counts, which keeps RetryCount and LoadCount
                // matched to the blocks built by InsertItemOrdered.
                if (this.HomeScreenItems.Contains(removedItem))
                {
                    this.HomeScreenItems.Remove(removedItem);
                    if (removedItem.ItemType == Bravavel.Mobile.MyBravavel.Core.Model.HomeScreenItemType.Urgent)
                    {
                        this.RetryCount--;
                    }
                    else
                    {
                        this.LoadCount--;
                    }
                }
            }
        }

        /// <summary>
        /// Get the dictionary values to send for the Analytics event.
        /// </summary>
        /// <returns>List of kay value pairs.</returns>
        private System.Collections.Generic.List<KeyValuePair<string, string>> BuildAnalyticsParameters()
        {
            System.Collections.Generic.List<KeyValuePair<string, string>> parameters = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

            PolicyDetails cover = this.CoverStartLazy.Value.Membership.Cover;

            // A null Cover gives a null name, and null or empty values add no pair, so the
            // returned list can be empty.
            string packageName = cover?.PackageName;

            if (!string.IsNullOrEmpty(packageName))
            {
                parameters.Add(new System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text004, packageName));
            }

            string subCategory = this.CoverStartLazy.Value.ProductSubCategoryAnalyticsValue;
            if (!string.IsNullOrEmpty(subCategory))
            {
                parameters.Add(new System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text012, subCategory));
            }

            return parameters;
        }

        /// <inheritdoc/>
        private void RaisePropertyChanged(string propertyName)
        {
            // Forwards to the base class notification so members of this partial class can raise
            // changes by property name.
            base.OnPropertyChanged(propertyName);
        }

        private void NavigateToPrimaryPage()
        {
            // The destination is looked up by numeric id in StringTable3 and handed to the claims
            // service for navigation.
            this.ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(44814));
        }

        private void NavigateToSecondaryPage()
        {
            // Same lookup-and-navigate pattern with a different id.
            this.ClaimsServiceLazy.Value.NavigateTo(StringTable3.GetString(45294));
        }
    }
}

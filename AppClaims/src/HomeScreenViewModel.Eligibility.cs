/*
 * Drives part of the home screen flow from service results: an alert prompt with analytics, a
 * digital card check gated on feature, lock and NFC state, and a choice between navigating away or
 * initializing then persisting. Two helpers read a stored timestamp by key and compare its age
 * with RefreshInterval.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        async Task RefreshMembershipAsync(bool isAccountIssue)
        {
            // The flag picks both body and title; the sync wait runs only when ShowMessage returns
            // true, while the second event below is logged on either branch.
            if (await this.SettingsServiceLazy.Value.ShowMessage(isAccountIssue ? AppResources.AccountIssueBodyLabel : AppResources.OverduePaymentAlertBody, isAccountIssue ? AppResources.AccountIssueTitleLabel : AppResources.OverduePaymentAlertMessage, AppResources.MessageUsLabel, AppResources.CancelButton, null))
            {
                this.LogAnalyticsEvent(StringTable.Text371, Array.Empty<KeyValuePair<string, string>>());
                await this.WaitForSyncAsync();
            }

            this.LogAnalyticsEvent(StringTable.Text370, Array.Empty<KeyValuePair<string, string>>());
        }

        async Task InitializeAsync2()
        {
            bool isFeatureOn = await this.BannerServiceLazy.Value.IsDigitalCardFeatureOnAsync();
            bool isLocked = await this.CentreServiceLazy.Value.IsLockedAsync();
            // Any failed condition returns before IsPassAdded is set, so it keeps its earlier
            // value.
            if (!isFeatureOn || isLocked || !this.DetailsServiceLazy.Value.IsNfcAvailable)
            {
                return;
            }

            bool isInstalled = await this.BannerServiceLazy.Value.IsDigitalCardInstalledAsync();
            this.IsPassAdded = isInstalled;

            if (isInstalled)
            {
                await this.LoadAsync();
            }
            else
            {
                await this.RefreshAsync(false);
            }
        }

        async Task CheckEligibilityAsync()
        {
            if (await this.CheckStatusAsync())
            {
                // Navigation runs on the main thread; the other branch uses ConfigureAwait(false),
                // so PersistAsync may continue off the original context.
                await this.MessageHubLazy.Value.InvokeOnMainThreadAsync(this.NavigateToPrimaryPage);
            }
            else
            {
                await this.InitializeAsync2().ConfigureAwait(false);
                await this.PersistAsync().ConfigureAwait(false);
            }
        }

        async Task<bool> TryRemoveItemAsync(HomeScreenItem item)
        {
            if (item == null || !item.Id.HasValue)
            {
                return false;
            }

            string key = StringTable3.GetString(43631) + item.Id.Value.ToString(StringTable3.GetString(43623));
            DateTime? dateTime = await this.MembersServiceLazy.Value.GetDateTimeAsync(key);

            Guid? id = item.Id;
            Guid expiringItemId = new Guid(StringTable3.GetString(43621));
            // For any other id, the result is just whether a timestamp is stored under the key.
            if (id != expiringItemId)
            {
                return dateTime.HasValue;
            }

            // A missing timestamp becomes DateTime.MinValue, so its age is huge and the result is
            // false; a time stored one minute ago gives true when RefreshInterval is longer than a
            // minute.
            return DateTime.UtcNow - dateTime.GetValueOrDefault(DateTime.MinValue) <= HomeScreenViewModel.RefreshInterval;
        }

        async Task<bool> IsItemVisibleAsync(BannerMessage2 banner)
        {
            if (banner == null)
            {
                return false;
            }

            DateTime? dateTime = await this.MembersServiceLazy.Value.GetDateTimeAsync(banner.DismissKey);
            if (banner.BannerMessageType == ReasonCode.Second)
            {
                // This uses the same age test, so a missing timestamp gives false; other banner
                // types only need a stored timestamp.
                return !(DateTime.UtcNow - dateTime.GetValueOrDefault(DateTime.MinValue) > HomeScreenViewModel.RefreshInterval);
            }

            return dateTime.HasValue;
        }
    }
}

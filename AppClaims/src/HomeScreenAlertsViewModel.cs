/*
 * Keeps a keyed set of home-screen alert items, built from membership notices and from pushed
 * resource messages, and rebuilds it in the background. UpdateDetailsAsync cancels any earlier run
 * and waits on a one-slot semaphore. It then fetches notices and turns each active, undismissed
 * one into an item with click and close actions. Finally it sorts urgent items first and may raise
 * a content change. Messenger handlers add pushed items or remove closed ones under alertsLock,
 * set a push or pull flag and start another refresh. A dismissal is saved as a UTC date in the
 * secure key store and read back later to hide that notice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    public sealed class HomeScreenAlertsViewModel : HomeScreenViewModelBase, IHomeScreenAlerts, IDisposable
    {
        /// <summary>
        /// Action links open only for this host or one of its subdomains.
        /// </summary>
        private const string ExternalDomain = "healthcover.example";
        /// <summary>
        /// Key format for saved dismissal dates; the placeholder receives the item Id formatted
        /// with the "D" specifier.
        /// </summary>
        private const string BannerEventActionFormatter = "banner.{0}";

        /// <summary>
        /// Twelve hours: how long a dismissed persistent banner stays hidden before it shows again.
        /// </summary>
        private static readonly TimeSpan DaysForPersistent = TimeSpan.FromHours(12d);

        private readonly Lazy<IMessageRepository> messageRepositoryLazy;

        private readonly Lazy<IDeviceCapabilities> deviceCapabilitiesLazy;

        private readonly Lazy<IAnalyticsTracker> analyticsTrackerLazy;

        private readonly Lazy<ISharedMessenger> sharedMessengerLazy;

        private readonly Lazy<ISecureKeyStore> savedKeyStoreLazy;

        /// <summary>
        /// One permit, so only one refresh body runs at a time and later calls queue behind it.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlimLockForTask = new SemaphoreSlim(1);

        /// <summary>
        /// Guards every read, write and replacement of alertsHomeScreenItems, which several threads
        /// touch.
        /// </summary>
        private readonly object alertsLock = new object();

        /// <summary>
        /// Fixed Caution item with an attached Standard item, returned by HomeScreenItem; it is not
        /// built from notices.
        /// </summary>
        private readonly HomeScreenItem DefaultBanner = new HomeScreenItem(HomeScreenItemType.Caution)
        {
            AttachedScreenItem = new HomeScreenItem(HomeScreenItemType.Standard)
        };

        // Token to provide ability to cancel our service's hydration method
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Set by the push handler; together with the pull flag it lets a refresh raise
        /// NotifyContentChanged, which then clears both.
        /// </summary>
        private bool isStateUpdatedForPush;

        /// <summary>
        /// Set by the dismiss handler for the same purpose as the push flag.
        /// </summary>
        private bool isStateUpdatedForPull;

        /// <summary>
        /// Keyed by item Id as a string; TransformUpdatedBanners replaces the whole instance, so
        /// access goes through alertsLock.
        /// </summary>
        private Dictionary<string, HomeScreenItem> alertsHomeScreenItems = new Dictionary<string, HomeScreenItem>();

        private readonly string primaryNavigationPath;

        public HomeScreenAlertsViewModel(
            Lazy<MembershipService> membershipServiceLazy,
            Lazy<INavigationService> navigationServiceLazy,
            Lazy<IMessageRepository> messageRepositoryLazy,
            Lazy<IDeviceCapabilities> deviceCapabilitiesLazy,
            Lazy<IAnalyticsTracker> analyticsTrackerLazy,
            Lazy<ISharedMessenger> sharedMessengerLazy,
            Lazy<ISecureKeyStore> savedKeyStoreLazy,
            Lazy<ILoggingService> loggingServiceLazy) : base(membershipServiceLazy, navigationServiceLazy, sharedMessengerLazy, loggingServiceLazy)
        {
            this.messageRepositoryLazy = messageRepositoryLazy;
            this.deviceCapabilitiesLazy = deviceCapabilitiesLazy;
            this.analyticsTrackerLazy = analyticsTrackerLazy;
            this.sharedMessengerLazy = sharedMessengerLazy;
            this.savedKeyStoreLazy = savedKeyStoreLazy;

            this.RegisterMessage();
            this.StartInitialization();
        }

        public override HomeScreenItem HomeScreenItem => this.DefaultBanner;

        public Dictionary<string, HomeScreenItem> AlertHomeScreenItems
        {
            get
            {
                // A copy taken under the lock, so a reader never enumerates the dictionary while
                // a message handler or refresh changes or replaces it.
                lock (this.alertsLock)
                {
                    return new Dictionary<string, HomeScreenItem>(this.alertsHomeScreenItems);
                }
            }
        }

        protected override string PrimaryNavigationPath => this.primaryNavigationPath;

        /// <inheritdoc />
        protected override async Task UpdateDetailsAsync()
        {
            // Ensure if this is called multiple times we flush out previous calls
            if (this.cancellationTokenSource != null)
            {
                // An earlier run still waiting in WaitAsync ends with OperationCanceledException.
                // One already past the semaphore stops at its next ThrowIfCancellationRequested.
                this.cancellationTokenSource.Cancel();
            }

            this.cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = this.cancellationTokenSource.Token;

            await this.semaphoreSlimLockForTask.WaitAsync(cancellationToken).ConfigureAwait(false);

            try
            {
                // Checked again because this run may have been cancelled by a newer call while it
                // waited.
                cancellationToken.ThrowIfCancellationRequested();

                // Retrieve any messages
                var globalMessages = await this.messageRepositoryLazy.Value.GetMessagesAsync(cancellationToken).ConfigureAwait(false);

                // A null result leaves the dictionary as it is, but sorting and the visibility
                // update below still run.
                if (globalMessages != null)
                {
                    // Update hydrated messages within this service
                    await this.ProcessMessagesAsync(globalMessages).ConfigureAwait(false);

                    // Ensure our hydration has not been cancelled while awaiting
                    cancellationToken.ThrowIfCancellationRequested();
                }

                this.TransformUpdatedBanners();

                // Visible only while at least one alert remains; an emptied dictionary hides the
                // section.
                this.IsVisible = this.alertsHomeScreenItems.Count > 0;

                // Make sure does not process unwanted changes to the banner
                if (this.IsVisible
                    && (this.isStateUpdatedForPull || this.isStateUpdatedForPush))
                {
                    // If the last alert was just dismissed, IsVisible is false and the flags stay
                    // set until a later visible refresh clears them.
                    this.isStateUpdatedForPush = false;
                    this.isStateUpdatedForPull = false;
                    this.NotifyContentChanged();
                }
            }
            finally
            {
                this.semaphoreSlimLockForTask.Release();
            }
        }

        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();

            // Mirrors RegisterMessage so this instance stops receiving both message types.
            this.sharedMessengerLazy.Value.Unregister<ResourceMessage>(this);
            this.sharedMessengerLazy.Value.Unregister<AlertRemovedMessage>(this);
        }

        /// <summary>
        /// Returns true when the notice should stay hidden; a null banner counts as not dismissed.
        /// </summary>
        private async Task<bool> IsBannerDismissedAsync(BannerMessage bannerMessage)
        {
            if (bannerMessage == null)
            {
                return false;
            }

            var globalBannerMessageKey = bannerMessage.DismissKey;
            var dateDismissed = await this.savedKeyStoreLazy.Value
                                          .GetDateTimeAsync(globalBannerMessageKey)
                                          .ConfigureAwait(false);

            if (bannerMessage.BannerMessageType == BannerMessageKind.Persistent)
            {
                // Example: dismissed 5 hours ago gives 5h > 12h false, so the result is true and
                // it stays hidden; 13 hours ago gives false and it shows again. With no saved
                // date, MinValue makes the gap huge, so it shows.
                return !(DateTime.UtcNow - dateDismissed.GetValueOrDefault(DateTime.MinValue) > DaysForPersistent);
            }

            // Non-persistent banners stay hidden for good once any dismissal date is stored.
            return dateDismissed.HasValue;
        }

        private async Task ProcessMessagesAsync(IEnumerable<MembershipNotice> globalMessages)
        {
            var today = DateTime.Today;

            // Both bounds are inclusive and optional, compared against today's local date at
            // midnight.
            foreach (var notice in globalMessages.Where(x => (!x.StartDate.HasValue || today >= x.StartDate.Value)
                                                             && (!x.EndDate.HasValue || today <= x.EndDate.Value)))
            {
                var bannerMessage = BannerMessage.CreateFromBannerData(notice);
                var isDismissed = await this.IsBannerDismissedAsync(bannerMessage).ConfigureAwait(false);
                if (isDismissed)
                {
                    continue;
                }

                // An existing item in Alerts with the same Id is reused and its text refreshed,
                // keeping the object it already has.
                var globalMessage = this.Alerts.FirstOrDefault(x => x.Id.HasValue && x.Id.Value == notice.Id);

                if (globalMessage == null)
                {
                    globalMessage = new HomeScreenItem(notice.ShowInfoIcon
                                                       ? HomeScreenItemType.Info
                                                       : HomeScreenItemType.Caution)
                    {
                        Id = notice.Id,
                        Title = notice.Title,
                        Description = notice.Message,
                        SubText = notice.ActionText
                    };
                }
                else
                {
                    globalMessage.Title = notice.Title;
                    globalMessage.Description = notice.Message;
                    globalMessage.SubText = notice.ActionText;
                }

                var itemViewModel = this.AddCloseActionToHomeScreenItem(globalMessage, notice);
                lock (this.alertsLock)
                {
                    // TryAdd leaves an entry already stored under this key in place, so a pushed
                    // or earlier item wins.
                    this.alertsHomeScreenItems.TryAdd(itemViewModel.Id?.ToString(), itemViewModel);
                }
            }
        }

        private HomeScreenItem AddCloseActionToHomeScreenItem(HomeScreenItem homeScreenItemViewModel, MembershipNotice notification)
        {
            // Add primary sub-action
            if (homeScreenItemViewModel.PrimarySubAction == null)
            {
                // Assigned only once per item, so the closure keeps the notice seen first; later
                // text updates do not change its action URL.
                homeScreenItemViewModel.PrimarySubAction = () =>
                {
                    if (!string.IsNullOrEmpty(notification.Action))
                    {
                        // The page opens only for an absolute URL that passes this host and scheme
                        // test. The click is logged even when no page opens.
                        if (Uri.TryCreate(notification.Action, UriKind.Absolute, out var actionUrl)
                            && (string.Equals(actionUrl.Host, ExternalDomain, StringComparison.OrdinalIgnoreCase)
                                || actionUrl.Host.EndsWith("." + ExternalDomain, StringComparison.OrdinalIgnoreCase))
                            && actionUrl.Scheme == Uri.UriSchemeHttps)
                        {
                            // Example: https on a subdomain of the allowed host passes; a host
                            // that merely ends in the domain name without the dot fails, as does
                            // http.
                            this.deviceCapabilitiesLazy.Value.ShowWebPage(actionUrl, false);
                        }
                    }

                    this.analyticsTrackerLazy.Value.LogEvent(AnalyticsEvents.ClickThroughLinkIdentifier, new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(AnalyticsEvents.ActionNameIdentifier, AnalyticsEvents.ClickActionName)
                    }, false, false, null);
                };
            }

            // Add on close listener
            if (homeScreenItemViewModel.PrimaryCloseAction == null)
            {
                // The item is removed from the dictionary by whichever handler processes
                // AlertRemovedMessage, such as OnReceiveDismissMessage.
                homeScreenItemViewModel.PrimaryCloseAction = () =>
                {
                    // Handle close on the alert
                    this.Messenger.Send(new AlertRemovedMessage(this, homeScreenItemViewModel));
                };
            }

            return homeScreenItemViewModel;
        }

        private void RegisterMessage()
        {
            this.sharedMessengerLazy.Value.Register<ResourceMessage>(this, this.OnReceivedGlobalBannerMessage);
            this.sharedMessengerLazy.Value.Register<AlertRemovedMessage>(this, this.OnReceiveDismissMessage);
        }

        /// <summary>
        /// Adds a pushed item unless one with the same Id exists, then flags a push and refreshes
        /// so the change is sorted and announced.
        /// </summary>
        private void OnReceivedGlobalBannerMessage(object recipient, ResourceMessage message)
        {
            var homeScreenItem = message.Resource;

            lock (this.alertsLock)
            {
                // Check if dictionary contains any item with same id
                if (this.alertsHomeScreenItems.ContainsKey(homeScreenItem.Id.ToString()))
                {
                    // A duplicate Id is ignored and triggers no refresh.
                    return;
                }

                this.alertsHomeScreenItems.Add(homeScreenItem.Id.ToString(), homeScreenItem);
            }

            this.isStateUpdatedForPush = true;
            // Started without awaiting, so the message handler returns at once; the refresh queues
            // on the semaphore.
            Task.Run(async () => await this.UpdateDetailsAsync()).ConfigureAwait(false);
        }

        private void OnReceiveDismissMessage(object recipient, AlertRemovedMessage message)
        {
            // Removes the closed item, records when it was dismissed and refreshes so the change
            // is announced.
            var globalBannerkeyLazy = message.homeScreenItemViewModel;
            lock (this.alertsLock)
            {
                if (!this.alertsHomeScreenItems.ContainsKey(globalBannerkeyLazy.Id.ToString()))
                {
                    // Unknown Ids are ignored, so closing the same item twice saves and refreshes
                    // only once.
                    return;
                }

                this.alertsHomeScreenItems.Remove(globalBannerkeyLazy.Id.ToString());
            }

            // Ensure that our id is present in order to save our date dismissed under its dismiss key
            if (globalBannerkeyLazy.Id.HasValue)
            {
                // Saved without awaiting, so a refresh may begin before the date is written.
                this.savedKeyStoreLazy.Value.SaveDateTimeAsync(
                    string.Format(BannerEventActionFormatter, globalBannerkeyLazy.Id.Value.ToString("D")),
                    DateTime.UtcNow)
                    .ConfigureAwait(false);
            }

            this.isStateUpdatedForPull = true;

            Task.Run(async () => await this.UpdateDetailsAsync()).ConfigureAwait(false);
        }

        // Sort alerts so that urgent ones come first
        private void TransformUpdatedBanners()
        {
            // Empty dictionaries need no ordering; the early return skips taking the lock.
            if (this.alertsHomeScreenItems == null || this.alertsHomeScreenItems.Count <= 0)
            {
                return;
            }

            lock (this.alertsLock)
            {
                // Sorting on a bool descending puts Urgent items (true) first. The sort is stable,
                // so for A, B(Urgent), C the result is B, A, C.
                var sortedBanners = this.alertsHomeScreenItems.ToList()
                                        .OrderByDescending(e => e.Value.ItemType == HomeScreenItemType.Urgent)
                                        .ToList();

                this.alertsHomeScreenItems = sortedBanners
                    .ToDictionary(e => e.Key, e => e.Value);
            }
        }
    }
}

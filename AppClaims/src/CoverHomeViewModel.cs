/*
 * Runs the cover section of a home screen: it shows the membership cover's package name and turns
 * repository messages into alert items on the same view model. The constructor stores the lazy
 * services and then starts initialization. UpdateDetailsAsync reads the cover, sets visibility and
 * then refreshes messages, and AddActionsIfNeededAsync wires the attached item's navigation before
 * also refreshing messages. A message refresh keeps only notices whose optional start and end
 * dates surround today, then updates the alert with the same Id or adds a new one. Tap and close
 * actions are attached to an alert once and kept across later refreshes.
 */
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// Cover home screen view model.
    /// </summary>
    public sealed class CoverHomeViewModel : HomeScreenViewModelBase, AlertingItem, IDisposable, INotifyPropertyChanged
    {
        private readonly Lazy<IMessageRepository> lazyMessageRepository;
        private readonly Lazy<IDeviceCapabilities> lazyDeviceCapabilities;
        private readonly Lazy<IAnalyticsTracker> lazyAnalyticsTracker;
        private readonly Lazy<ISharedMessenger> lazySharedMessenger;
        /// <summary>
        /// Each semaphore has one slot, so only one details update and one message update can run
        /// at a time. Because they are separate, UpdateDetailsAsync can release its slot before
        /// awaiting the message refresh.
        /// </summary>
        private readonly SemaphoreSlim detailsSemaphore = new SemaphoreSlim(1);
        private readonly SemaphoreSlim messagesSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// A single item per view model, returned by HomeScreenItem; its attached item gets its
        /// navigation action later in AddActionsIfNeededAsync.
        /// </summary>
        private readonly HomeScreenItem coverItem = new HomeScreenItem(HomeScreenItemType.Cover)
        {
            Title = AppResources.ManageCoverPageCoverSectionTitle,
            AttachedScreenItem = new HomeScreenItem(HomeScreenItemType.Cover)
            {
                Title = AppResources.MainMenuUpliftManageCoverLabel,
                ItemType = HomeScreenItemType.Cover
            }
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="CoverHomeViewModel" /> class.
        /// </summary>
        /// <param name="lazyMembershipService">Membership service.</param>
        /// <param name="lazyNavigationService">Navigation service.</param>
        /// <param name="lazyMessageRepository">Message repository.</param>
        /// <param name="lazyDeviceCapabilities">Device capabilities.</param>
        /// <param name="lazyAnalyticsTracker">Analytics tracker.</param>
        /// <param name="lazySharedMessenger">Shared messenger.</param>
        /// <param name="lazyLoggingService">Logging service.</param>
        public CoverHomeViewModel(
            Lazy<MembershipService> lazyMembershipService,
            Lazy<INavigationService> lazyNavigationService,
            Lazy<IMessageRepository> lazyMessageRepository,
            Lazy<IDeviceCapabilities> lazyDeviceCapabilities,
            Lazy<IAnalyticsTracker> lazyAnalyticsTracker,
            Lazy<ISharedMessenger> lazySharedMessenger,
            Lazy<ILoggingService> lazyLoggingService)
            : base(lazyMembershipService, lazyNavigationService, lazySharedMessenger, lazyLoggingService)
        {
            this.lazyMessageRepository = lazyMessageRepository;
            this.lazyDeviceCapabilities = lazyDeviceCapabilities;
            this.lazyAnalyticsTracker = lazyAnalyticsTracker;
            this.lazySharedMessenger = lazySharedMessenger;
            // The lazy fields are assigned before this call, so anything it runs can already read
            // them.
            this.StartInitialization();
        }

        /// <summary>
        /// Gets primary navigation path.
        /// </summary>
        protected override string PrimaryNavigationPath => ResourceStrings.GetString(16274);

        /// <summary>
        /// Gets home screen item.
        /// </summary>
        public override HomeScreenItem HomeScreenItem => this.coverItem;

        /// <summary>
        /// Action to add a cover page quick action if needed.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        public override async Task AddActionsIfNeededAsync()
        {
            // Base actions are added first; the cover-specific wiring below follows.
            await base.AddActionsIfNeededAsync().ConfigureAwait(false);

            if (this.HomeScreenItem?.AttachedScreenItem != null)
            {
                // Set only when empty, so repeated calls keep the existing action instead of
                // replacing it.
                if (this.HomeScreenItem.AttachedScreenItem.PrimaryNavigationAction == null)
                {
                    this.HomeScreenItem.AttachedScreenItem.PrimaryNavigationAction = () => this.NavigateToDependentClaimsCoveragePage();
                }
            }

            await this.UpdateMessagesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Update Details.
        /// </summary>
        /// <returns>Action.</returns>
        protected override async Task UpdateDetailsAsync()
        {
            await this.detailsSemaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // Any null along this chain (service value, membership or cover) leaves cover null
                // and takes the hidden branch.
                var cover = this.LazyDataService.Value?.Membership?.Cover;
                if (cover != null)
                {
                    this.HomeScreenItem.Description = cover.PackageName;
                    this.HomeScreenItem.IsSubTextClickable = true;
                    this.IsVisible = true;
                }
                else
                {
                    this.IsVisible = false;
                    // Returning inside try still runs finally and releases the semaphore, but it
                    // skips the message refresh below.
                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the message refresh still runs
                // afterwards.
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
            finally
            {
                this.detailsSemaphore.Release();
            }

            // Refresh messages
            await this.UpdateMessagesAsync().ConfigureAwait(false);
        }

        private async Task UpdateMessagesAsync()
        {
            await this.messagesSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // Today is the current local date at midnight. A notice starting today at 09:00
                // fails the start check (00:00 < 09:00) until the next day. A notice ending today
                // at 00:00 still passes (00:00 > 00:00 is false).
                var dateNow = DateTime.Today;
                // Null from the repository means there is nothing to merge. Existing alerts are
                // left as they are.
                var claimMessages = await this.lazyMessageRepository.Value.GetMessagesAsync().ConfigureAwait(false);

                if (claimMessages != null)
                {
                    var filteredMessages = claimMessages.Where(message =>
                    {
                        if (message.StartDate.HasValue && dateNow < message.StartDate.Value)
                        {
                            return false;
                        }

                        if (message.EndDate.HasValue && dateNow > message.EndDate.Value)
                        {
                            return false;
                        }

                        return true;
                    });
                    // The Where filter is deferred, so the date checks run while this loop
                    // enumerates.
                    foreach (var messageFromService in filteredMessages)
                    {
                        // Alerts are matched by Id. The first match is updated in place and no
                        // match creates a new alert. Alerts whose notice is absent or filtered out
                        // are not touched here.
                        var existingItem = this.Alerts.FirstOrDefault(x => x.Id == messageFromService.Id);
                        this.UpdateOrCreateMessage(existingItem, messageFromService);
                    }
                }
            }
            catch (Exception ex)
            {
                await this.LazyLoggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
            finally
            {
                this.messagesSemaphore.Release();
            }
        }

        // Create message or update existing message. Assume the customer won't be able to view the messages if date is not valid
        private void UpdateOrCreateMessage(HomeScreenItem homeScreenAlert, MembershipNotice messageFromService)
        {
            // The item type comes from ShowInfoIcon: Info when set, otherwise Caution. It is
            // applied only when the alert is created; the update branch does not change an
            // existing alert's type.
            var homeScreenItemType = HomeScreenItemType.Caution;
            if (messageFromService.ShowInfoIcon)
            {
                homeScreenItemType = HomeScreenItemType.Info;
            }

            if (homeScreenAlert == null)
            {
                homeScreenAlert = new HomeScreenItem(homeScreenItemType)
                {
                    Id = messageFromService.Id,
                    Title = messageFromService.Title,
                    Description = messageFromService.Message,
                    SubText = messageFromService.ActionText,
                };
                this.Alerts.Add(homeScreenAlert);
            }
            else
            {
                // Only the text fields are refreshed for an existing alert, so any actions already
                // attached stay the same.
                homeScreenAlert.Title = messageFromService.Title;
                homeScreenAlert.Description = messageFromService.Message;
                homeScreenAlert.SubText = messageFromService.ActionText;
            }

            // We only want to set it if it's not set, as it will present a view on the screen.
            if (homeScreenAlert.PrimarySubAction == null)
            {
                // The actions therefore keep the notice object captured when they were first
                // attached, even after later refreshes update the text.
                this.SetMessageActions(homeScreenAlert, messageFromService);
            }
        }

        private void SetMessageActions(HomeScreenItem homeScreenAlert, MembershipNotice messageFromService)
        {
            // Each action is assigned only when empty, so values already present on the alert are
            // kept.
            if (homeScreenAlert.PrimarySubAction == null)
            {
                homeScreenAlert.PrimarySubAction = () =>
                {
                    // Dont show web page if URL is not valid
                    if (!string.IsNullOrEmpty(messageFromService.Action))
                    {
                        // The link opens only if it is an absolute URI whose host ends with one
                        // resource string or whose scheme equals another. Any other value opens
                        // nothing.
                        if (Uri.TryCreate(messageFromService.Action, UriKind.Absolute, out var uri) &&
                            (uri.Host.EndsWith(ResourceStrings.GetString(16313)) || uri.Scheme == ResourceStrings.GetString(16345)))
                        {
                            this.lazyDeviceCapabilities.Value.ShowWebPage(uri, false);
                        }
                    }

                    // The analytics event is logged on every tap, whether or not a page was
                    // opened.
                    this.lazyAnalyticsTracker.Value.LogEvent(AnalyticsEvents.CoverageAction, new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(AnalyticsEvents.MessageActionType, AnalyticsEvents.CoverageMessageOpened)
                    }, false, false, null);
                };
            }

            if (homeScreenAlert.PrimaryCloseAction == null)
            {
                // The closure captures this alert, so the removal message names this view model as
                // sender and this exact alert instance.
                homeScreenAlert.PrimaryCloseAction = () => this.lazySharedMessenger.Value.Send(new AlertRemovedMessage(this, homeScreenAlert));
            }
        }

        /// <summary>
        /// Casts the navigation service to the concrete NavigationService to call NavigateTo with a
        /// path read from the resource strings.
        /// </summary>
        private void NavigateToDependentClaimsCoveragePage()
        {
            ((NavigationService)this.LazyNavigationService.Value).NavigateTo(ResourceStrings.GetString(16300));
        }
    }
}

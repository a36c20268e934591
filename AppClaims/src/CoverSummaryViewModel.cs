/*
 * Builds the home-screen cover card and the alert items shown with it. Construction starts a
 * background refresh that reads the membership's cover to set the card's description and
 * visibility, then loads alerts; AddActionsIfNeededAsync wires the attached item's navigation and
 * also loads alerts. Two single-slot semaphores separately serialize detail updates and alert
 * loads, since the background refresh and action setup can run alert loading at the same time.
 * Alerts are matched to existing items by Id, updated in place, and given tap and close actions
 * only when they have none.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using CommunityToolkit.Mvvm.Messaging;

    internal sealed class CoverSummaryViewModel : HomeItemViewModelBase, IHomeViewModel
    {
        private readonly Lazy<IMessageRepository> lazyMessageRepository;
        private readonly Lazy<IDeviceService> lazyDeviceService;
        private readonly Lazy<IAnalyticsService> lazyAnalyticsService;
        /// <summary>
        /// A count of one makes each semaphore a mutex; UpdateDetailsAsync releases detailsLock
        /// before loading alerts, so the two locks are never held together.
        /// </summary>
        private readonly SemaphoreSlim detailsLock = new SemaphoreSlim(1);
        private readonly SemaphoreSlim alertsLock = new SemaphoreSlim(1);
        /// <summary>
        /// Created once per view model; Description is filled in later by UpdateDetailsAsync.
        /// </summary>
        private readonly HomeScreenItem homeScreenItem = new HomeScreenItem(HomeScreenItemType.Cover)
        {
            Title = AppResources.ManageCoverPageCoverSectionTitle,
            AttachedScreenItem = new HomeScreenItem(HomeScreenItemType.Cover)
            {
                Title = AppResources.MainMenuUpliftManageCoverLabel,
                ItemType = HomeScreenItemType.Cover,
            },
        };

        public CoverSummaryViewModel(
            Lazy<IMembershipSession> membershipSessionLazy,
            Lazy<IBackstackNavigationService> navigationServiceLazy,
            Lazy<IMessageRepository> messageRepositoryLazy,
            Lazy<IDeviceService> deviceServiceLazy,
            Lazy<IAnalyticsService> analyticsServiceLazy,
            Lazy<IMessenger> messengerLazy,
            Lazy<IExceptionLogger> exceptionLoggerLazy)
            : base(membershipSessionLazy, navigationServiceLazy, messengerLazy, exceptionLoggerLazy)
        {
            this.lazyMessageRepository = messageRepositoryLazy;
            this.lazyDeviceService = deviceServiceLazy;
            this.lazyAnalyticsService = analyticsServiceLazy;
            // The refresh runs on the thread pool without being awaited, so it needs the fields
            // above assigned first, because alert loading reads lazyMessageRepository.
            this.Initialize();
        }

        protected override string PrimaryNavigationPath => "manageCover";

        public override HomeScreenItem HomeScreenItem => this.homeScreenItem;

        public override async Task AddActionsIfNeededAsync()
        {
            await base.AddActionsIfNeededAsync();
            // Only an unset action is assigned, so repeated calls keep the first delegate.
            if (this.HomeScreenItem?.AttachedScreenItem != null && this.HomeScreenItem.AttachedScreenItem.PrimaryNavigationAction == null)
            {
                this.HomeScreenItem.AttachedScreenItem.PrimaryNavigationAction = this.NavigateToMyCover;
            }

            await this.LoadAlertsAsync().ConfigureAwait(false);
        }

        /// <inheritdoc/>
        protected override async Task UpdateDetailsAsync()
        {
            try
            {
                await this.detailsLock.WaitAsync();
                // A null anywhere in this chain hides the card. The early return exits the method
                // after the finally block runs, so alerts are not loaded in that case.
                var cover = this.lazyDataService.Value?.Membership?.Cover;
                if (cover == null)
                {
                    this.IsVisible = false;
                    return;
                }

                this.HomeScreenItem.Description = cover.PackageName;
                this.HomeScreenItem.IsSubTextClickable = true;
                this.IsVisible = true;
            }
            catch (Exception exception)
            {
                // The exception is logged and not rethrown, so alert loading below still runs.
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                this.detailsLock.Release();
            }

            await this.LoadAlertsAsync().ConfigureAwait(false);
        }

        private void Initialize()
        {
            Task.Run(this.RefreshDetailsAsync);
        }

        private async Task RefreshDetailsAsync()
        {
            await this.UpdateDetailsAsync().ConfigureAwait(false);
        }

        private async Task LoadAlertsAsync()
        {
            try
            {
                await this.alertsLock.WaitAsync();
                // Today is read once, so every alert in this pass is compared with the same date.
                // Both bounds are inclusive and a null bound is open: an alert whose EndDate
                // equals today is still kept.
                var dateToday = DateTime.Today;
                var alerts = await this.lazyMessageRepository.Value.GetMessagesAsync();
                if (alerts != null)
                {
                    foreach (var alert in alerts.Where(x => (x.StartDate == null || dateToday >= x.StartDate) && (x.EndDate == null || dateToday <= x.EndDate)))
                    {
                        // An alert whose Id is null never matches an existing item, so it is added
                        // as a new item on every load.
                        var existingAlert = this.Alerts.FirstOrDefault(x => x.Id != null && x.Id == alert.Id);
                        this.UpdateOrAddAlert(existingAlert, alert);
                    }
                }
            }
            catch (Exception exception)
            {
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(exception);
            }
            finally
            {
                this.alertsLock.Release();
            }
        }

        private void UpdateOrAddAlert(HomeScreenItem existingAlert, AppNotification alert)
        {
            if (existingAlert == null)
            {
                // ShowInfoIcon selects Info, otherwise Urgent; the type is set only on creation,
                // and updates leave it unchanged.
                existingAlert = new HomeScreenItem(alert.ShowInfoIcon ? HomeScreenItemType.Info : HomeScreenItemType.Urgent)
                {
                    Id = alert.Id,
                    Title = alert.Title,
                    Description = alert.Message,
                    SubText = alert.ActionText,
                };
                this.Alerts.Add(existingAlert);
            }
            else
            {
                existingAlert.Title = alert.Title;
                existingAlert.Description = alert.Message;
                existingAlert.SubText = alert.ActionText;
            }

            // An item that already has a tap action keeps the delegate created when it was first
            // set, together with the alert it captured.
            if (existingAlert.PrimarySubAction != null)
            {
                return;
            }

            this.AddAlertAction(existingAlert, alert);
        }

        private void AddAlertAction(HomeScreenItem existingAlert, AppNotification alert)
        {
            if (existingAlert.PrimarySubAction == null)
            {
                existingAlert.PrimarySubAction = () =>
                {
                    // A page opens only when Action parses as an absolute URI whose host ends with
                    // the checked suffix or whose scheme is sms. Any other value opens nothing,
                    // but the analytics event below is still logged.
                    if (!string.IsNullOrEmpty(alert.Action) &&
                    Uri.TryCreate(alert.Action, UriKind.Absolute, out var uri) &&
                    (uri.Host.EndsWith("redcross.org.au") ||
                    (uri.Scheme == "sms")))
                    {
                        this.lazyDeviceService.Value.ShowWebPage(uri, false);
                    }

                    this.lazyAnalyticsService.Value.LogEvent(
                        StringTable.Text061,
                        new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text062, StringTable.Text064) },
                        false,
                        false,
                        null);
                };
            }

            // This check is independent of the tap action above, so each action is filled in only
            // if it is missing.
            if (existingAlert.PrimaryCloseAction == null)
            {
                // The message carries this view model and the item to any recipients registered on
                // the messenger.
                existingAlert.PrimaryCloseAction = () => this.lazyMessenger.Value.Send(new ReadingHolder(this, existingAlert));
            }
        }

        private void NavigateToMyCover()
        {
            // Uses the same route string as PrimaryNavigationPath.
            this.lazyNavigation.Value.NavigateTo("manageCover");
        }
    }
}

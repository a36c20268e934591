namespace App.Claims
{
    using System;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using CommunityToolkit.Mvvm.Messaging;

    /// <summary>
    /// Extras menu item. This item is displayed on the home menu and shows the remaining extras funds
    /// when the extras feature is enabled and the member has access to the extras usage.
    /// </summary>
    /// <seealso cref="HomeItemViewModelBase" />
    internal sealed class ExtrasMenuViewModel : HomeItemViewModelBase, IHomeViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the home screen menu item details.
        /// </summary>
        /// <value>
        /// The home screen menu item details.
        /// </value>
        public override HomeScreenItem HomeScreenItem { get; } = new HomeScreenItem(HomeScreenItemType.Standard)
        {
            Title = AppResources.MainMenuExtrasTitle,
            Description = AppResources.MainMenuExtrasSubtitle,
            Icon = ScreenKind.Cards,
        };

        /// <summary>
        /// The extras usage navigation path
        /// </summary>
        private const string ExtrasUsageNavigationPath = "//MainMenu/extrasMenuTabView/extrasUsageDetails";

        private readonly Lazy<IConfigurationService> starAppConfigService;
        private readonly Lazy<IStatisticsService> extrasService;
        private readonly Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> messenger;
        private decimal? remainingFunds;
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(initialCount: 1);
        private CancellationTokenSource? cancellationTokenSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtrasMenuViewModel"/> class.
        /// </summary>
        /// <param name="membershipSession">The membership session.</param>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="starAppConfigService">The configuration service.</param>
        /// <param name="extrasService">The statistics service.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="exceptionLogger">The exception logger.</param>
        public ExtrasMenuViewModel(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IConfigurationService> starAppConfigService,
            Lazy<IStatisticsService> extrasService,
            Lazy<CommunityToolkit.Mvvm.Messaging.IMessenger> messenger,
            Lazy<IExceptionLogger> exceptionLogger)
            : base(membershipSession, navigationService, messenger, exceptionLogger)
        {
            this.starAppConfigService = starAppConfigService;
            this.messenger = messenger;
            this.extrasService = extrasService;

            this.RegisterMessages();
        }

        /// <summary>
        /// Gets the primary navigation path.
        /// </summary>
        /// <value>
        /// The primary navigation path.
        /// </value>
        protected override string PrimaryNavigationPath => ExtrasUsageNavigationPath;

        /// <summary>
        /// Adds the actions for menu entity if needed. This method is considered as a default implementation of the method.
        /// If you want to override this in your child class, please add the protected modifier to your method.
        /// </summary>
        /// <returns>
        /// A task to monitor the progress.
        /// </returns>
        public override async Task AddActionsIfNeededAsync()
        {
            await base.AddActionsIfNeededAsync();

            // The base class may already assign a primary action; this one is only a fallback, so
            // an existing action is kept.
            if (this.HomeScreenItem.PrimaryNavigationAction == null)
            {
                this.HomeScreenItem.PrimaryNavigationAction = this.NavigateTo;
            }
        }

        /// <summary>
        /// Unregisters the messages.
        /// </summary>
        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            // This pairs with the registration in RegisterMessages, so the messenger no longer
            // calls into this item once it is unregistered.
            this.messenger.Value.Unregister<DestinationHolder>(this);
        }

        /// <summary>
        /// Updates item availability based on empty extras case.
        /// </summary>
        protected override async Task UpdateDetailsAsync()
        {
            // Cancelling the previous source makes an older refresh still waiting on the semaphore
            // give up, so only the newest request runs the update.
            if (this.cancellationTokenSource is not null)
            {
                this.cancellationTokenSource.Cancel();
            }

            this.cancellationTokenSource = new CancellationTokenSource();

            var token = this.cancellationTokenSource.Token;
            // This tracks whether the semaphore was entered, because the finally block must not
            // release it otherwise.
            var isLocked = false;

            try
            {
                await this.semaphoreSlim.WaitAsync(token);
                // This is set only after the semaphore is acquired, so a wait cancelled before
                // entry never releases a slot it did not take.
                isLocked = true;

                var isExtrasEnabled = await this.starAppConfigService.Value.IsFeatureOnAsync(CardFlags.Physical, true);
                var hasExtrasAccess = this.lazyDataService.Value.Permissions.HasFlag(SecurityPermissions.AccessExtrasUsage);

                // A newer refresh may have started during the awaits above; in that case this run
                // stops before touching the tile.
                token.ThrowIfCancellationRequested();

                if (!isExtrasEnabled || !hasExtrasAccess)
                {
                    // The tile is hidden but its sub information is left unchanged. It is reset on
                    // the next run where the tile is shown.
                    this.IsVisible = false;
                    return;
                }

                // Funds are fetched only when nothing is cached. A statistics message fills the
                // cache first, so the refresh it triggers skips the service call.
                if (this.remainingFunds == null)
                {
                    var extrasLimitConfiguration =
                        await this.extrasService.Value.GetStatisticsAsync();
                    this.remainingFunds =
                        extrasLimitConfiguration?.LastExtraClaimValue;
                }

                // Zero or negative funds count as nothing to show, so the currency line is hidden
                // rather than showing an amount of 0.
                if (this.remainingFunds != null && this.remainingFunds > 0)
                {
                    this.HomeScreenItem.SubText = AppResources.MainMenuExtrasLabel;
                    this.HomeScreenItem.SubValue = this.remainingFunds!.Value.ToCurrencyText();
                    this.HomeScreenItem.HideSubInformation = false;
                }
                else
                {
                    this.HomeScreenItem.SubText = string.Empty;
                    this.HomeScreenItem.SubValue = string.Empty;
                    this.HomeScreenItem.HideSubInformation = true;
                }

                this.IsVisible = true;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Other failures are logged and swallowed, leaving the tile's visibility and sub
                // information as they were before this run.
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                if (isLocked)
                {
                    this.semaphoreSlim.Release();
                }
            }
        }

        /// <summary>
        /// Handles the extras request response message.
        /// </summary>
        /// <param name="recipient">The recipient.</param>
        /// <param name="message">The message.</param>
        private void HandleExtrasRequestResponseMessage(object recipient, DestinationHolder message)
        {
            // A message carrying a null value clears the cache, which makes the following refresh
            // fetch from the statistics service again.
            this.remainingFunds = message.Destination.LastExtraClaimValue;
            // The messenger callback is synchronous, so the refresh runs on the thread pool and is
            // not awaited. Its errors are caught and logged inside UpdateDetailsAsync.
            Task.Run(this.UpdateDetailsAsync).ConfigureAwait(false);
        }

        /// <summary>
        /// Registers the messages.
        /// </summary>
        private void RegisterMessages()
        {
            this.messenger.Value.Register<DestinationHolder>(this, this.HandleExtrasRequestResponseMessage);
            // The first load starts from the constructor on the thread pool. The tile's visibility
            // is only set once this completes.
            Task.Run(async () =>
            {
                await this.UpdateDetailsAsync().ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Navigates to.
        /// </summary>
        private void NavigateTo()
        {
            this.lazyNavigation.Value.NavigateTo(ExtrasUsageNavigationPath);
        }
    }
}

/*
 * Drives the home-screen tile that opens the provider finder, showing it only when the member has
 * cover, at least one of two find permissions and an enabled feature flag. On construction it
 * subscribes to TextWrapper messages and starts a first refresh. Each message stores its text as
 * the most recent doctor and starts another refresh. Refreshes run one at a time behind a one-slot
 * semaphore, and each new one cancels the token of the one before. Tapping the tile navigates to
 * the provider finder path.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using Bravavel.Mobile.MyBravavel.Core.Constants;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;

using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    internal sealed class FindProviderMenuItem : HomeItemViewModelBase, IHomeViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The single tile this view model exposes; refreshes change its text in place instead of
        /// replacing it.
        /// </summary>
        private readonly HomeScreenItem mainMenuItem = new HomeScreenItem(HomeScreenItemType.Standard) { Icon = ScreenKind.Support };
        private readonly Lazy<IConfigurationService> featureAccessService;
        private readonly Lazy<IMessenger> messengerService;
        /// <summary>
        /// Count of one, so only one UpdateDetailsAsync body runs at a time.
        /// </summary>
        private readonly SemaphoreSlim updateSemaphore = new SemaphoreSlim(1);
        private bool isRegistered;
        /// <summary>
        /// Last text received by OnMessageReceived; an empty or whitespace value hides the sub
        /// label and value.
        /// </summary>
        private string recentDoctorAccessed;
        private CancellationTokenSource refreshCancellationTokenSource;

        public FindProviderMenuItem(
            Lazy<IMembershipSession> membershipSession,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IConfigurationService> featureAccessService,
            Lazy<IMessenger> messengerService,
            Lazy<IExceptionLogger> logger)
            : base(membershipSession, navigationService, messengerService, logger)
        {
            this.featureAccessService = featureAccessService;
            this.messengerService = messengerService;

            // Register the event handler
            this.RegisterMessage();
        }

        public override HomeScreenItem HomeScreenItem => this.mainMenuItem;

        protected override string PrimaryNavigationPath => FindDoctorApiConstants.ProviderFinder;

        public override async Task AddActionsIfNeededAsync()
        {
            await base.AddActionsIfNeededAsync();

            // Only fills the action when the base call left it null, so an action set there is
            // kept.
            if (this.HomeScreenItem.PrimaryNavigationAction == null)
            {
                this.HomeScreenItem.PrimaryNavigationAction = this.OnBannerClicked;
            }
        }

        protected override async Task UpdateDetailsAsync()
        {
            // Cancel the previous operation and create a new one
            this.refreshCancellationTokenSource?.Cancel();
            // Cancelling first means a run still waiting on the semaphore throws when it would
            // enter, and a run already inside stops at the cancellation check after the feature
            // lookup.
            this.refreshCancellationTokenSource = new CancellationTokenSource();

            var refreshCancellationToken = this.refreshCancellationTokenSource.Token;
            var hasEnteredSemaphore = false;

            try
            {
                await this.updateSemaphore.WaitAsync(refreshCancellationToken);
                // Set only after WaitAsync succeeds, so a run cancelled while waiting never
                // releases a slot it did not take; an extra Release would lift the count above one
                // and let two updates run together.
                hasEnteredSemaphore = true;

                var membership = this.lazyDataService.Value;
                var cover = membership?.Membership?.Cover;
                var isPrivateHealthCoverMember = membership != null && membership.Permissions.HasFlag(SecurityPermissions.FindProvider);
                var isOshcMember = membership != null && membership.Permissions.HasFlag(SecurityPermissions.FindDoctor);

                var isFeatureOn = await this.featureAccessService.Value.IsFeatureOnAsync(CardFlags.Family, true);
                // Discards a result that a newer refresh has superseded while the feature lookup
                // was awaited.
                refreshCancellationToken.ThrowIfCancellationRequested();

                if (cover == null || (!isPrivateHealthCoverMember && !isOshcMember) || !isFeatureOn)
                {
                    this.IsVisible = false;
                }
                else
                {
                    // When both permissions are set, the OSHC wording wins. Example: an OSHC
                    // member with recent text "X" gets the OSHC title, the recent doctor label and
                    // sub value "X".
                    this.HomeScreenItem.Title = isOshcMember ? AppResources.MainMenuOshcProviderTitle : AppResources.MainMenuProviderTitle;
                    this.HomeScreenItem.Description = isOshcMember ? AppResources.MainMenuOshcProviderSubtitle : AppResources.MainMenuProviderSubtitle;
                    this.HomeScreenItem.SubText = string.IsNullOrWhiteSpace(this.recentDoctorAccessed) ? string.Empty : isOshcMember ? AppResources.MainMenuRecentDoctorLabel : AppResources.MainMenuProviderLabel;
                    this.HomeScreenItem.SubValue = string.IsNullOrWhiteSpace(this.recentDoctorAccessed) ? string.Empty : this.recentDoctorAccessed;
                    this.isRegistered = true;
                    this.IsVisible = true;
                }
            }
            catch (OperationCanceledException)
            {
                // OperationCanceledException is thrown when the task is cancelled, just move on
            }
            catch (Exception ex)
            {
                await this.lazyTaskTracker.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                if (hasEnteredSemaphore)
                {
                    this.updateSemaphore.Release();
                }
            }
        }

        protected override void UnregisterMessage()
        {
            base.UnregisterMessage();
            // Stops the TextWrapper messages registered in RegisterMessage from reaching this
            // instance.
            this.messengerService.Value.Unregister<TextWrapper>(this);
        }

        private void OnMessageReceived(object sender, TextWrapper message)
        {
            this.recentDoctorAccessed = message.Text;

            // The refresh starts on the thread pool and is not awaited, so the message handler
            // returns at once.
            Task.Run(async () => await this.UpdateDetailsAsync()).ConfigureAwait(false);
        }

        private void RegisterMessage()
        {
            this.messengerService.Value.Register<TextWrapper>(this, this.OnMessageReceived);
            Task.Run(async () => await this.UpdateDetailsAsync().ConfigureAwait(false));
        }

        private void OnBannerClicked()
        {
            this.lazyNavigation.Value.NavigateTo(FindDoctorApiConstants.ProviderFinder);
        }
    }
}

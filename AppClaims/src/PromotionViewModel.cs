/*
 * View model for a promotion screen that offers to add a digital card. Two commands feed async
 * handlers. Dismissing saves a UTC timestamp and a dismissed flag under the current policy, then
 * goes back on the main thread, and logs an event only when the dismissal was explicit. Adding a
 * card first awaits the task it is given, saves the timestamp with the flag false, logs an event,
 * and then asks the card service to install the card.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    internal sealed class PromotionViewModel : ViewModelBase
    {
        public const string PromotionChannel = "dc.promotion";

        /// <summary>
        /// Each Lazy wrapper defers creating its service until a handler first reads its Value.
        /// </summary>
        private readonly Lazy<INavigationService> backButtonHandlerLazy;
        private readonly Lazy<IStorageService> preferencesLazy;

        private readonly Lazy<IDigitalCardService> appWalletInstallationServiceLazy;
        private readonly Lazy<IAnalyticsService> eventsServiceLazy;
        private readonly Lazy<IPolicyService> policyServiceLazy;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcherLazy;

        /// <summary>
        /// Backing fields filled through ??= on the first read of each command property, so later
        /// reads return the same instance.
        /// </summary>
        private RelayCommand<bool> dismissCommand;
        private RelayCommand<Task> addDigitalCardCommand;

        public PromotionViewModel(
            Lazy<INavigationService> backButtonHandlerLazy,
            Lazy<IStorageService> preferencesLazy,
            Lazy<IDigitalCardService> appWalletInstallationServiceLazy,
            Lazy<IAnalyticsService> eventsServiceLazy,
            Lazy<IPolicyService> policyServiceLazy,
            Lazy<IMainThreadDispatcher> mainThreadDispatcherLazy)
        {
            this.backButtonHandlerLazy = backButtonHandlerLazy;
            this.preferencesLazy = preferencesLazy;
            this.eventsServiceLazy = eventsServiceLazy;
            this.appWalletInstallationServiceLazy = appWalletInstallationServiceLazy;
            this.policyServiceLazy = policyServiceLazy;
            this.mainThreadDispatcherLazy = mainThreadDispatcherLazy;
        }

        public RelayCommand<bool> DismissCommand => this.dismissCommand ??= new RelayCommand<bool>(this.Dismiss);

        public RelayCommand<Task> AddDigitalCardCommand => this.addDigitalCardCommand ??= new RelayCommand<Task>(this.AddDigitalCard);

        /// <summary>
        /// RelayCommand passes its own parameter, so the default false matters only for direct
        /// calls.
        /// </summary>
        private async void Dismiss(bool explicitUserDismissal = false)
        {
            await this.HandleDismissalAsync(explicitUserDismissal);
        }

        /// <summary>
        /// The command parameter is a caller-supplied Task, and installation does not start until
        /// it completes.
        /// </summary>
        private async void AddDigitalCard(Task pendingTask)
        {
            await this.InstallDigitalCardAsync(pendingTask);
        }

        private async Task HandleDismissalAsync(bool explicitUserDismissal)
        {
            // The event is logged only after saving and navigation finish.
            await this.CloseAsync(explicitUserDismissal);

            if (explicitUserDismissal)
            {
                this.eventsServiceLazy.Value.LogEvent(StringTable.Text254);
            }
        }

        private async Task CloseAsync(bool explicitUserDismissal)
        {
            await this.SaveDismissalDateAsync(explicitUserDismissal);
            // Navigation runs through the dispatcher on the main thread, after both preferences
            // are written.
            await this.mainThreadDispatcherLazy.Value.InvokeOnMainThreadAsync(this.backButtonHandlerLazy.Value.GoBack);
        }

        private async Task InstallDigitalCardAsync(Task pendingTask)
        {
            await pendingTask;
            // Passing false saves the timestamp but records that this was not an explicit
            // dismissal.
            await this.SaveDismissalDateAsync(false);

            this.eventsServiceLazy.Value.LogEvent(StringTable.Text252);

            await this.appWalletInstallationServiceLazy.Value.InstallDigitalCardAsync();
        }

        private async Task SaveDismissalDateAsync(bool explicitUserDismissal)
        {
            // The time is taken before the policy lookup is awaited, and both values are saved
            // under that one policy.
            DateTime saveDateTime =  DateTime.UtcNow;

            var currentPolicy = await this.policyServiceLazy.Value.GetCurrentPolicyAsync();

            await this.preferencesLazy.Value.SaveDateTimeAsync(PreferenceKeys.NextDismissalDateForADigitalCardCampaign, saveDateTime, currentPolicy);

            await this.preferencesLazy.Value.SaveBoolAsync(PreferenceKeys.IsInstallDigitalCardCampaignDismissed, explicitUserDismissal, currentPolicy);
        }
    }
}

/*
 * Backs a promotion screen with two commands: dismiss it or add a digital card. Both paths first
 * store the current UTC time under the promotion key and the user's choice in the key store, used
 * as a data store. Each write is tagged with the current policy from the policy service. Dismiss
 * then goes back on the main thread and logs an event only for back presses. Adding waits for a
 * caller-supplied task, logs an event, then installs the card. Each Lazy dependency is resolved on
 * first use.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Android.Storage;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using CommunityToolkit.Mvvm.Input;

    /// <summary>
    /// Digital card view model.
    /// </summary>
    internal sealed class PromotionViewModel : DeactivatableBase
    {
        /// <summary>
        /// Key under which the run date is saved.
        /// </summary>
        public const string PromotionTag = "dc.promotion";
        private readonly Lazy<NavigationService> _navigationManager;
        private readonly Lazy<ISecureKeyStore> _keyStore;
        private readonly Lazy<DigitalCardService2> _digitalCardService;
        private readonly Lazy<IAnalyticsTracker> _analytic;
        private readonly Lazy<PolicyService> _policyService;
        private readonly Lazy<IMainThreadDispatcher> _mainThreadDispatcher;
        /// <summary>
        /// Both commands are built on first access through ??= and reused afterwards.
        /// </summary>
        private RelayCommand<bool>? _dismissCommand;
        private RelayCommand<Task>? _addDigitalCardCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="PromotionViewModel"/> class.
        /// </summary>
        /// <param name="navigationManager">Naviagation Manager.</param>
        public PromotionViewModel(Lazy<NavigationService> navigationManager, Lazy<ISecureKeyStore> keyStore, Lazy<DigitalCardService2> digitalCardService, Lazy<IAnalyticsTracker> analytic, Lazy<PolicyService> policyService, Lazy<IMainThreadDispatcher> mainThreadDispatcher)
        {
            this._navigationManager = navigationManager;
            this._keyStore = keyStore;
            this._digitalCardService = digitalCardService;
            this._analytic = analytic;
            this._policyService = policyService;
            this._mainThreadDispatcher = mainThreadDispatcher;
        }

        /// <summary>
        /// Gets the dismiss navigation command.
        /// </summary>
        public RelayCommand<bool> DismissCommand => this._dismissCommand ??= new RelayCommand<bool>(this.Dismiss);

        /// <summary>
        /// Gets the add digital card navigation command.
        /// </summary>
        public RelayCommand<Task> AddDigitalCardCommand => this._addDigitalCardCommand ??= new RelayCommand<Task>(this.TaskCallBack);

        /// <summary>
        /// Must be async void to fit the command delegate, so no caller can await it or observe its
        /// exceptions.
        /// </summary>
        private async void Dismiss(bool isBackPress)
        {
            await this.ProcessDismiss(isBackPress);
        }

        private async Task ProcessDismiss(bool isBackPress)
        {
            await this.SaveAndGoBack(isBackPress);
            // This is logged only after saving and dispatching navigation have completed.
            if (isBackPress)
            {
                this._analytic.Value.LogEvent(AnalyticsEvents.DigitalCardLegalAdvisedClick);
            }
        }

        private async Task SaveAndGoBack(bool isBackPress)
        {
            await this.SaveUserCurrentPolicyAndDSMRunDate(isBackPress);
            // GoBack is passed as a method group so that navigation runs through the main-thread
            // dispatcher.
            await this._mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this._navigationManager.Value.GoBack);
        }

        /// <summary>
        /// The flag is stored as UserPurchaseSelection. It is true only for a back-press dismiss,
        /// false for other dismisses and for adding a card.
        /// </summary>
        private async Task SaveUserCurrentPolicyAndDSMRunDate(bool userSelection)
        {
            var runDate = DateTime.UtcNow;
            var currentPolicyStatus = await this._policyService.Value.GetCurrentPolicyAsync();
            await ((IDataStore)this._keyStore.Value).SaveDateTimeAsync(PromotionTag, runDate, currentPolicyStatus);
            await ((IDataStore)this._keyStore.Value).SaveBoolAsync(AndroidDataStoreKeys.UserPurchaseSelection, userSelection, currentPolicyStatus);
        }

        private async Task AddDigitalCard(Task readyTask)
        {
            // If the supplied task faults, this await throws and nothing is saved, logged or
            // installed.
            await readyTask;
            await this.SaveUserCurrentPolicyAndDSMRunDate(false);
            this._analytic.Value.LogEvent(AnalyticsEvents.DigitalCardLegalAdvised);
            await this._digitalCardService.Value.InstallDigitalCardAsync();
        }

        private async void TaskCallBack(Task param)
        {
            await this.AddDigitalCard(param);
        }
    }
}

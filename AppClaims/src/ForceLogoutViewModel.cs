using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// View model for the screen shown when the user has been logged out by force.
    /// </summary>
    public sealed class ForceLogoutViewModel : ViewModelBase
    {
        /// <summary>
        /// Key identifying a forced logout.
        /// </summary>
        public const string ForceLogoutKey = "force.logout";

        /// <summary>
        /// Static, so every instance shares one lock and overlapping continue requests run their
        /// read, log and navigate steps one at a time rather than interleaving.
        /// </summary>
        private static readonly AsyncLock LogoutLock = new AsyncLock();

        private readonly Lazy<IBackstackNavigationService> navigationService;

        private readonly Lazy<IStorageService> storageService;

        private readonly Lazy<IAnalyticsService> analyticsService;

        private RelayCommand? continueCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ForceLogoutViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">The navigation service.</param>
        /// <param name="storageService">The storage service.</param>
        /// <param name="analyticsService">The analytics service.</param>
        public ForceLogoutViewModel(Lazy<IBackstackNavigationService> navigationService, Lazy<IStorageService> storageService, Lazy<IAnalyticsService> analyticsService)
        {
            this.navigationService = navigationService;
            this.storageService = storageService;
            this.analyticsService = analyticsService;
        }

        /// <summary>
        /// Gets the command that continues past the screen.
        /// </summary>
        public RelayCommand ContinueCommand
        {
            get
            {
                return this.continueCommand ??= new RelayCommand(this.Continue);
            }
        }

        /// <summary>
        /// Starts fetching the stored value and logging it in the background.
        /// </summary>
        public void StartFetchAndLog()
        {
            // Fire and forget: the task is not awaited or stored, so a failure in the read or the
            // log call is not seen by the caller.
            Task.Run(() => this.FetchAndLogAsync());
        }

        private async Task LogoutAsync()
        {
            using (await LogoutLock.LockAsync())
            {
                // The storage service is cast to IPreferenceStore, so the registered
                // implementation must also implement that interface or this throws
                // InvalidCastException.
                var value = await this.storageService.Value.GetStringAsync(StringTable3.GetString(41082));

                this.analyticsService.Value.LogEvent(
                    StringTable.Text381,
                    new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text025, value) },
                    false,
                    false,
                    null);

                this.navigationService.Value.NavigateTo(StringTable3.GetString(41027), false);
            }
        }

        /// <summary>
        /// Async void because RelayCommand takes a synchronous Action; an exception from
        /// LogoutAsync is raised on the calling context, not returned to the command.
        /// </summary>
        private async void Continue()
        {
            await this.LogoutAsync();
        }

        private async Task FetchAndLogAsync()
        {
            // Runs without the logout lock, so it may overlap a logout that is in progress.
            var value = await this.storageService.Value.GetStringAsync(StringTable3.GetString(41103));

            this.analyticsService.Value.LogEvent(
                StringTable2.Text085,
                new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text025, value) },
                true,
                false,
                null);
        }
    }
}

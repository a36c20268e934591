/*
 * Opens the app's store listing for rating on Android. It reads the store URL from remote
 * configuration and launches it as a view intent from the current activity. The rating screen is
 * allowed only when the current activity implements IRatingAware and reports CanShowRating,
 * checked on the main thread.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Microsoft.Maui.ApplicationModel;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
namespace App.Claims {
    public class AppRatingPrompt : AppRatingPrompt2 {
        private readonly Lazy<IRemoteConfiguration> configurationDataProvider;
        private readonly Lazy<ILoggingService> loggingService;

        public AppRatingPrompt(Lazy<IRemoteConfiguration> configurationDataProvider, Lazy<ISecureKeyStore> secureStore, Lazy<IExtendedDialogService> dialogService, Lazy<NavigationService> navigationService, Lazy<IAnalyticsTracker> analyticsTracker, Lazy<ILoggingService> loggingService, Lazy<IDeviceCapabilities> deviceCapabilities, Lazy<ExtrasCatalogService> extrasCatalogService) : base(secureStore, dialogService, navigationService, analyticsTracker, loggingService, deviceCapabilities, extrasCatalogService) {
            this.configurationDataProvider = configurationDataProvider;
            this.loggingService = loggingService;
        }

        protected override void ShowAppStoreRatingScreen() {
            // Starts the async work without awaiting it, handing the task and logger to
            // ObserveFaultsWithLogging so this override can stay synchronous.
            TaskExtensions.ObserveFaultsWithLogging(ShowAppStoreRatingScreenInternalAsync(), this.loggingService);
        }

        protected override async Task<bool> CanShowRatingScreenInternalAsync() {
            // Platform.CurrentActivity is read on the main thread. A missing activity, or one not
            // implementing IRatingAware, yields false.
            return await MainThread.InvokeOnMainThreadAsync(() => {
                var ratingAware = Platform.CurrentActivity as IRatingAware;
                return ratingAware != null && ratingAware.CanShowRating;
            });
        }

        private async Task ShowAppStoreRatingScreenInternalAsync() {
            var appStoreUrl = await this.configurationDataProvider.Value.GetStringAsync(ConfigurationKeys.AndroidAppStoreUrl);

            var parsedUri = Android.Net.Uri.Parse(appStoreUrl);
            var intent = new Intent(Intent.ActionView, parsedUri);

            // With no current activity the intent is dropped and nothing opens.
            var context = Platform.CurrentActivity;
            if (context != null) {
                context.StartActivity(intent);
            }
        }
    }
}

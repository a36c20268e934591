/*
 * Runs an Android browser login round trip. LaunchAuthenticatedAppAsync saves the authorize state
 * as JSON in the secure key store and keeps the state and a login URI in fields. It then opens the
 * state's start URL in a Custom Tab on the main thread. CallbackReceivedAsync reads those fields
 * and asks the authentication service whether the received URL lets the flow continue; on success
 * it opens the kept login URI in a new Custom Tab. The fields are the only link between the two
 * calls, so a callback must reach the same instance as its launch, and every callback resets them.
 */
#nullable enable
namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using AndroidX.Browser.CustomTabs;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
    using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
    using global::Microsoft.Maui.ApplicationModel;
    using IdentityModel.OidcClient;
    using Newtonsoft.Json;

    internal class AuthenticationCoordinator : IAuthenticatedAppLauncher
    {
        private readonly Lazy<IMainThreadDispatcher> dispatcherService;
        private readonly Lazy<IAuthenticationService2> authenticationService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IExtendedDialogService> loader;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IAnalyticsTracker> eventPublisher;
        /// <summary>
        /// Non-null only between a launch and the next callback; null means no login is pending.
        /// </summary>
        private AuthorizeState? currentAuthState;
        private Uri? currentLoginUri;

        public AuthenticationCoordinator(
            Lazy<IMainThreadDispatcher> dispatcherService,
            Lazy<IAuthenticationService2> authenticationService,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IExtendedDialogService> loader,
            Lazy<ILoggingService> loggingService,
            Lazy<IAnalyticsTracker> eventPublisher)
        {
            this.dispatcherService = dispatcherService;
            this.authenticationService = authenticationService;
            this.secureKeyStore = secureKeyStore;
            this.loader = loader;
            this.loggingService = loggingService;
            this.eventPublisher = eventPublisher;
        }

        public async Task LaunchAuthenticatedAppAsync(AuthorizeState loginState, Uri loginUri)
        {
            // The store entry is deleted before the new state is written, and the fields are set
            // only after both awaits finish.
            await this.ClearAuthStateAsync().ConfigureAwait(false);
            await this.StoreAuthStateAsync(loginState).ConfigureAwait(false);

            this.currentAuthState = loginState;
            this.currentLoginUri = loginUri;

            var launchIntent = new CustomTabsIntent
                .Builder()
                .Build();

            // NoHistory keeps the tab's activity off the back stack once the user leaves it.
            launchIntent.Intent.AddFlags(ActivityFlags.NoHistory);
            // Falls back to the application context when no activity is current.
            var applicationContext = Platform.CurrentActivity ?? Application.Context;

            // LaunchUrl starts UI, so it is marshalled onto the main thread.
            await this.dispatcherService.Value.InvokeOnMainThreadAsync(() =>
            {
                launchIntent.LaunchUrl(applicationContext, global::Android.Net.Uri.Parse(loginState.StartUrl));
            }).ConfigureAwait(true);
        }

        public async Task<CallbackResult> CallbackReceivedAsync(string receivedUrl, bool suppressWait)
        {
            // Starts as Failure, so an early return reports Failure.
            var loginResult = CallbackResult.Failure;

            try
            {
                if (suppressWait)
                {
                    await this.loader.Value.ShowWaitAsync().ConfigureAwait(false);
                }

                await this.ClearAuthStateAsync().ConfigureAwait(false);

                // A callback with no pending launch returns Failure without calling the
                // authentication service, for example a second callback after one launch.
                if (this.currentAuthState == null || this.currentLoginUri == null)
                {
                    return loginResult;
                }

                loginResult = await this.authenticationService.Value.CanContinueWithAuthStateAsync(this.currentAuthState, new Uri(receivedUrl)).ConfigureAwait(false);

                if (loginResult == CallbackResult.Success)
                {
                    var launchIntent = new CustomTabsIntent
                        .Builder()
                        .Build();

                    var applicationContext = Platform.CurrentActivity ?? Application.Context;
                    await this.dispatcherService.Value.InvokeOnMainThreadAsync(() =>
                    {
                        // The null check above makes the null-forgiving operator hold, because the
                        // field is cleared only in finally, after this runs.
                        launchIntent.LaunchUrl(applicationContext, global::Android.Net.Uri.Parse(this.currentLoginUri!.AbsoluteUri));
                    }).ConfigureAwait(true);
                }
            }
            catch (Exception ex)
            {
                loginResult = CallbackResult.Failure;
                // Analytics gets only the exception message, while the logging service gets the
                // whole exception.
                this.eventPublisher.Value.LogEvent("LoginTokenCallback-Error", new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("Exception", ex.Message) });
                await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
            }
            finally
            {
                // Runs after success, failure, early return and exceptions, so each launch is good
                // for at most one callback.
                this.currentAuthState = null;
                this.currentLoginUri = null;

                // Uses the same flag that showed the wait, so a dismiss happens only after a show.
                if (suppressWait)
                {
                    await this.loader.Value.DismissWaitAsync().ConfigureAwait(false);
                }
            }

            return loginResult;
        }

        private async Task ClearAuthStateAsync()
        {
            await this.secureKeyStore.Value.DeleteItemAsync(ResourceStrings.GetString(1119)).ConfigureAwait(false);
        }

        private async Task StoreAuthStateAsync(AuthorizeState authState)
        {
            // Newtonsoft serializes the whole state to a JSON string, and that string is stored
            // under a key taken from ResourceStrings.
            await this.secureKeyStore.Value.SaveStringAsync(ResourceStrings.GetString(1181), JsonConvert.SerializeObject(authState)).ConfigureAwait(false);
        }
    }
}

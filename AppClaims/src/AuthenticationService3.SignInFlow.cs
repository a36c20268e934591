/*
 * Handles what follows sign-in: it logs the sign-in result to analytics, shows an error dialog on
 * failure and navigates on. Other methods route after a permission outcome, detect
 * insecure-connection errors, restore cached entries from the secure store into sessionTokenHolder
 * and re-run the login check. Several steps first await WaitForIdleAsync. The account sync then
 * waits for loginLock before finishing.
 */
namespace App.Claims {
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal sealed partial class AuthenticationService3 : ILogoutService, IAuthenticationService {
        private async Task ApplyUserStateAsync(AuthResult session) {
            await WaitForIdleAsync();
            LoadMode? state = session?.Kind == LoadMode.Cancelled ? LoadMode.Failed : session?.Kind;
            if (!state.HasValue) {
                state = LoadMode.Failed;
            }
            var analytics = analyticsService.Value;
            var eventName = AnalyticsEvents.SignInResult;
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            var detailsKey = AnalyticsEvents.SignInDetails;
            // The detail value joins two resource strings with the state and the session message;
            // a null session gives an empty message.
            parameters.Add(new KeyValuePair<string, string>(detailsKey, $"{ResourceStrings.GetString(57654)}{state}{ResourceStrings.GetString(57727)}{session?.Message}"));
            analytics.LogEvent(eventName, parameters, false, false, null);
            if (state == LoadMode.Failed) {
                await policyLinker.Value.ShowMessage(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SignInErrorDescription, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.SignInErrorTitle, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OkButton, default(System.Action));
            }
            // Navigation runs after the dialog is awaited, on both success and failure.
            navigationService.Value.NavigateTo(ResourceStrings.GetString(57739), false);
        }

        private async Task ProcessUserStateAsync(PermissionStatus2 outcome) {
            await policyLinker.Value.DismissWaitAsync();
            // Only Second logs the session event and takes the first route; every other value goes
            // to the error page with TechnicalError.
            if (outcome == PermissionStatus2.Second) {
                LogSessionEvent(StringTable.Text088, null, null);
                navigationService.Value.NavigateTo(ResourceStrings.GetString(58113));
            }
            else {
                navigationService.Value.NavigateTo(ResourceStrings.GetString(58141), OnboardingErrorViewModel.ErrorReason.TechnicalError);
            }
        }

        public async Task<bool> CheckSecureConnectionAsync(System.Exception exception) {
            // Returns true only for an InvalidOperationException wrapping an ApiSecurityException,
            // after the dialog is dismissed; false lets callers handle the error another way.
            if (exception is System.InvalidOperationException && exception.InnerException is Bravavel.Mobile.MyBravavel.Core.Networking.ApiSecurityException) {
                await policyLinker.Value.ShowMessage(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ConnectionNotSecureDescription, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ConnectionNotSecureTitle, Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.OkButton, default(System.Action));
                return true;
            }
            return false;
        }

        private async Task RestoreCachedEntriesAsync() {
            try {
                var json = await ((IDataStore)secureKeyStore.Value).GetStringAsync(ResourceStrings.GetString(58195));
                if (string.IsNullOrEmpty(json)) {
                    return;
                }
                // Malformed JSON is swallowed by the JsonException catch and leaves the holder
                // unchanged; other exceptions still propagate.
                var entries = Newtonsoft.Json.JsonConvert.DeserializeObject<PolicyDictionary>(json);
                if (entries != null) {
                    foreach (var (key, entry) in entries) {
                        // TryAdd keeps any entry already present for a key, so restored values
                        // never replace current ones.
                        sessionTokenHolder.TryAdd(key, entry);
                    }
                }
            }
            catch (Newtonsoft.Json.JsonException) {
            }
        }

        private async Task RefreshLoginStateAsync() {
            // The flag is cleared first so the check starts from a signed-out state.
            isAuthenticated = false;
            await CheckLoginStateAsync(false);
        }

        private async Task SyncAccountUnderLockAsync() {
            await SyncAccountStateAsync();
            try {
                // Taking loginLock makes this return only after any current holder releases it and
                // the service is idle.
                await loginLock.WaitAsync();
                await WaitForIdleAsync();
            }
            finally {
                loginLock.Release();
            }
        }
    }
}

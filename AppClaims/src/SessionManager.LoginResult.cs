/*
 * Handles the session manager's login and reload steps. A login result first resets the session,
 * and a cancelled or missing result counts as failed; the source and message are then logged, and
 * a failure shows an error snack bar. Failure navigation hides the wait indicator before picking a
 * page. Stored JSON entries are merged into the session's dictionary, and a reload refreshes the
 * token before resetting under the token lock.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed partial class SessionManager : ISessionService, IPolicyLinking
    {
        private async Task HandleLoginResultAsync(DownloadResult result)
        {
            await ResetAsync();
            // A null result yields no value here and is set to failed just below, so the log never
            // records an empty source.
            LoadMode? source = ((result != null) && (result.Kind == LoadMode.Cancelled)) ? LoadMode.Failed : result?.Kind;
            var fallback = source.GetValueOrDefault();
            if (!source.HasValue)
            {
                fallback = LoadMode.Failed;
                source = fallback;
            }
            analyticsService.Value.LogEvent(StringTable.Text036, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text014, $"Login Source: {source}{StringTable3.Get(38553)}{result?.Message}")
            });
            if (source == LoadMode.Failed)
            {
                lazySyncService.Value.ShowSnackBar(AppResources.LoginError, SnackBarStyle.Default);
            }
        }

        private async Task NavigateOnFailureAsync(PermissionStatus2 reason)
        {
            await lazySyncService.Value.DismissWaitAsync();
            // Only the Second status is logged and takes this route; every other reason opens the
            // page with a technical error reason.
            if (reason == PermissionStatus2.Second)
            {
                LogSessionEvent(StringTable2.Text087, null, null);
                lazyPolicyService.Value.NavigateTo(StringTable3.Get(38484));
            }
            else
            {
                lazyPolicyService.Value.NavigateTo(StringTable3.Get(38436), ErrorViewModel.ErrorReason.TechnicalError);
            }
        }

        private async Task LoadCachedEntriesAsync()
        {
            string json = await lazyStorageService.Value.GetStringAsync(StringTable3.Get(38411));
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            try
            {
                // A JSON literal null deserializes to null and is skipped by this pattern.
                if (JsonConvert.DeserializeObject<EntryDictionary>(json) is { } entries)
                {
                    foreach (var (key, entry) in entries)
                    {
                        // TryAdd leaves keys already present untouched, so existing entries win
                        // over stored ones.
                        sessionLock2.TryAdd(key, entry);
                    }
                }
            }
            catch (JsonException)
            {
                // Do nothing as the format wasn't correct
            }
        }

        private async Task StartLoginAsync()
        {
            isGuestSession = false;
            await SetLoggingOutAsync(false);
        }

        private async Task ReloadSessionAsync()
        {
            await RefreshTokenAsync();
            await tokenLock.WaitAsync();
            try
            {
                await ResetAsync();
            }
            finally
            {
                // Released in finally so a failing reset does not leave the token lock held.
                tokenLock.Release();
            }
        }
    }
}

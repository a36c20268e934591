/*
 * Handles home screen actions: dismissing the current banner, logging out, and routing to pages
 * after feature checks. Each routing method checks a flag through a lazily created service. When
 * the flag is off, it navigates straight to a fallback page. When it is on, it navigates with a
 * backstack. Each routing method returns true on every path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        private async Task SaveStateAsync(bool isForced)
        {
            // The banner is copied to a local so it can still be used after the property is
            // cleared below.
            var bannerMessage = BannerMessage;
            if (bannerMessage != null)
            {
                // The key joins a looked-up prefix with the banner id, so each banner's dismissal
                // time is stored separately.
                await MembersServiceLazy.Value.SaveDateTimeAsync(
                    StringTable3.Get(45713) + bannerMessage.BannerMessageId.ToString(),
                    DateTime.UtcNow);
                BannerMessage = null;
                await Task.Delay(TimeSpan.FromMilliseconds(500));
                // Forced saves stop after clearing the banner. Otherwise the cover is refreshed as
                // visible only for ReasonCode.Second banners that IsItemVisibleAsync confirms, and
                // the && skips that check for other types.
                if (!isForced)
                {
                    var isVisible = bannerMessage.BannerMessageType == ReasonCode.Second
                        && await IsItemVisibleAsync(bannerMessage);
                    await RefreshCoverAsync(isVisible);
                }
            }
        }

        private async Task LogoutAsync()
        {
            // The lock keeps the logout call from overlapping other holders of CoverFilter, and
            // the using releases it even if the call throws.
            using (await CoverFilter.LockAsync())
            {
                await AnalyticsLazy.Value.LogoutAsync();
            }
        }

        private async Task<bool> IsValidCodeAsync(string returnRoute)
        {
            if (!await BannerServiceLazy.Value.IsDigitalCardFeatureOnAsync())
            {
                ClaimsServiceLazy.Value.NavigateTo(StringTable3.Get(45642));
                return true;
            }

            await ClaimsServiceLazy.Value.NavigateToWithBackstackAsync(
                StringTable3.Get(45642),
                null,
                returnRoute,
                null);
            return true;
        }

        private async Task<bool> ConfirmSelectionAsync(bool forceReload)
        {
            if (!await ProviderServiceLazy.Value.IsFeatureOnAsync())
            {
                ClaimsServiceLazy.Value.NavigateTo(StringTable3.Get(45645));
                return true;
            }

            // A forced reload navigates only when that page is not already current, which avoids a
            // repeated navigation.
            if (forceReload)
            {
                if (ClaimsServiceLazy.Value.CurrentPageKey != StringTable3.Get(45632))
                {
                    ClaimsServiceLazy.Value.NavigateTo(StringTable3.Get(45632));
                }
            }
            else
            {
                await ClaimsServiceLazy.Value.NavigateToWithBackstackAsync(
                    StringTable3.Get(45632),
                    new[] { StringTable3.Get(45645) },
                    null,
                    null);
            }

            // The event is logged in both branches, but not when the feature is off, because that
            // path returns earlier.
            analyticsService.Value.LogEvent(StringTable.Text358, new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(StringTable.Text011, StringTable.Text369),
            }, false, false, null);
            return true;
        }

        private async Task<bool> CheckReferralAsync(string pendingRoute)
        {
            // Both checks start before any await, so they run concurrently. The later awaits only
            // read results that are already finished, and a false from either one leads to the
            // fallback page.
            var cardTask = IsEligibleAsync();
            var paymentTask = OshcServiceLazy.Value.IsPaymentFeatureOnAsync();
            await Task.WhenAll(cardTask, paymentTask);
            var cardEnabled = await paymentTask;
            var isEligible = await cardTask;

            if (!cardEnabled || !isEligible)
            {
                ClaimsServiceLazy.Value.NavigateTo(StringTable3.Get(41792));
                return true;
            }

            await Task.Delay(1000);
            await ClaimsServiceLazy.Value.NavigateToWithBackstackAsync(
                StringTable3.Get(41816),
                new[] { StringTable3.Get(41792) },
                pendingRoute,
                null);
            return true;
        }
    }
}

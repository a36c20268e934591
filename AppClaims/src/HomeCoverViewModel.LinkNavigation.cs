/*
 * Routes link taps from the home cover screen to other screens. Each handler picks a plain
 * navigation or a backstack-aware one depending on asynchronous feature checks on injected lazy
 * services. Each public handler resolves to true on every path shown, so callers can treat the
 * result as "handled". Payment links go through a private helper that runs two checks in parallel
 * before deciding. Chat links may dismiss to the root and show a wait indicator for two seconds
 * before launching chat.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace App.Claims
{
    /// <summary>
    /// HomeCoverViewModel class.
    /// </summary>
    public partial class HomeCoverViewModel : DeactivatableBase, IClaimServiceSelectionView, IAccountSessionService
    {
        /// <summary>
        /// Handles Digital card navigation for Claims link.
        /// </summary>
        /// <returns>boolean value.</returns>
        public async Task<bool> HandleCaseMamanagementLinkNavigation(string sourceScreenName)
        {
            // When the digital card feature is off, this falls back to a plain navigation to the
            // same resource route, and sourceScreenName is not used.
            if (!await this.benefitsSource.Value.IsDigitalCardFeatureOnAsync())
            {
                ((NavigationService)this.lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(14303));
                return true;
            }

            // When the feature is on, the same route is pushed with sourceScreenName as the back
            // target.
            await this.lazyNavigator.Value.NavigateToWithBackstackAsync(ResourceStrings.GetString(14303), null, sourceScreenName, null);

            return true;
        }

        /// <summary>
        /// Handle Payment Navigation.
        /// </summary>
        /// <returns>boolean value.</returns>
        public async Task<bool> HandlePaymentLinkNavigation(string routeName)
        {
            // Delegates so that routeName becomes the return route of the payments backstack.
            return await this.ConfirmActionAsync(routeName);
        }

        /// <summary>
        /// Navigates to the payments screen when both checks pass.
        /// </summary>
        /// <returns>boolean value.</returns>
        private async Task<bool> ConfirmActionAsync(string returnRoute)
        {
            // Both checks are started before either is awaited, so they run concurrently, and
            // WhenAll then waits for both.
            Task<bool> cardTask = this.HasPendingChangesAsync();
            Task<bool> paymentTask = this.membershipSource.Value.IsPaymentFeatureOnAsync();
            await Task.WhenAll(cardTask, paymentTask);
            bool cardResult = await paymentTask;
            bool pendingResult = await cardTask;
            // cardResult holds the payment-feature result and pendingResult holds the
            // HasPendingChangesAsync result. If either is false, only the plain navigation to
            // resource 12616 happens.
            if (!cardResult || !pendingResult)
            {
                ((NavigationService)this.lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(12616));
                return true;
            }

            await Task.Delay(1000);
            // When both checks are true, this pauses one second, then pushes route 12621 with
            // 12616 beneath it in the backstack and returnRoute as the return target.
            await this.lazyNavigator.Value.NavigateToWithBackstackAsync(ResourceStrings.GetString(12621), new string[] { ResourceStrings.GetString(12616) }, returnRoute, null);

            return true;
        }

        /// <summary>
        /// Navigation with chat.
        /// </summary>
        /// <param name="startChat">Whether chat is launched directly.</param>
        /// <param name="chatOptions">Launch chat details.</param>
        /// <returns>Bool value.</returns>
        public async Task<bool> HandleChatNavigation(bool startChat, IDictionary<string, string> chatOptions)
        {
            if (await this.digitalCardService.Value.IsFeatureOnAsync())
            {
                if (startChat)
                {
                    // With startChat set, the reset-and-launch sequence runs only when chat is not
                    // already visible.
                    if (!this.digitalCardService.Value.CheckIfChatIsVisible())
                    {
                        this.digitalCardService.Value.CloseChatWindow();
                        // After closing chat and returning to the root, a wait indicator is shown
                        // for a fixed two seconds before chat is launched with chatOptions.
                        await this.lazyNavigator.Value.DismissToRootAsync();
                        await this.rebateSource.Value.ShowWaitAsync();
                        await Task.Delay(2000);
                        await this.rebateSource.Value.DismissWaitAsync();

                        await this.digitalCardService.Value.InitialiseAndLaunchChatAsync(chatOptions);
                    }
                }
                else
                {
                    // Without startChat, this first pushes route 12393, then runs the same close,
                    // dismiss-to-root, wait and launch sequence.
                    await this.lazyNavigator.Value.NavigateToWithBackstackAsync(ResourceStrings.GetString(12393), null, null, null);
                    this.digitalCardService.Value.CloseChatWindow();
                    await this.lazyNavigator.Value.DismissToRootAsync();
                    await this.rebateSource.Value.ShowWaitAsync();
                    await Task.Delay(2000);
                    await this.rebateSource.Value.DismissWaitAsync();

                    await this.digitalCardService.Value.InitialiseAndLaunchChatAsync(chatOptions);
                }

                // Logged on every feature-on path, including when startChat was set and chat was
                // already visible, so nothing was launched.
                this.coverStateSource.Value.LogEvent(AnalyticsEvents.LiveChatLaunched, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(AnalyticsEvents.Action, AnalyticsEvents.Navigation) }, false, false, null);
            }
            else
            {
                ((NavigationService)this.lazyNavigator.Value).NavigateTo(ResourceStrings.GetString(12393));
            }

            return true;
        }
    }
}

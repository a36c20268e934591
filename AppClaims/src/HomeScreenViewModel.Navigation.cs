/*
 * Private async helpers of the home screen view model that call services, show dialogs and route
 * the user, each service reached through a lazy field's Value. One shows a sign-out prompt whose
 * text depends on whether the telemetry queue holds items. Another checks the payment feature flag
 * behind a wait indicator, then picks a membership refresh, a payment page or an error dialog from
 * the current payment details. A path check trims slashes and hands known paths to other checks,
 * and a last helper asks the settings store for the current policy.
 */
using Bravavel.Chat.Payment.Constants;
using Bravavel.Chat.Payment.Core.Interfaces;
using Bravavel.Core.Logging;
using Bravavel.Mobile.MyBravavel.Core.Data.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    /// <summary>
    /// Home Screen View Model.
    /// </summary>
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        /// <summary>
        /// Handle Sign out.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task SyncPreferencesAsync()
        {
            // Queued items switch the prompt to the file-deletion message; ToggleAutoRenewAsync is
            // passed to ShowMessage as the callback.
            bool isFormSavedLocally = await this.TelemetryLazy.Value.HasItemsInQueueAsync();
            await this.SettingsServiceLazy.Value.ShowMessage(
                    isFormSavedLocally ? AppResources.MenuSignoutFileDeletionMessage : AppResources.MainMenuUpliftSignoutMessage,
                    AppResources.MainMenuUpliftSignoutTitle,
                    AppResources.MenuSignOut,
                    AppResources.CancelButton,
                    this.ToggleAutoRenewAsync);
        }

        /// <summary>
        /// Check member premium service.
        /// </summary>
        /// <param name="isPremiumService">Is premium service.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task LoadDetailsAsync(bool isPremiumService)
        {
            // The wait indicator covers only the feature check and is dismissed before any dialog
            // or navigation below.
            await this.SettingsServiceLazy.Value.ShowWaitAsync();
            var serviceStatus = await this.OshcServiceLazy.Value.IsPaymentFeatureOnAsync();

            await this.SettingsServiceLazy.Value.DismissWaitAsync();

            // The flag is kept on the view model as well as deciding the branch below.
            this.IsPaymentServiceToggledOn = serviceStatus;

            if (this.IsPaymentServiceToggledOn)
            {
                PaymentDetails3 paymentDetails = await this.OshcServiceLazy.Value.GetCurrentPaymentDetailsAsync();

                if (paymentDetails != null)
                {
                    // With no paid-to date the membership is refreshed with true; a direct debit
                    // whose date is not in the future refreshes with false. Otherwise the user is
                    // sent to ManageMyPayment when isPremiumService is true, else MakePayment; for
                    // example a premium member on direct debit with a future date lands on
                    // ManageMyPayment.
                    if (!paymentDetails.DatePaidTo.HasValue)
                    {
                        await this.RefreshMembershipAsync(true);
                    }
                    else if (paymentDetails.PaymentOption == PaymentOption.DirectDebit)
                    {
                        bool isInFuture = await this.OshcServiceLazy.Value.CheckUserDirectDebitDateIsInFutureAsync(false);

                        if (!isInFuture)
                        {
                            await this.RefreshMembershipAsync(false);
                        }
                        else
                        {
                            this.ClaimsServiceLazy.Value.NavigateTo(isPremiumService ? MyBravavelNavigationWebPath.ManageMyPayment : MyBravavelNavigationWebPath.MakePayment);
                        }
                    }
                    else
                    {
                        this.ClaimsServiceLazy.Value.NavigateTo(isPremiumService ? MyBravavelNavigationWebPath.ManageMyPayment : MyBravavelNavigationWebPath.MakePayment);
                    }
                }
                else
                {
                    // Missing payment details lead to the technical issues dialog with no
                    // navigation.
                    await this.SettingsServiceLazy.Value.ShowTechnicalIssuesDialogAsync(null);
                }
            }
            else
            {
                // With the feature off, an analytics event with no properties is logged before the
                // same dialog.
                this.LogAnalyticsEvent(StringTable.Text274, Array.Empty<KeyValuePair<string, string>>());
                await this.SettingsServiceLazy.Value.ShowTechnicalIssuesDialogAsync(null);
            }
        }

        /// <summary>
        /// Checks if url should be opened as an external link.
        /// </summary>
        /// <param name="webViewPath">The web view path.</param>
        /// <param name="forceRefresh">Whether to force a refresh.</param>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task<bool> IsExternalLinkAsync(string webViewPath, bool forceRefresh)
        {
            try
            {
                if (string.IsNullOrEmpty(webViewPath))
                {
                    return false;
                }

                // Trim strips only leading and trailing slashes, so "/claimForm/" becomes
                // "claimForm" while inner slashes stay.
                webViewPath = webViewPath.Contains('/') ? webViewPath.Trim('/') : webViewPath;

                // claimForm and onlinePromiseToPay must match the whole path, ignoring case;
                // ClaimStatus only needs to appear anywhere in it, so "claims/ClaimStatus/7"
                // matches.
                if (string.Equals("claimForm", webViewPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return await this.IsValidCodeAsync(webViewPath);
                }
                else if (webViewPath.Contains("ClaimStatus", StringComparison.InvariantCultureIgnoreCase))
                {
                    return await this.HasPromoCodeAsync(webViewPath);
                }
                else if (string.Equals("onlinePromiseToPay", webViewPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return await this.ConfirmSelectionAsync(forceRefresh);
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks is logged and swallowed, so the caller gets false.
                await this.ExtrasServiceLazy.Value.LogHandledExceptionAsync(ex);
            }

            // Paths that match none of the three cases also give false.
            return false;
        }

        /// <summary>
        /// Gets the current policy of the member.
        /// </summary>
        /// <returns>A <see cref="Task"/> representing the asynchronous operation.</returns>
        private async Task SyncAsync()
        {
            // The returned policy is not used here.
            await this.SettingsStoreLazy.Value.GetCurrentPolicyAsync();
        }
    }
}

/*
 * Builds the title and HTML body for a popup that describes either exclusions or co-payments.
 * ShowPopup records the popup type and starts a background load. The load takes an async lock and
 * shows a wait indicator. It then picks the title from resources and fetches an HTML template from
 * configuration. For co-payments it fills the template's placeholders with table rows and an
 * amount from the modality service. Both results reach the bindable properties through the
 * main-thread dispatcher, and the indicator is dismissed at the end.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.MyBravavel.Core.Services.DialogService;

namespace App.Claims
{
    public sealed class PopupViewModel : ViewModelBase
    {
        /// <summary>
        /// Popup screen Identifier.
        /// </summary>
        public const string PopupScreenKey = "popupScreen";
        /// <summary>
        /// Tokens in the configured co-payment template: SetCoPaymentContentAsync replaces the
        /// first with the generated table rows and the second with the formatted OVC amount.
        /// </summary>
        private const string CoPaymentPlaceholder = "<coPaymentList/>";
        private const string OvcPlaceholder = "<coPaymentAmount/>";

        /// <summary>
        /// CoPayment table holder
        /// </summary>
        private const string CoPaymentTableView = "<div class='div-table-row'>" +
                                                    "<div class='div-table-col'>{0}</div>" +
                                                    "<div class='div-table-col'>{1}</div>" +
                                                "</div>";

        /// <summary>
        /// Each service is resolved through Value on first use, which happens inside the background
        /// load rather than in the constructor.
        /// </summary>
        private readonly Lazy<IModalityService> coPaymentService;
        private readonly Lazy<IUserFeedbackService> userFeedbackService;
        private readonly Lazy<IConfigurationService> configurationService;
        private readonly Lazy<IExceptionLogger> logger;
        private readonly Lazy<IMainThreadDispatcher> mainThread;
        /// <summary>
        /// Written by ShowPopup and read later by the queued load, so a load reads the type current
        /// when it acquires the lock, not when it was started.
        /// </summary>
        private PopupScreenType popupScreenType;
        private string popupScreenTitle;
        private string popupScreenHtmlContent;
        /// <summary>
        /// Serialises loads so overlapping ShowPopup calls run one at a time and their show/dismiss
        /// of the wait indicator and property writes do not interleave.
        /// </summary>
        private readonly AsyncLock asyncLock = new AsyncLock();

        public PopupViewModel(Lazy<IModalityService> coPaymentService, Lazy<IUserFeedbackService> userFeedbackService, Lazy<IConfigurationService> configurationService, Lazy<IExceptionLogger> logger, Lazy<IMainThreadDispatcher> mainThread)
        {
            this.coPaymentService = coPaymentService;
            this.userFeedbackService = userFeedbackService;
            this.configurationService = configurationService;
            this.logger = logger;
            this.mainThread = mainThread;
        }

        /// <summary>
        /// Gets the Title to show in the top of the screen.
        /// </summary>
        public string PopupScreenTitle
        {
            get
            {
                return this.popupScreenTitle;
            }

            // Private, so only the background load changes the title.
            private set
            {
                this.SetProperty(ref this.popupScreenTitle, value);
            }
        }

        /// <summary>
        /// Gets the Html content to render in the web view.
        /// </summary>
        public string PopupScreenContent
        {
            get
            {
                return this.popupScreenHtmlContent;
            }

            private set
            {
                this.SetProperty(ref this.popupScreenHtmlContent, value);
            }
        }

        /// <summary>
        /// Returns before any content is loaded; the title and content properties change later,
        /// once the background load runs.
        /// </summary>
        public void ShowPopup(PopupScreenType popupScreenType)
        {
            this.popupScreenType = popupScreenType;
            this.UpdatePopupScreenContent();
        }

        private async Task<string> GetExclusionsDescriptionAsync()
        {
            return await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ExclusionsDescription);
        }

        private async Task<string> GetCoPaymentDescriptionAsync()
        {
            return await this.configurationService.Value.GetStringAsync(ConfigurationKeys.CoPaymentDescription);
        }

        /// <summary>
        /// Maps the stored type to a resource string; any type other than Exclusions or CoPayment
        /// gets an empty title.
        /// </summary>
        private string GetPopupTitle()
        {
            switch (this.popupScreenType)
            {
                case PopupScreenType.Exclusions:
                    return AppResources.PopupExclusionsTitle;
                case PopupScreenType.CoPayment:
                    return AppResources.PopupCopaymentTitle;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// For example, a domestic list with two non-null items yields two row divs concatenated in
        /// list order, each holding the year and its formatted amount. Null items are skipped. When
        /// the result or its list is null, both placeholders become empty strings.
        /// </summary>
        private async Task<string> SetCoPaymentContentAsync()
        {
            try
            {
                var content = await this.GetCoPaymentDescriptionAsync();
                var coPaymentContent = string.Empty;
                var ovcResult = string.Empty;
                var coPayment = await this.coPaymentService.Value.GetCoPaymentAsync();

                if (coPayment?.DomesticList != null)
                {
                    foreach (var coPaymentItem in coPayment.DomesticList)
                    {
                        if (coPaymentItem != null)
                        {
                            coPaymentContent = coPaymentContent + string.Format(CoPaymentTableView, coPaymentItem.Year, DecimalExtensions.ToCurrencyWithCents(coPaymentItem.CoPaymentAmount));
                        }
                    }

                    // The OVC amount is formatted only when the domestic list exists; otherwise
                    // its placeholder is replaced with an empty string.
                    ovcResult = DecimalExtensions.ToCurrencyWithCents(coPayment.OvcAmount);
                }

                // String.Replace substitutes every occurrence of each token, so the template may
                // repeat a placeholder.
                return content.Replace(CoPaymentPlaceholder, coPaymentContent).Replace(OvcPlaceholder, ovcResult);
            }
            catch (Exception ex)
            {
                // On any failure the template is fetched again and its placeholders are stripped,
                // so no raw placeholder tags reach the web view.
                await this.logger.Value.LogHandledExceptionAsync(ex);
                var content = await this.GetCoPaymentDescriptionAsync();
                return content.Replace(CoPaymentPlaceholder, string.Empty).Replace(OvcPlaceholder, string.Empty);
            }
        }

        private void UpdatePopupScreenContent()
        {
            // Loading runs on the thread pool and is not awaited, so ShowPopup returns at once; a
            // fault in it is logged. The property setters are marshalled back to the main thread below.
            TaskExtensions.ObserveExceptions(Task.Run(async () =>
            {
                using (await this.asyncLock.LockAsync())
                {
                    await this.userFeedbackService.Value.ShowWaitAsync();
                    try
                    {
                        var popupScreenTitle = this.GetPopupTitle();
                        // The title is published before the content lookup, so it appears while
                        // the body is still loading.
                        await this.mainThread.Value.InvokeOnMainThreadAsync(() => this.PopupScreenTitle = popupScreenTitle);
                        var popupScreenContent = string.Empty;

                        // Types other than Exclusions and CoPayment leave the content as an empty
                        // string.
                        if (this.popupScreenType == PopupScreenType.Exclusions)
                        {
                            popupScreenContent = await this.GetExclusionsDescriptionAsync();
                        }
                        else if (this.popupScreenType == PopupScreenType.CoPayment)
                        {
                            popupScreenContent = await this.SetCoPaymentContentAsync();
                        }

                        await this.mainThread.Value.InvokeOnMainThreadAsync(() => this.PopupScreenContent = popupScreenContent);
                    }
                    finally
                    {
                        // Dismissed even when a lookup throws, so the wait indicator never stays
                        // shown; the lock is released by the using block.
                        await this.userFeedbackService.Value.DismissWaitAsync();
                    }
                }
            }), this.logger);
        }
    }
}

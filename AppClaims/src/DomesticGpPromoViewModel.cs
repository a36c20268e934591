/*
 * Backs a dismissible connected care promo prompt. Each of its three commands logs an analytics
 * event, then StopLoadingAsync saves the user's opt-out choice and a last-shown time, and on the
 * main thread runs the prompt's success callback. Learn more also opens the care URL. The display
 * text and care type are read again from the membership session on every access. Analytics
 * properties are rebuilt from the membership for each event.
 */
using System;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Preferences.UserPreferences;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using CareType = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.ConnectedCareType;

namespace App.Claims
{
    public sealed class DomesticGpPromoViewModel : ViewModelBase
    {
        public const string PromoId = "connectedcare.domesticgp.promo";

        /// <summary>
        /// Each dependency is wrapped in Lazy, so its service is not created until its Value is
        /// first read.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> myBravavelApp;
        private readonly Lazy<IDeviceService> webBrowserHelper;
        private readonly Lazy<FallbackStoreFactory> preferenceStoreFactory;
        private readonly Lazy<IPolicyService> policyService;
        private readonly Lazy<IMembershipSession> app;
        private readonly Lazy<IExceptionLogger> exceptionLogger;
        private readonly Lazy<IStorageService> storageService;
        private readonly Lazy<IAnalyticsService> analyticsLogger;
        /// <summary>
        /// These back the command properties and are created on first access through ??=, so each
        /// property returns the same instance afterwards.
        /// </summary>
        private RelayCommand<OptOutPrompt> closeCommand;
        private RelayCommand<OptOutPrompt> okCommand;
        private RelayCommand<OptOutPrompt> learnMoreCommand;

        public DomesticGpPromoViewModel(
            Lazy<FallbackStoreFactory> preferenceStoreFactory,
            Lazy<IMainThreadDispatcher> myBravavelApp,
            Lazy<IDeviceService> webBrowserHelper,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMembershipSession> app,
            Lazy<IPolicyService> policyService,
            Lazy<IStorageService> storageService,
            Lazy<IAnalyticsService> analyticsLogger)
        {
            this.preferenceStoreFactory = preferenceStoreFactory;
            this.myBravavelApp = myBravavelApp;
            this.webBrowserHelper = webBrowserHelper;
            this.policyService = policyService;
            this.app = app;
            this.exceptionLogger = exceptionLogger;
            this.storageService = storageService;
            this.analyticsLogger = analyticsLogger;
        }

        public RelayCommand<OptOutPrompt> CloseCommand => this.closeCommand ??= new RelayCommand<OptOutPrompt>(this.OnClose);

        /// <summary>
        /// Logs the close event, then saves the opt-out choice and completes the prompt through
        /// StopLoadingAsync.
        /// </summary>
        private async void OnClose(OptOutPrompt prompt)
        {
            this.analyticsLogger.Value.LogEvent(StringTable.Text155, this.GetAnalyticsLogEventProperties(), false, true, null);
            await this.StopLoadingAsync(prompt);
        }

        public RelayCommand<OptOutPrompt> OkCommand => this.okCommand ??= new RelayCommand<OptOutPrompt>(this.OnOk);

        /// <summary>
        /// Same flow as OnClose. Only the analytics event key differs.
        /// </summary>
        private async void OnOk(OptOutPrompt prompt)
        {
            this.analyticsLogger.Value.LogEvent(StringTable.Text156, this.GetAnalyticsLogEventProperties(), false, true, null);
            await this.StopLoadingAsync(prompt);
        }

        public RelayCommand<OptOutPrompt> LearnMoreCommand => this.learnMoreCommand ??= new RelayCommand<OptOutPrompt>(this.OnLearnMore);

        /// <summary>
        /// Logs the learn-more event first, so it is recorded even if the later steps throw.
        /// </summary>
        private async void OnLearnMore(OptOutPrompt prompt)
        {
            this.analyticsLogger.Value.LogEvent(StringTable.Text157, this.GetAnalyticsLogEventProperties(), false, true, null);

            try
            {
                var connectedCareItem = this.app.Value.GetDomesticGpConnectedCareItem();
                var connectedCareUrl = string.Empty;

                // A URL is taken only for the two GP types. A null item or any other type leaves
                // it empty, and OpenUrl ignores an empty URL, but the prompt is still completed.
                if (connectedCareItem is not null)
                {
                    switch (connectedCareItem.ConnectedCareType)
                    {
                        case CareType.InternationalGp:
                            connectedCareUrl = connectedCareItem.ConnectedCareUrl;
                            break;
                        case CareType.DomesticGp:
                            connectedCareUrl = connectedCareItem.ConnectedCareUrl;
                            break;
                        default:
                            connectedCareUrl = string.Empty;
                            break;
                    }
                }

                // The URL is opened as the custom action, so it runs on the main thread after the
                // prompt's success callback has finished.
                await this.StopLoadingAsync(
                    prompt: prompt,
                    customInput: new Action(() => this.OpenUrl(connectedCareUrl)));
            }
            catch (Exception ex)
            {
                // Errors from the session lookup, the preference save or the main-thread work are
                // logged as handled and not rethrown.
                await this.exceptionLogger.Value.LogHandledExceptionAsync(ex);
            }
        }

        /// <summary>
        /// Opens nothing for an empty string or a URL that is not absolute. For example, a relative
        /// "/care" fails TryCreate and is skipped.
        /// </summary>
        private void OpenUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (Uri.TryCreate(uriString: url, uriKind: UriKind.Absolute, out var uri))
                {
                    this.webBrowserHelper.Value.ShowWebPage(uri, true);
                }
            }
        }

        /// <summary>
        /// Logs the promo-view event with the same membership properties as the command events.
        /// </summary>
        public void TrackPromoView()
        {
            this.analyticsLogger.Value.LogEvent(StringTable2.Text048, this.GetAnalyticsLogEventProperties(), true, true, null);
        }

        public string PromoDisplayText
        {
            get
            {
                var connectedCareItem = this.app.Value.GetDomesticGpConnectedCareItem();
                var displayText = string.Empty;

                // Text is shown only when an item exists and is eligible. For example, an eligible
                // InternationalGp item gets the overseas body, and an ineligible item gets an
                // empty string.
                if (connectedCareItem is not null && connectedCareItem.IsConnectedCareEligible)
                {
                    switch (connectedCareItem.ConnectedCareType)
                    {
                        case CareType.DomesticGp:
                            displayText = AppResources.DomesticGpPromoBodyForDomestic;
                            break;
                        case CareType.InternationalGp:
                            displayText = AppResources.DomesticGpPromoBodyForOverseas;
                            break;
                        default:
                            displayText = string.Empty;
                            break;
                    }
                }

                return displayText;
            }
        }

        /// <summary>
        /// Unlike PromoDisplayText, this returns the item's type without checking eligibility. It
        /// is null only when the session has no item.
        /// </summary>
        public ConnectedCareType? ConnectedCareType
        {
            get
            {
                var connectedCareItem = this.app.Value.GetDomesticGpConnectedCareItem();
                return connectedCareItem is null ? null : connectedCareItem.ConnectedCareType;
            }
        }

        private async Task StopLoadingAsync(OptOutPrompt prompt, System.Action customInput = null)
        {
            // Preferences are saved before the callbacks run. The prompt is dereferenced here, so
            // it must not be null.
            await this.SaveOptOutPreferencesAsync(prompt.OptOutPref);

            await this.myBravavelApp.Value.InvokeOnMainThreadAsync(async () =>
            {
                // The success callback is awaited, so customInput runs only after it completes.
                if (prompt.OnSuccessAction is not null)
                {
                    await prompt.OnSuccessAction.Invoke();
                }

                customInput?.Invoke();
            });
        }

        private async Task SaveOptOutPreferencesAsync(bool optOutPref)
        {
            // The opt-out flag is added as bool.ToString(), which gives "True" or "False", to a
            // fresh copy of the shared properties.
            var properties = this.GetAnalyticsLogEventProperties();
            properties.Add(new System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text019, optOutPref.ToString()));
            this.analyticsLogger.Value.LogEvent(StringTable.Text158, properties, false, true, null);

            // The last-shown time is stored in UTC and scoped to the current policy, together with
            // the opt-out flag.
            var lastDisplayedDate = DateTime.UtcNow;
            var currentPolicy = await this.policyService.Value.GetCurrentPolicyAsync();

            await this.storageService.Value.SaveDateTimeAsync(
                UserPreferenceKeys.ConnectedCarePromoLastDisplayedDate,
                lastDisplayedDate,
                currentPolicy);

            // The factory instance itself serves as the preference store through an explicit cast.
            await ((IPreferenceStore)this.preferenceStoreFactory.Value).SaveBoolAsync(
                UserPreferenceKeys.ConnectedCarePromoOptOut,
                optOutPref,
                currentPolicy);
        }

        /// <summary>
        /// Builds a new list on every call, so callers can add entries without affecting other
        /// events.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> GetAnalyticsLogEventProperties()
        {
            var properties = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

            // If Membership or Cover is null, or the package name is empty, no package entry is
            // added. The same rule applies to the sub-category below.
            var covertPackageName = this.app.Value.Membership?.Cover?.PackageName;
            if (!string.IsNullOrEmpty(covertPackageName))
            {
                properties.Add(new System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text004, covertPackageName));
            }

            var productSubCategoryAnalyticsValue = this.app.Value.ProductSubCategoryAnalyticsValue;
            if (!string.IsNullOrEmpty(productSubCategoryAnalyticsValue))
            {
                properties.Add(new System.Collections.Generic.KeyValuePair<string, string>(StringTable.Text012, productSubCategoryAnalyticsValue));
            }

            return properties;
        }
    }
}

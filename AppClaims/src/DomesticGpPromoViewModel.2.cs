using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CareType = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership.ConnectedCareType;

namespace App.Claims
{
    /// <summary>
    /// The viewmodel for the Domestic GP promo.
    /// </summary>
    public sealed class DomesticGpPromoViewModel : DeactivatableBase
    {
        /// <summary>
        /// The connected care promotion code.
        /// </summary>
        public const string PromoTag = "connectedcare.domesticgp.promo";

        /// <summary>
        /// The main thread dispatcher.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// The device capabilities.
        /// </summary>
        private readonly Lazy<IDeviceCapabilities> deviceCapabilities;

        /// <summary>
        /// The app lifetime shared keystore.
        /// </summary>
        private readonly Lazy<IAppLifetimeSharedKeystore> keystore;

        /// <summary>
        /// The policy service.
        /// </summary>
        private readonly Lazy<PolicyService> policyService;

        /// <summary>
        /// The membership service.
        /// </summary>
        private readonly Lazy<MembershipService> membershipService;

        /// <summary>
        /// The logging service.
        /// </summary>
        private readonly Lazy<ILoggingService> loggingService;

        /// <summary>
        /// The secure keystore.
        /// </summary>
        private readonly Lazy<ISecureKeyStore> secureKeystore;

        /// <summary>
        /// The analytics tracker.
        /// </summary>
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;

        /// <summary>
        /// The close command.
        /// </summary>
        private RelayCommand<PromoDialogArgs> closeCommand;

        /// <summary>
        /// The ok command.
        /// </summary>
        private RelayCommand<PromoDialogArgs> okCommand;

        /// <summary>
        /// The learn more command.
        /// </summary>
        private RelayCommand learnMoreCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="DomesticGpPromoViewModel" /> class.
        /// </summary>
        /// <param name="keystore">The app lifetime shared keystore.</param>
        /// <param name="mainThreadDispatcher">The main thread dispatcher.</param>
        /// <param name="deviceCapabilities">The device capabilities.</param>
        /// <param name="loggingService">The logging service.</param>
        /// <param name="membershipService">The membership service.</param>
        /// <param name="policyService">The policy service.</param>
        /// <param name="secureKeystore">The secure key store.</param>
        /// <param name="analyticsTracker">The analytics tracker.</param>
        public DomesticGpPromoViewModel(
            Lazy<IAppLifetimeSharedKeystore> keystore,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IDeviceCapabilities> deviceCapabilities,
            Lazy<ILoggingService> loggingService,
            Lazy<MembershipService> membershipService,
            Lazy<PolicyService> policyService,
            Lazy<ISecureKeyStore> secureKeystore,
            Lazy<IAnalyticsTracker> analyticsTracker)
        {
            this.keystore = keystore;
            this.mainThreadDispatcher = mainThreadDispatcher;
            this.deviceCapabilities = deviceCapabilities;
            this.policyService = policyService;
            this.membershipService = membershipService;
            this.loggingService = loggingService;
            this.secureKeystore = secureKeystore;
            this.analyticsTracker = analyticsTracker;
        }

        /// <summary>
        /// Gets the close view model command.
        /// </summary>
        /// <value>
        /// The close using a relay command.
        /// </value>
        public RelayCommand<PromoDialogArgs> CloseCommand
        {
            get
            {
                // The command is created on first access and then reused, so bindings always see
                // the same instance.
                return closeCommand ?? (closeCommand = new RelayCommand<PromoDialogArgs>(async (PromoDialogArgs args) =>
                {
                    // The close event is logged before the opt-out is saved. A failed save still
                    // leaves the close in analytics.
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConnectedCareDomesticPromoClose, GetAdditionalEventData(), false, true, null);
                    await ApplyOptOutAsync(args);
                }));
            }
        }

        /// <summary>
        /// Gets the ok view model command.
        /// </summary>
        /// <value>
        /// The ok using a relay command.
        /// </value>
        public RelayCommand<PromoDialogArgs> OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new RelayCommand<PromoDialogArgs>(async (PromoDialogArgs args) =>
                {
                    // Same order as close: the tap is tracked first, then the opt-out choice
                    // carried in args is saved.
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConnectedCareDomesticPromoOk, GetAdditionalEventData(), false, true, null);
                    await ApplyOptOutAsync(args);
                }));
            }
        }

        /// <summary>
        /// Gets the user learn more command.
        /// </summary>
        /// <value>
        /// The learn more command.
        /// </value>
        public RelayCommand LearnMoreCommand => learnMoreCommand ?? (learnMoreCommand = new RelayCommand(async () =>
                {
                    // The click is tracked before the lookup, so it is recorded even when no page
                    // opens.
                    this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConnectedCareDomesticLearnMore, GetAdditionalEventData(), false, true, null);

                    try
                    {
                        // The item is looked up again on every tap rather than cached. A click
                        // made after membership changes therefore uses current data.
                        var domesticGpPromo = this.membershipService.Value.GetDomesticGpConnectedCareItem();
                        string targetUrl = string.Empty;

                        if (domesticGpPromo != null)
                        {
                            // Domestic and overseas items open the same stored URL. Any other care
                            // type leaves the target empty, which OpenUrl ignores.
                            switch (domesticGpPromo.ConnectedCareType)
                            {
                                case CareType.DomesticGp:
                                    targetUrl = domesticGpPromo.ConnectedCareUrl;
                                    break;

                                case CareType.InternationalGp:
                                    targetUrl = domesticGpPromo.ConnectedCareUrl;
                                    break;

                                default:
                                    targetUrl = string.Empty;
                                    break;
                            }
                        }

                        // A null item or an unknown type gives an empty URL, so the tap logs
                        // analytics and does nothing else.
                        OpenUrl(targetUrl);
                    }
                    catch (Exception exception)
                    {
                        // Failures here are logged and swallowed. The tap has already been
                        // tracked, so analytics can count clicks that opened nothing.
                        await this.loggingService.Value.LogHandledExceptionAsync(exception);
                    }
                }));

        /// <summary>
        /// Tracks that the promo was displayed.
        /// </summary>
        public void TrackPromoDisplayed() => analyticsTracker.Value.LogEvent(StringTable.Text048, GetAdditionalEventData(), true, true, null);

        /// <summary>
        /// Gets the promo display text.
        /// </summary>
        public string PromoDisplayText
        {
            get
            {
                var domesticGpPromo = this.membershipService.Value.GetDomesticGpConnectedCareItem();
                string promoBody = string.Empty;

                // Wording is shown only when eligibility is explicitly true. Null or false
                // eligibility gives an empty body, as does an unknown care type.
                if (domesticGpPromo != null && domesticGpPromo.IsConnectedCareEligible == true)
                {
                    switch (domesticGpPromo.ConnectedCareType)
                    {
                        case CareType.DomesticGp:
                            promoBody = AppResources.DomesticGpPromoBodyForDomestic;
                            break;

                        case CareType.InternationalGp:
                            promoBody = AppResources.DomesticGpPromoBodyForOverseas;
                            break;

                        default:
                            promoBody = string.Empty;
                            break;
                    }
                }

                return promoBody;
            }
        }

        /// <summary>
        /// Gets the type of the connected care.
        /// </summary>
        public CareType? ConnectedCareType
        {
            get
            {
                var domesticGpPromo = this.membershipService.Value.GetDomesticGpConnectedCareItem();

                // Returns null when no item exists, so callers can tell "no item" apart from a
                // real type.
                return domesticGpPromo?.ConnectedCareType;
            }
        }

        /// <summary>
        /// Opens the given url in a web page when it is a valid absolute url.
        /// </summary>
        /// <param name="url">The url to open.</param>
        private void OpenUrl(string url)
        {
            // Null, empty and non-absolute strings are dropped silently, with no error shown.
            // Relative paths never reach the web page call.
            if (!string.IsNullOrEmpty(url))
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri targetUri))
                {
                    this.deviceCapabilities.Value.ShowWebPage(targetUri, true);
                }
            }
        }

        /// <summary>
        /// Saves the opt out preference and then runs the success actions on the main thread.
        /// </summary>
        /// <param name="args">The promo dialog arguments.</param>
        /// <param name="onSuccessAction">The optional onSuccessAction.</param>
        /// <returns>The task to await.</returns>
        private async Task ApplyOptOutAsync(PromoDialogArgs args, Action onSuccessAction = null)
        {
            // The opt-out flag and timestamp are written before any success action runs, so a
            // dialog that closes in its success action never leaves without the choice stored. If
            // saving throws, neither success action runs and the exception reaches the awaiting
            // command.
            await SaveOptOutAsync(args.OptOutPref);

            // Both success actions run on the main thread because they may touch UI. The dialog's
            // own action is awaited first, then the optional caller action runs.
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
            {
                if (args.OnSuccessAction != null)
                {
                    await args.OnSuccessAction.Invoke();
                }

                onSuccessAction?.Invoke();
            });
        }

        /// <summary>
        /// Saves whether the opt out pref was selected or not.
        /// </summary>
        /// <param name="optOutPref">True if the user selected opt-out, false otherwise.</param>
        /// <returns>The task to await.</returns>
        private async Task SaveOptOutAsync(bool optOutPref)
        {
            // A fresh list is built on each call, so adding the opt-out entry here never leaks
            // into other events.
            List<KeyValuePair<string, string>> additionalEventData = GetAdditionalEventData();
            // The choice is sent as bool.ToString(), which gives "True" or "False".
            additionalEventData.Add(new KeyValuePair<string, string>(AnalyticsEvents.OptOutPreference, optOutPref.ToString()));
            this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ConnectedCareDomesticPromoOptOut, additionalEventData, false, true, null);

            // The timestamp is taken before the policy lookup, so it records when the choice was
            // made rather than when the lookup finished. It is UTC so stored times compare the
            // same across time zones.
            DateTime currentTime = DateTime.UtcNow;
            Policy2 policy = await policyService.Value.GetCurrentPolicyAsync();

            // The timestamp and the flag are saved against the current policy in two stores. The
            // date goes to the secure keystore and the flag to the app lifetime keystore. They are
            // two separate awaits, so if the second fails the date is stored without the flag.
            await secureKeystore.Value.SaveDateTimeAsync(ResourceStrings.GetString(50714), currentTime, policy);
            await keystore.Value.SaveBoolAsync(ResourceStrings.GetString(50839), optOutPref, policy);
        }

        /// <summary>
        /// Gets the additional event data.
        /// </summary>
        private List<KeyValuePair<string, string>> GetAdditionalEventData()
        {
            List<KeyValuePair<string, string>> additionalEventData = new List<KeyValuePair<string, string>>();
            // Cover and sub-category are each added only when non-empty, so the list may hold 0, 1
            // or 2 entries. For example, a package name with no sub-category gives one PolicyType
            // pair.
            string cover = this.membershipService.Value.Membership?.Cover?.PackageName;

            if (!string.IsNullOrEmpty(cover))
            {
                additionalEventData.Add(new KeyValuePair<string, string>(AnalyticsEvents.PolicyType, cover));
            }

            string subCategory = this.membershipService.Value.ProductSubCategoryAnalyticsValue;

            if (!string.IsNullOrEmpty(subCategory))
            {
                additionalEventData.Add(new KeyValuePair<string, string>(AnalyticsEvents.PolicySubCategory, subCategory));
            }

            return additionalEventData;
        }
    }
}

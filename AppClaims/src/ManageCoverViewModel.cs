using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Core.Logging;
using Bravavel.Mobile.GarvaRel.Core.Constants;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.GarvaRel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using Bravavel.Mobile.GarvaRel.Core.Services.MobileCustomerExperience;
using Bravavel.Mobile.GarvaRel.Core.Services.Navigation;
using Bravavel.Mobile.GarvaRel.Core.Services.Personalisation;
using Bravavel.Mobile.GarvaRel.Core.Services.Security;
using Bravavel.Mobile.GarvaRel.Core.Services.Sessions;
using Bravavel.Mobile.GarvaRel.Core.Services.UI;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Refit;

namespace App.Claims
{
    /// <summary>
    /// Manage Cover Page ViewModel.
    /// </summary>
    public sealed class ManageCoverViewModel :
        ConnectivityViewModel,
        IUrlHandler,
        IAccountActions,
        INavigableHandler
    {
        /// <summary>
        /// Constant for the Manage Cover page key.
        /// </summary>
        public const string ManageCoverKey = "manage.cover";

        /// <summary>
        /// The people cover page key.
        /// </summary>
        public const string PeopleCoveredKey = "cover#people_covered";

        /// <summary>
        /// Indecates order membership car url.
        /// </summary>
        private const string OrderMembershipCardKey = "cover/order-member-card";

        /// <summary>
        /// The offers url key.
        /// </summary>
        private const string OffersUrlKey = "/offers";

        /// <summary>
        /// The inbox url key.
        /// </summary>
        private const string InboxUrlKey = "/inbox";

        /// <summary>
        /// The auto follow value key used in deeplink url.
        /// </summary>
        private const string AutoFollowValueKey = "autofollow";

        /// <summary>
        /// The navback stack key.
        /// </summary>
        private const string NavbackStackKey = "navbackstack";

        /// <summary>
        /// The sso key used while checking for sso.
        /// </summary>
        private const string SsoKey = "sso";

        /// <summary>
        /// The bravavel plus key word.
        /// </summary>
        private const string BravavelPlusKeyWord = "/bupaplus";

        /// <summary>
        /// The order membership card key.
        /// </summary>
        private const string OrderMembershipCardKeyWord = "/ordermembershipcard";

        /// <summary>
        /// The inbox key used for checking life event notification in deeplinks.
        /// </summary>
        private const string InboxKeyWord = "/inbox";

        /// <summary>
        /// The change cover key.
        /// </summary>
        private const string ChangeCoverKeyWord = "change";

        /// <summary>
        /// The sections shown on the page, in display order.
        /// </summary>
        private static readonly RedirectParameters[] SectionParameters = new RedirectParameters[]
        {
            new RedirectParameters
            {
                SectionType = RedirectSectionTypes.OffersSection,
                Payload = AppResources.ManageCoverPageOffersSectionRewardsTitleReward,
                Target = FormStep.Complete,
            },
            new RedirectParameters
            {
                SectionType = RedirectSectionTypes.CoverSection,
                Payload = AppResources.ManageCoverPageCoverSectionTitle,
                Target = FormStep.Confirm,
            },
            new RedirectParameters
            {
                SectionType = RedirectSectionTypes.PaymentSection,
                Payload = AppResources.ManageCoverPagePaymentSectionTitle,
                Target = FormStep.Close,
            },
            new RedirectParameters
            {
                SectionType = RedirectSectionTypes.EstimatesSection,
                Payload = AppResources.ManageCoverPageEstimatesSectionTitle,
                Target = FormStep.Submit,
            },
        };

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IMembershipSession> customerExperienceService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> dialogService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IBackstackNavigationService> navigationService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IRedirectService> redirectService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<ISessionService> sessionService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IStorageService> storageService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IAnalyticsService> garvaRelTrackingService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IConfigurationService> configurationService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IAppLockService> securityService;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IExceptionLogger> exceptionLogger;

        /// <summary>
        /// A lazily-initialised dependency injection service.
        /// </summary>
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        ///  The isBusy variable.
        /// </summary>
        private bool isBusy;

        /// <summary>
        /// The show message bool.
        /// </summary>
        private bool showMessage;

        /// <summary>
        /// The is contributor member.
        /// </summary>
        private bool isContributor;

        /// <summary>
        /// The redirect relay command.
        /// </summary>
        private RelayCommand<RedirectItem> redirectToWebCommand;

        /// <summary>
        /// The sections shown on the page.
        /// </summary>
        private readonly ObservableCollection<RedirectSection> sections = new ObservableCollection<RedirectSection>();

        /// <summary>
        /// The backstack offered by the model.
        /// </summary>
        private readonly IEnumerable<string> backstack = new string[] { "manage" };

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageCoverViewModel"/> class.
        /// </summary>
        /// <param name="dialogService">DialogService property.</param>
        /// <param name="navigationService">NavigationService property.</param>
        /// <param name="redirectService">RedirectService property.</param>
        /// <param name="sessionService">SessionService property.</param>
        /// <param name="storageService">StorageService property.</param>
        /// <param name="garvaRelTrackingService">GarvaRelTrackingService property.</param>
        /// <param name="customerExperienceService">CustomerExperienceService property.</param>
        /// <param name="configurationService">ConfigurationService property.</param>
        /// <param name="securityService">SecurityService property.</param>
        /// <param name="exceptionLogger">ExceptionLogger property.</param>
        /// <param name="mainThreadDispatcher">MainThreadDispatcher property.</param>
        /// <param name="messenger">Messenger property.</param>
        public ManageCoverViewModel(
            Lazy<IUserFeedbackService> dialogService,
            Lazy<IBackstackNavigationService> navigationService,
            Lazy<IRedirectService> redirectService,
            Lazy<ISessionService> sessionService,
            Lazy<IStorageService> storageService,
            Lazy<IAnalyticsService> garvaRelTrackingService,
            Lazy<IMembershipSession> customerExperienceService,
            Lazy<IConfigurationService> configurationService,
            Lazy<IAppLockService> securityService,
            Lazy<IExceptionLogger> exceptionLogger,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IMessenger> messenger)
            : base(dialogService, messenger)
        {
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.redirectService = redirectService;
            this.sessionService = sessionService;
            this.storageService = storageService;
            this.garvaRelTrackingService = garvaRelTrackingService;
            this.customerExperienceService = customerExperienceService;
            this.configurationService = configurationService;
            this.securityService = securityService;
            this.exceptionLogger = exceptionLogger;
            this.mainThreadDispatcher = mainThreadDispatcher;

            this.IsBusy = true;

            // Loading is dispatched to the main thread and runs asynchronously, so the constructor
            // returns before any data exists. IsBusy is set first, so taps on rows are ignored until
            // AsyncUpdateUi clears it in its finally block.
            _ = this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.AsyncUpdateUi);
        }

        /// <inheritdoc />
        public string NavigableKey => ManageCoverKey;

        /// <inheritdoc />
        public IEnumerable<string> BackStack => this.backstack;

        /// <summary>
        /// Gets a value indicating whether gets a bool value for IsContributor member.
        /// </summary>
        public bool IsContributor
        {
            get => this.isContributor;
            private set => this.SetProperty(ref this.isContributor, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether gets a bool value to indicate whether to show a message or not.
        /// </summary>
        public bool ShowMessage
        {
            get => this.showMessage;
            private set => this.SetProperty(ref this.showMessage, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether gets or sets a bool value for the busy check.
        /// </summary>
        public bool IsBusy
        {
            get => this.isBusy;
            private set => this.SetProperty(ref this.isBusy, value);
        }

        /// <summary>
        /// Gets RedirectCommand.
        /// </summary>
        public RelayCommand<RedirectItem> RedirectToWebCommand
        {
            get
            {
                return this.redirectToWebCommand ??=
                    new RelayCommand<RedirectItem>(async (RedirectItem redirectData) => await this.PerformSlideOrRightClickAction(redirectData));
            }
        }

        /// <summary>
        /// Gets a list of sections.
        /// </summary>
        public ObservableCollection<RedirectSection> Sections => this.sections;

        /// <inheritdoc />
        public async Task<bool> ProcessUrlAsync(
            string navigableKey,
            IDictionary<string, string> parameters,
            bool isPageOnBackstack)
        {
            string autofollowValue;
            parameters.TryGetValue(AutoFollowValueKey, out autofollowValue);
            string navBackStack;
            parameters.TryGetValue(NavbackStackKey, out navBackStack);
            string ssoValue;
            parameters.TryGetValue(SsoKey, out ssoValue);
            // Only the comparisons against the keywords are lowercased. navigableKey itself is
            // passed on unchanged to the inbox, card and SSO branches.
            string url = navigableKey.ToLower();
            // The order of these checks decides which branch wins. A key that matches a keyword
            // returns true even when the handler chooses to do nothing, and the sso parameter is
            // only looked at when no keyword matched.
            if (url == BravavelPlusKeyWord)
            {
                await this.RedirectToInboxAsync(autofollowValue, navBackStack, navigableKey);
                return true;
            }

            if (url == OrderMembershipCardKeyWord)
            {
                await this.RedirectToOrderMembershipCard(autofollowValue, navBackStack, navigableKey);
                return true;
            }

            if (url == InboxKeyWord)
            {
                // checkRelogin is true here, so a failed redirect shows no error dialog.
                await this.PerformSecureRedirectActionAsync(InboxKeyWord, true, true, true, true);
                return true;
            }

            // Any key with a non-empty sso parameter is claimed as handled, and true is returned
            // even when autofollow stops the redirect.
            if (!string.IsNullOrEmpty(ssoValue))
            {
                await this.RedirectToGarvaRelAsync(navigableKey, ssoValue, autofollowValue);
                return true;
            }

            // Returning false leaves the URL to other handlers.
            return false;
        }

        /// <inheritdoc />
        protected override void OnDeactivated()
        {
            // The rows of each section are cleared before the sections themselves. A fresh load
            // calls AddInfoSection and AddSection again, which only append, so nothing is left
            // over from the last visit.
            foreach (RedirectSection section in this.Sections)
            {
                section.Rows.Clear();
            }

            this.Sections.Clear();
            base.OnDeactivated();
        }

        /// <summary>
        /// Update ui.
        /// </summary>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task AsyncUpdateUi()
        {
            bool succeeded = true;
            try
            {
                try
                {
                    // Both flags are reset first, so a failed load leaves the offer message and
                    // contributor state hidden.
                    this.ShowMessage = false;
                    this.IsContributor = false;

                    await this.dialogService.Value.ShowWaitAsync();

                    await this.customerExperienceService.Value.IsReadyAsync();
                    this.IsContributor = this.customerExperienceService.Value.IsContributorOrPartnerWithOnlineAuthority;

                    List<RedirectUrlData> sectionRows = await this.redirectService.Value.GetWebRedirectsAsync();
                    if (sectionRows is null)
                    {
                        // A null list leaves the page with no sections at all, not even the info
                        // section. This early return still goes through the finally block, so the
                        // wait dialog is dismissed and IsBusy is cleared, but no error toast is
                        // shown.
                        return;
                    }

                    // This runs after the redirect list is fetched, so when the fetch throws, the
                    // offer message stays hidden.
                    await this.CheckRewardMessageDateAsync();

                    string loyaltyCallbackUrl = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LoyaltyCallbackUrl);
                    // Any row whose URL is empty, or contains "loyalty", is pointed at the
                    // configured loyalty callback URL and has both its SSO flag and its
                    // host-relative flag turned off. PerformSecureRedirectActionAsync later spots
                    // these rows by exact equality with that same URL and sends them through the
                    // loyalty redirect.
                    sectionRows = sectionRows
                        .Select(r =>
                        {
                            // The Contains check is case-sensitive.
                            if (!string.IsNullOrEmpty(r.WebRedirectUrl) && !r.WebRedirectUrl.Contains("loyalty"))
                            {
                                return r;
                            }

                            r.WebRedirectUrl = loyaltyCallbackUrl;
                            r.IsMyBravavelUrl = false;
                            r.IsMyBravavelWebSso = false;
                            return r;
                        })
                        .ToList();

                    // The info section is always first and has no rows. The rest follow in
                    // SectionParameters order.
                    this.AddInfoSection();
                    this.AddSection(
                        sectionRows.Where(r => r.RedirectSectionType != default && r.DisplayOnManageCoverPage));
                }
                catch (Exception e)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
                    succeeded = false;
                }
            }
            finally
            {
                // The wait dialog has to be dismissed on the main thread. The finally block makes
                // sure this happens on success, on failure and on the early return alike.
                await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.DismissWaitAsync);
                this.IsBusy = false;
            }

            // The toast comes only after the wait dialog is gone and IsBusy has been cleared.
            if (!succeeded)
            {
                this.dialogService.Value.ShowToast(
                    AppResources.GenericError,
                    ToastDuration.Long);
            }
        }

        /// <summary>
        /// Dismisses the wait dialog.
        /// </summary>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task DismissWaitAsync()
        {
            await this.dialogService.Value.DismissWaitAsync();
        }

        /// <summary>
        /// Decides whether the reward message is shown.
        /// </summary>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task CheckRewardMessageDateAsync()
        {
            // When the student flag is off, the message is hidden and the stored date is neither
            // read nor written.
            if (!await this.configurationService.Value.IsFeatureOnAsync(CardFlags.Student, true))
            {
                this.ShowMessage = false;
                return;
            }

            // This cast assumes the storage service also implements IPreferenceStore. If it does
            // not, the cast throws, and AsyncUpdateUi turns that into the generic error toast.
            IPreferenceStore preferences = this.storageService.Value;
            DateTime? savedDate = await preferences.GetDateTimeAsync(PreferenceKeys.ManageCoverMessageShownDate);
            // On the first visit the current time is stored, and this starts the display window.
            if (!savedDate.HasValue)
            {
                this.ShowMessage = true;
                await preferences.SaveDateTimeAsync(PreferenceKeys.ManageCoverMessageShownDate, DateTime.UtcNow);
                return;
            }

            // The message is shown for 30 days from the stored date. For example, a date saved on
            // day 0 still shows the message on day 29 and hides it from day 31.
            // PerformSlideOrRightClickAction stores DateTime.MinValue, which always falls more
            // than 30 days back, so the message stays hidden after that.
            if (savedDate.Value.AddDays(30d) < DateTime.UtcNow)
            {
                this.ShowMessage = false;
            }
            else
            {
                this.ShowMessage = true;
            }
        }

        /// <summary>
        /// Adds the info section.
        /// </summary>
        private void AddInfoSection()
        {
            var section = new RedirectSection(
                AppResources.ManageCoverPageInfoSectionTitle,
                RedirectSectionTypes.InfoSection,
                FormStep.Start);
            this.Sections.Add(section);
        }

        /// <summary>
        /// Adds the sections that have redirects.
        /// </summary>
        /// <param name="redirects">The redirects to group.</param>
        private void AddSection(IEnumerable<RedirectUrlData> redirects)
        {
            // The sequence is copied to an array once, so the Where query is not re-run for every
            // section.
            RedirectUrlData[] allRedirects = redirects.ToArray();
            foreach (RedirectParameters parameters in SectionParameters)
            {
                // With redirects enabled, the offers and cover sections are left out completely.
                if (this.configurationService.Value.IsRedirectEnabled
                    && (parameters.SectionType == RedirectSectionTypes.OffersSection
                        || parameters.SectionType == RedirectSectionTypes.CoverSection))
                {
                    continue;
                }

                // Payment and account sections are never shown here. AccountSection is not in
                // SectionParameters, so only PaymentSection is actually skipped.
                if (parameters.SectionType == RedirectSectionTypes.PaymentSection
                    || parameters.SectionType == RedirectSectionTypes.AccountSection)
                {
                    continue;
                }

                var section = new RedirectSection(parameters.Payload, parameters.SectionType, parameters.Target);
                RedirectUrlData[] rows = allRedirects
                    .Where(r => r.RedirectSectionType == parameters.SectionType)
                    .ToArray();
                // Sections with no matching rows are not added, so the page shows no empty
                // headers.
                if (!rows.Any())
                {
                    continue;
                }

                foreach (RedirectUrlData row in rows)
                {
                    section.Rows.Add(new RedirectItem
                    {
                        Title = row.Title,
                        WebRedirectUrl = row.WebRedirectUrl,
                        IsGarvaRelWebSso = row.IsMyBravavelWebSso,
                        IsGarvaRelUrl = row.IsMyBravavelUrl,
                    });
                }

                this.Sections.Add(section);
            }
        }

        /// <summary>
        /// Perform right click and slide action.
        /// </summary>
        /// <param name="view">The <see cref="RedirectItem"/> object.</param>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task PerformSlideOrRightClickAction(RedirectItem view)
        {
            // Taps are ignored while a load or another redirect is running.
            // PerformSecureRedirectActionAsync sets IsBusy for as long as its own redirect runs.
            if (view == null || this.IsBusy)
            {
                return;
            }

            // The redirect completes, successfully or not, before the offer message is dismissed
            // and tracking starts.
            await this.PerformRedirectAsync(view);

            // Check for Loyalty redirect.
            if (view.WebRedirectUrl.Equals(
                ManageCoverWebRedirect.ShowReward,
                StringComparison.InvariantCultureIgnoreCase) &&
                this.ShowMessage)
            {
                // Clicking the reward link dismisses the message for good. The stored minimum date
                // always fails the 30-day check.
                this.ShowMessage = false;

                await this.storageService.Value.SaveDateTimeAsync(PreferenceKeys.ManageCoverMessageShownDate, DateTime.MinValue);
            }

            // Track each slide and right click on item.
            this.TrackRedirect(view);
        }

        /// <summary>
        /// Logs the analytics event for a redirect in the background.
        /// </summary>
        /// <param name="redirect">The <see cref="RedirectItem"/> object.</param>
        private void TrackRedirect(RedirectItem redirect)
        {
            // Tracking is fire-and-forget. It fetches the redirect list again and matches on Title
            // to get AccessPermission, which RedirectItem does not carry. Exceptions thrown in
            // here are never observed.
            Task.Run(async () =>
            {
                List<RedirectUrlData> redirects = await this.redirectService.Value.GetWebRedirectsAsync();
                // If several redirects share a title, the first one wins.
                RedirectUrlData match = redirects.FirstOrDefault(r => r.Title == redirect.Title);
                if (match == null)
                {
                    return;
                }

                // The lowercased title is used to pick the event. A null title stays null.
                string title = match.Title?.ToLower();
                string eventName = AddCJEvent(match.AccessPermission, title);
                if (!string.IsNullOrEmpty(eventName))
                {
                    this.garvaRelTrackingService.Value.LogEvent(eventName, null, false, false, null);
                }
            });
        }

        /// <summary>
        /// Gets customer journey.
        /// </summary>
        /// <param name="permissions">The permissions object.</param>
        /// <param name="url">The website you will to track.</param>
        /// <returns>String url.</returns>
        private static string AddCJEvent(SecurityPermissions? permissions, string url)
        {
            // A null permission, or one with no case below, falls back to the screen name derived
            // from the text.
            if (permissions != null)
            {
                switch (permissions)
                {
                    case SecurityPermissions.AddPerson:
                    case SecurityPermissions.OshcAddPerson:
                    case SecurityPermissions.CorporateOvcAddPerson:
                        return StringTable.Text197;

                    case SecurityPermissions.RemovePerson:
                    case SecurityPermissions.OshcRemovePerson:
                    case SecurityPermissions.CorporateOvcRemovePerson:
                        return StringTable.Text198;

                    case SecurityPermissions.ChangeRebateTier:
                        return StringTable.Text199;

                    case SecurityPermissions.ChangeCover:
                        return StringTable.Text200;

                    case SecurityPermissions.StudentConfirmation:
                        return StringTable.Text201;

                    case SecurityPermissions.OrderMembershipCard:
                        return StringTable.Text194;

                    case SecurityPermissions.AccessPayment:
                        // These Contains checks throw when url is null. This can happen because
                        // the title passed in may be null.
                        if (url.Contains(BravavelLinks.UpdateCardDetailsKey))
                        {
                            return StringTable.Text202;
                        }

                        // If the text matches neither payment link, the event comes from the
                        // screen-name lookup, which may return an empty string. An empty string
                        // means no event is logged.
                        return url.Contains(BravavelLinks.EnrtyPointAdvancePayments) ?
                            StringTable.Text203 :
                            GetTapAndGoScreenName(url);

                    case SecurityPermissions.UpdateContactDetails:
                        return StringTable.Text204;

                    case SecurityPermissions.EstimateHistory:
                        return StringTable.Text195;

                    case SecurityPermissions.OshcRenewCover:
                        return StringTable.Text205;

                    case SecurityPermissions.OshcCancelCover:
                        return StringTable.Text206;

                    case SecurityPermissions.EstimateExtrasBenefit:
                        return url.Contains(BravavelLinks.YearToDateUsageUrl) ?
                            StringTable.Text195 :
                            StringTable.Text196;
                }
            }

            return GetTapAndGoScreenName(url);
        }

        /// <summary>
        /// Perform navigation action.
        /// </summary>
        /// <param name="webRedirect">The <see cref="RedirectItem"/> object.</param>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task PerformRedirectAsync(RedirectItem webRedirect)
        {
            await this.PerformSecureRedirectActionAsync(
                        webRedirect.WebRedirectUrl,
                        webRedirect.IsGarvaRelUrl,
                        webRedirect.IsGarvaRelWebSso,
                        false,
                        true,
                        webRedirect.Title);
        }

        /// <summary>
        /// Redirects to the given url, either through the loyalty redirect or the web redirect.
        /// </summary>
        /// <param name="url">The url to be redirected .</param>
        /// <param name="isGarvaRelUrl">Host relative url or full url.</param>
        /// <param name="isGarvaRelWebSso">GarvaRelWebSso check.</param>
        /// <param name="checkRelogin">Whether no error is shown when the redirect fails.</param>
        /// <param name="check45s">Passed on to the web redirect.</param>
        /// <param name="title">The title of the redirect.</param>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task PerformSecureRedirectActionAsync(string url, bool isGarvaRelUrl, bool isGarvaRelWebSso, bool checkRelogin = false, bool check45s = true, string title = null)
        {
            bool redirected = false;
            bool isUnexpectedError = false;
            try
            {
                try
                {
                    this.IsBusy = true;
                    // The loyalty URL is looked up inside the try, so a failed
                    // configuration lookup is logged like any other failed redirect.
                    string loyaltyCallbackUrl = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.LoyaltyCallbackUrl);
                    if (url == loyaltyCallbackUrl)
                    {
                        redirected = await this.redirectService.Value.RedirectToLoyaltyAsync(url, title, true);
                    }
                    else
                    {
                        redirected = await this.redirectService.Value.RedirectToMyBravavelUrlAsync(url, isGarvaRelUrl, isGarvaRelWebSso, check45s);
                    }
                }
                catch (Exception e)
                {
                    await this.exceptionLogger.Value.LogHandledExceptionAsync(e);
                    // API failures count as expected errors. Anything else is flagged as
                    // unexpected in the error dialog.
                    isUnexpectedError = !(e is ApiException);
                }
            }
            finally
            {
                this.IsBusy = false;
                // An error dialog is shown for any redirect that does not complete, whether the
                // service returned false or threw, unless the caller asked to suppress it through
                // checkRelogin.
                if (!redirected && !checkRelogin)
                {
                    await AsyncDialogExtensions.ShowGenericErrorAsync(this.dialogService, isUnexpectedError);
                }
            }
        }

        private static string GetTapAndGoScreenName(string navigateKey)
        {
            if (string.IsNullOrEmpty(navigateKey))
            {
                return string.Empty;
            }

            // The order of these checks decides the result. The first two keys win outright. Text
            // without key 3 yields no name, and among text that has key 3, key 4 is checked before
            // key 5.
            if (navigateKey.Contains("link-key-1") || navigateKey.Contains("link-key-2"))
            {
                return StringTable.Text190;
            }

            if (!navigateKey.Contains("link-key-3"))
            {
                return string.Empty;
            }

            if (navigateKey.Contains("link-key-4"))
            {
                return StringTable.Text191;
            }

            if (!navigateKey.Contains("link-key-5"))
            {
                return string.Empty;
            }

            return StringTable.Text192;
        }

        /// <summary>
        /// Redirects a deeplink to the web when it asks to be followed.
        /// </summary>
        /// <param name="targetUrl">The url to redirect to.</param>
        /// <param name="ssoValue">The deeplink sso value.</param>
        /// <param name="autoFollowValue">The deeplink auto follow value.</param>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task RedirectToGarvaRelAsync(string targetUrl, string ssoValue, string autoFollowValue)
        {
            // The redirect goes ahead only when autofollow is exactly "true", case-sensitive.
            // Anything else leaves the deeplink claimed but does nothing.
            if (string.IsNullOrEmpty(autoFollowValue) || !autoFollowValue.Equals("true"))
            {
                return;
            }

            try
            {
                // Deeplink targets are always treated as host-relative. SSO is used only when the
                // sso value is exactly "true".
                await this.redirectService.Value.RedirectToMyBravavelUrlAsync(
                    targetUrl,
                    true,
                    ssoValue?.Equals("true") ?? false,
                    false);
            }
            catch (ApiException)
            {
            }
        }

        /// <summary>
        /// Navigate to order membership card.
        /// </summary>
        /// <param name="autoFollowValue">The autofollow value.</param>
        /// <param name="navBackStackValue">The navback stack value.</param>
        /// <param name="backstackValue">The page key to put on the backstack.</param>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task RedirectToOrderMembershipCard(string autoFollowValue, string navBackStackValue, string backstackValue)
        {
            #region PersonalisedOMC

            // The event is logged before the authority check, so it is recorded even when the
            // order is refused.
            this.garvaRelTrackingService.Value.LogEvent(StringTable.Text207, null, false, false, null);

            // Members without online authority only see a snackbar. There is no navigation and no
            // redirect.
            if (!this.customerExperienceService.Value.HasOnlineAuthority)
            {
                this.dialogService.Value.ShowSnackBar(
                    AppResources.NoOnlineAuthorityToOrderMebershipCard,
                    SnackBarStyle.Default,
                    null,
                    null,
                    false);

                return;
            }

            #endregion PersonalisedOMC

            // The manage-cover page is pushed onto the backstack only when the deeplink names the
            // people-covered page.
            if (!string.IsNullOrWhiteSpace(navBackStackValue)
                && navBackStackValue == PeopleCoveredKey)
            {
                await this.navigationService.Value.NavigateToWithBackstackAsync(
                    ManageCoverKey,
                    this.BackStack,
                    backstackValue,
                    null);
            }

            // While the app is locked, navigation may already have happened, but the web redirect
            // does not.
            bool isLocked = await this.securityService.Value.IsLockedAsync();

            if (isLocked)
            {
                return;
            }

            // The autofollow value is compared against the people-covered key, not against "true".
            // checkRelogin is set, so failures show no dialog.
            if (!string.IsNullOrWhiteSpace(autoFollowValue)
                && autoFollowValue == PeopleCoveredKey)
            {
                await this.PerformSecureRedirectActionAsync(
                    OrderMembershipCardKey, true, true, true, false, null);
            }
        }

        /// <summary>
        /// Navigate to inbox.
        /// </summary>
        /// <param name="autoFollowValue">The deeplink auto follow value.</param>
        /// <param name="navBackStackValue">The navback stack value.</param>
        /// <param name="backstackValue">The page key to put on the backstack.</param>
        /// <returns>The <see cref="Task"/> object.</returns>
        private async Task RedirectToInboxAsync(string autoFollowValue, string navBackStackValue, string backstackValue)
        {
            // This handles the bupaplus keyword even though the method is named for the inbox. The
            // event is logged before the lock check.
            this.garvaRelTrackingService.Value.LogEvent(StringTable.Text208, null, false, false, null);

            if (!string.IsNullOrWhiteSpace(navBackStackValue)
                && navBackStackValue == PeopleCoveredKey)
            {
                await this.navigationService.Value.NavigateToWithBackstackAsync(
                    ManageCoverKey,
                    this.BackStack,
                    backstackValue,
                    null);
            }

            bool isLocked = await this.securityService.Value.IsLockedAsync();

            if (isLocked)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(autoFollowValue)
                && autoFollowValue == PeopleCoveredKey)
            {
                await this.PerformSecureRedirectActionAsync(
                    InboxWebRedirectKeys.BravavelPlusPromitionalOffersSection, true, true, true, false, null);
            }
        }
    }
}

/*
 * Builds and drives a screen that lists web redirect links grouped into sections and opens them
 * through a redirector service. The constructor starts a background load that waits for membership
 * data, fetches the redirects, decides whether to show a message, and fills Sections with an info
 * section followed by filtered redirect sections. Taps reach HandleRedirectAsync through
 * RedirectToWebCommand, which opens the link, may clear the message, and logs an analytics event
 * in the background. ProcessUrlAsync handles incoming deep-link urls by matching fixed paths or an
 * SSO marker. IsBusy is shared state: it is true while loading or redirecting, and taps are
 * ignored while it is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using CommunityToolkit.Mvvm.Input;
using Refit;

namespace App.Claims
{
    public sealed class ManageCoverViewModel : NetworkAwareViewModel, IClaimServiceSelectionView, IAccountSessionService, INavigable
    {
        public const string ManageCoverKey = "manage.cover";
        public const string PeopleCoveredKey = "cover#people_covered";
        private const string OrderMemberCardRoute = "cover/order-member-card";
        private const string OffersPath = "/offers";
        private const string InboxPath = "/inbox";
        private const string AutoFollowParameter = "autofollow";
        private const string NavBackStackParameter = "navbackstack";
        private const string SsoParameter = "sso";
        private const string PlusPath = "/bupaplus";
        private const string OrderMembershipCardPath = "/ordermembershipcard";
        private const string MessagesPath = "/inbox";
        private const string ChangeParameter = "change";

        /// <summary>
        /// Section templates whose array order sets the order of the redirect sections on screen;
        /// each one supplies the section's label, type and destination to the RedirectSection built
        /// in AddRedirectSections.
        /// </summary>
        private static readonly RedirectTarget[] RedirectTargets =
        {
            new RedirectTarget
            {
                SectionType = RedirectSectionTypes.CoverSection,
                Label = AppResources.ManageCoverPageCoverSectionTitle,
                Destination = NotificationKind.Option3
            },
            new RedirectTarget
            {
                SectionType = RedirectSectionTypes.PaymentSection,
                Label = AppResources.ManageCoverPagePaymentSectionTitle,
                Destination = NotificationKind.Option6
            },
            new RedirectTarget
            {
                SectionType = RedirectSectionTypes.EstimatesSection,
                Label = AppResources.ManageCoverPageEstimatesSectionTitle,
                Destination = NotificationKind.Option4
            }
        };

        /// <summary>
        /// Each service is wrapped in Lazy, so it is resolved on first use of Value rather than
        /// when the view model is built.
        /// </summary>
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IMyBravavelRedirector> redirector;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        private readonly Lazy<IRemoteConfiguration> remoteConfiguration;
        private readonly Lazy<IAppLockService> appLockService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private bool isBusy;
        private bool showMessage;
        private bool isContributor;
        private RelayCommand<RedirectEntry> redirectToWebCommand;
        private readonly ObservableCollection<RedirectSection> sections = new ObservableCollection<RedirectSection>();
        /// <summary>
        /// A single-entry back stack, built once per instance and passed to every
        /// NavigateToWithBackstackAsync call in this class.
        /// </summary>
        private readonly IEnumerable<string> backStack = new string[] { ResourceStrings.GetString(13323) };

        public ManageCoverViewModel(
            Lazy<IExtendedDialogService> dialogService,
            Lazy<INavigationService> navigationService,
            Lazy<IMyBravavelRedirector> redirector,
            Lazy<ISecureKeyStore> secureKeyStore,
            Lazy<IAnalyticsTracker> analyticsTracker,
            Lazy<MembershipService> membershipService,
            Lazy<IRemoteConfiguration> remoteConfiguration,
            Lazy<IAppLockService> appLockService,
            Lazy<ILoggingService> loggingService,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<ISharedMessenger> messenger)
            : base(dialogService, messenger)
        {
            this.dialogService = dialogService;
            this.navigationService = navigationService;
            this.redirector = redirector;
            this.secureKeyStore = secureKeyStore;
            this.analyticsTracker = analyticsTracker;
            this.membershipService = membershipService;
            this.remoteConfiguration = remoteConfiguration;
            this.appLockService = appLockService;
            this.loggingService = loggingService;
            this.mainThreadDispatcher = mainThreadDispatcher;

            // IsBusy is set before the load starts so that HandleRedirectAsync ignores taps until
            // LoadSectionsAsync has finished, whichever way it ends.
            IsBusy = true;
            // The load runs on the thread pool and is not awaited, so the constructor returns at
            // once and any results arrive later through Sections and the property change
            // notifications.
            Task.Run(LoadSectionsAsync);
        }

        public string NavigableKey => ResourceStrings.GetString(13340);

        /// <summary>
        /// Exposes the same enumerable every time, not a copy.
        /// </summary>
        public IEnumerable<string> BackStack => backStack;

        public bool IsContributor
        {
            get => isContributor;
            // The setter is private, so only the load in this class changes it; SetProperty raises
            // the change notification under the name it is given.
            private set => SetProperty(ref isContributor, value, ResourceStrings.GetString(13405));
        }

        public bool ShowMessage
        {
            get => showMessage;
            private set => SetProperty(ref showMessage, value, ResourceStrings.GetString(13423));
        }

        public bool IsBusy
        {
            get => isBusy;
            private set => SetProperty(ref isBusy, value, ResourceStrings.GetString(13435));
        }

        /// <summary>
        /// Created on first access and cached, so bindings always receive the same command
        /// instance.
        /// </summary>
        public RelayCommand<RedirectEntry> RedirectToWebCommand =>
            redirectToWebCommand ??= new RelayCommand<RedirectEntry>(RedirectToWeb);

        public ObservableCollection<RedirectSection> Sections => sections;

        /// <summary>
        /// Returns true when the url is handled here and false so that other handlers can try it.
        /// Missing parameters leave the matching local variable null. The url is lower-cased before
        /// being compared against three fixed paths in turn, and the first match wins; the SSO
        /// marker check comes last.
        /// </summary>
        public async Task<bool> ProcessUrlAsync(string url, IDictionary<string, string> parameters, bool isExternal)
        {
            parameters.TryGetValue(ResourceStrings.GetString(13359), out var redirectUrl);
            parameters.TryGetValue(ResourceStrings.GetString(13511), out var navigationKey);
            parameters.TryGetValue(ResourceStrings.GetString(13507), out var ssoMarker);

            var path = url.ToLower();

            if (path == ResourceStrings.GetString(13520))
            {
                await NavigateAndCheckLockAsync(redirectUrl, navigationKey, url);
                return true;
            }

            if (path == ResourceStrings.GetString(13534))
            {
                await CheckAuthorityAsync(redirectUrl, navigationKey, url);
                return true;
            }

            if (path == ResourceStrings.GetString(13623))
            {
                // Redirects with silent set, so no "something went wrong" dialog is shown if the
                // redirect fails, while the redirector is still asked to report errors.
                await RedirectAsync(ResourceStrings.GetString(13623), true, true, true, true, null);
                return true;
            }

            // Any url with a non-empty SSO marker is handled here, but RedirectToMyBravavelAsync
            // acts only when the redirect parameter equals the expected value.
            if (!string.IsNullOrEmpty(ssoMarker))
            {
                await RedirectToMyBravavelAsync(url, ssoMarker, redirectUrl);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Empties each section's rows and then the section list, so the view holds no entries once
        /// the screen is deactivated; nothing in this method loads them again.
        /// </summary>
        protected override void OnDeactivated()
        {
            foreach (var section in Sections)
            {
                section.Rows.Clear();
            }

            Sections.Clear();
            base.OnDeactivated();
        }

        /// <summary>
        /// The inner catch logs the failure and records it. The outer finally then dismisses the
        /// wait dialog on the main thread and clears IsBusy on every path, including the early
        /// return and the failure case. The error dialog is shown only after that, so it never
        /// appears under the wait indicator.
        /// </summary>
        private async Task LoadSectionsAsync()
        {
            var succeeded = true;

            try
            {
                try
                {
                    ShowMessage = false;
                    IsContributor = false;
                    await dialogService.Value.ShowWaitAsync();
                    // Membership data must be ready before IsContributor is read from it.
                    await membershipService.Value.IsReadyAsync();

                    IsContributor = membershipService.Value.IsContributorOrPartnerWithOnlineAuthority;
                    var redirects = await redirector.Value.GetWebRedirectsAsync();
                    if (redirects == null)
                    {
                        // A null result ends the load with succeeded still true, so the wait
                        // dialog is dismissed, no error is shown, and Sections stays empty.
                        return;
                    }

                    await RefreshShowMessageAsync();
                    // The info section is always added first, ahead of any redirect sections.
                    AddInfoSection();
                    AddRedirectSections(redirects.Where(IsDisplayedOnManageCover));
                }
                catch (Exception ex)
                {
                    await loggingService.Value.LogHandledExceptionAsync(ex);
                    succeeded = false;
                }
            }
            finally
            {
                await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(DismissWaitAsync);
                IsBusy = false;
            }

            if (!succeeded)
            {
                await ((IDialogService)dialogService.Value).ShowMessage(
                    AppResources.ManageCoverErrorDialogDescription,
                    AppResources.ManageCoverErrorDialogTitle,
                    AppResources.OkButton,
                    (Action)null);
            }
        }

        /// <summary>
        /// Keeps a redirect only when it has a section type other than the enum default and is
        /// flagged for display on this page.
        /// </summary>
        private static bool IsDisplayedOnManageCover(WebRedirectUrl redirect)
        {
            return redirect.RedirectSectionType != default(RedirectSectionTypes) && redirect.DisplayOnManageCoverPage;
        }

        /// <summary>
        /// Decides ShowMessage from a remote feature flag and a stored timestamp. With the flag off
        /// the message is hidden. If no timestamp is stored, the message is shown and the current
        /// UTC time is saved. Otherwise the message stays visible for 30 days from the stored time.
        /// For example, a timestamp stored 10 days ago gives a cut-off 20 days in the future, so
        /// the message is shown; one stored 45 days ago has already passed its cut-off, so it is
        /// hidden.
        /// </summary>
        private async Task RefreshShowMessageAsync()
        {
            if (!await remoteConfiguration.Value.IsFeatureOnAsync(CardFeature.Flag64, true))
            {
                ShowMessage = false;
                return;
            }

            var lastShown = await ((IDataStore)secureKeyStore.Value).GetDateTimeAsync(ResourceStrings.GetString(13633));
            if (!lastShown.HasValue)
            {
                ShowMessage = true;
                await ((IDataStore)secureKeyStore.Value).SaveDateTimeAsync(ResourceStrings.GetString(13633), DateTime.UtcNow);
                return;
            }

            if (lastShown.Value.AddDays(30d) < DateTime.UtcNow)
            {
                ShowMessage = false;
            }
            else
            {
                ShowMessage = true;
            }
        }

        /// <summary>
        /// Acts only when the source parameter equals a fixed value, and the SSO flag is true only
        /// when the marker equals that same value. An ApiException from the redirector is
        /// swallowed; any other exception reaches the caller of ProcessUrlAsync.
        /// </summary>
        private async Task RedirectToMyBravavelAsync(string url, string ssoMarker, string source)
        {
            if (string.IsNullOrEmpty(source) || !source.Equals(ResourceStrings.GetString(13324)))
            {
                return;
            }

            try
            {
                var isSso = ssoMarker != null && ssoMarker.Equals(ResourceStrings.GetString(13324));
                await redirector.Value.RedirectToMyBravavelUrlAsync(url, true, isSso, false);
            }
            catch (ApiException)
            {
            }
        }

        private void AddInfoSection()
        {
            var section = new RedirectSection(AppResources.ManageCoverPageInfoSectionTitle, RedirectSectionTypes.InfoSection, NotificationKind.Option1);
            Sections.Add(section);
        }

        /// <summary>
        /// Builds one section per template in RedirectTargets order. The list is materialised once,
        /// so the filtered sequence is not enumerated again for every template. Payment and account
        /// templates are always skipped, and offers and cover templates are skipped when remote
        /// redirects are enabled. With the three templates shown, only the cover and estimates
        /// sections can be added. A section with no matching redirects is left out entirely.
        /// </summary>
        private void AddRedirectSections(IEnumerable<WebRedirectUrl> redirects)
        {
            var redirectArray = redirects.ToArray();

            foreach (var target in RedirectTargets)
            {
                if (remoteConfiguration.Value.IsRedirectEnabled &&
                    (target.SectionType == RedirectSectionTypes.OffersSection ||
                     target.SectionType == RedirectSectionTypes.CoverSection))
                {
                    continue;
                }

                if (target.SectionType == RedirectSectionTypes.PaymentSection ||
                    target.SectionType == RedirectSectionTypes.AccountSection)
                {
                    continue;
                }

                var section = new RedirectSection(target.Label, target.SectionType, target.Destination);
                var matches = redirectArray.Where(r => r.RedirectSectionType == target.SectionType).ToArray();
                if (!matches.Any())
                {
                    continue;
                }

                // Rows keep the order in which the redirector returned the redirects.
                foreach (var redirect in matches)
                {
                    section.Rows.Add(new RedirectEntry
                    {
                        Title = redirect.Title,
                        WebRedirectUrl = redirect.WebRedirectUrl,
                        IsMyBravavelWebSso = redirect.IsMyBravavelWebSso,
                        IsMyBravavelUrl = redirect.IsMyBravavelUrl
                    });
                }

                // The section is added only after all of its rows are filled.
                Sections.Add(section);
            }
        }

        /// <summary>
        /// Taps that arrive with no link, or while a load or another redirect is still running, are
        /// ignored. The link is opened first, then the message may be cleared, and the analytics
        /// event is queued last.
        /// </summary>
        private async Task HandleRedirectAsync(RedirectEntry link)
        {
            if (link == null || IsBusy)
            {
                return;
            }

            await OpenLinkAsync(link);

            // Opening one specific url while the message is showing hides it and stores
            // DateTime.MinValue under a key, using an ordinal case-insensitive match on the url.
            if (link.WebRedirectUrl.Equals(ResourceStrings.GetString(13865), StringComparison.InvariantCultureIgnoreCase) && ShowMessage)
            {
                ShowMessage = false;
                await ((IDataStore)secureKeyStore.Value).SaveDateTimeAsync(ResourceStrings.GetString(13890), DateTime.MinValue);
            }

            LogRedirect(link);
        }

        private async Task OpenLinkAsync(RedirectEntry link)
        {
            await RedirectAsync(link.WebRedirectUrl, link.IsMyBravavelUrl, link.IsMyBravavelWebSso, false, true, link.Title);
        }

        /// <summary>
        /// The redirector's boolean result decides success, and an exception also counts as a
        /// failure. In the finally block IsBusy is cleared, and unless silent is set a generic
        /// error dialog is shown on failure. The dialog is flagged as unexpected only for
        /// exceptions other than ApiException; a false result or an ApiException gives the ordinary
        /// form.
        /// </summary>
        private async Task RedirectAsync(string url, bool isMyBravavelUrl, bool isMyBravavelWebSso, bool silent = false, bool reportErrors = true, string title = null)
        {
            var redirected = false;
            var isUnexpectedError = false;

            try
            {
                try
                {
                    IsBusy = true;
                    redirected = await redirector.Value.RedirectToMyBravavelUrlAsync(url, isMyBravavelUrl, isMyBravavelWebSso, reportErrors);
                }
                catch (Exception ex)
                {
                    await loggingService.Value.LogHandledExceptionAsync(ex);
                    isUnexpectedError = !(ex is ApiException);
                }
            }
            finally
            {
                IsBusy = false;
                if (!redirected && !silent)
                {
                    await MessageDialogExtensions.ShowSomethingWentWrongAsync(dialogService, isUnexpectedError);
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool and is not awaited, so the tap handler does not wait for
        /// analytics. It fetches the redirects again and takes the first one whose title matches
        /// the tapped row, then logs an event only when a non-empty event name comes back.
        /// </summary>
        private void LogRedirect(RedirectEntry link)
        {
            Task.Run(async () =>
            {
                var redirects = await redirector.Value.GetWebRedirectsAsync();
                var match = redirects.FirstOrDefault(r => r.Title == link.Title);
                if (match == null)
                {
                    return;
                }

                // The title is lower-cased here, so every Contains check in GetPermissionEventName
                // and GetTitleEventName runs against lower-case text.
                var title = match.Title?.ToLower();
                var eventName = GetPermissionEventName(match.AccessPermission, title);
                if (!string.IsNullOrEmpty(eventName))
                {
                    analyticsTracker.Value.LogEvent(eventName, null, false, false, null);
                }
            });
        }

        /// <summary>
        /// Maps a permission to an analytics event name. Several add-person and remove-person
        /// permissions share one event each. For payment access, the title chooses between the
        /// primary event, the secondary event, or the title-based fallback. A null permission, or
        /// one with no case here, also falls back to GetTitleEventName.
        /// </summary>
        private static string GetPermissionEventName(SecurityPermissions? permission, string title)
        {
            if (permission.HasValue)
            {
                switch (permission.Value)
                {
                    case SecurityPermissions.AddPerson:
                    case SecurityPermissions.OshcAddPerson:
                    case SecurityPermissions.CorporateOvcAddPerson:
                        return AnalyticsEvents.ManageCoverAddPerson;
                    case SecurityPermissions.RemovePerson:
                    case SecurityPermissions.OshcRemovePerson:
                    case SecurityPermissions.CorporateOvcRemovePerson:
                        return AnalyticsEvents.ManageCoverRemovePerson;
                    case SecurityPermissions.ChangeRebateTier:
                        return AnalyticsEvents.ManageCoverChangeRebateTier;
                    case SecurityPermissions.ChangeCover:
                        return AnalyticsEvents.ManageCoverChangeCover;
                    case SecurityPermissions.StudentConfirmation:
                        return AnalyticsEvents.ManageCoverStudentConfirmation;
                    case SecurityPermissions.OrderMembershipCard:
                        return AnalyticsEvents.ManageCoverOrderMembershipCard;
                    case SecurityPermissions.AccessPayment:
                        if (title.Contains(ResourceStrings.GetString(13442)))
                        {
                            return AnalyticsEvents.ManageCoverPaymentPrimary;
                        }

                        if (!title.Contains(ResourceStrings.GetString(13555)))
                        {
                            return GetTitleEventName(title);
                        }

                        return AnalyticsEvents.ManageCoverPaymentSecondary;
                    case SecurityPermissions.UpdateContactDetails:
                        return AnalyticsEvents.ManageCoverUpdateContactDetails;
                    case SecurityPermissions.EstimateHistory:
                        return AnalyticsEvents.ManageCoverEstimateHistory;
                    case SecurityPermissions.EstimateExtrasBenefit:
                        if (title.Contains(ResourceStrings.GetString(13562)))
                        {
                            return AnalyticsEvents.ManageCoverEstimateHistory;
                        }

                        return AnalyticsEvents.ManageCoverEstimateExtrasBenefit;
                    case SecurityPermissions.OshcRenewCover:
                        return AnalyticsEvents.ManageCoverOshcRenewCover;
                    case SecurityPermissions.OshcCancelCover:
                        return AnalyticsEvents.ManageCoverOshcCancelCover;
                }
            }

            return GetTitleEventName(title);
        }

        /// <summary>
        /// Returns an empty string, meaning no event is logged, unless the title contains the first
        /// marker text. Among those titles, the primary link event is checked first and the
        /// secondary one second, so a title containing both markers is logged as primary.
        /// </summary>
        private static string GetTitleEventName(string title)
        {
            if (string.IsNullOrEmpty(title))
            {
                return string.Empty;
            }

            if (!title.Contains(ResourceStrings.GetString(13596)))
            {
                return string.Empty;
            }

            if (title.Contains(ResourceStrings.GetString(13610)))
            {
                return AnalyticsEvents.ManageCoverLinkPrimary;
            }

            if (!title.Contains(ResourceStrings.GetString(13856)))
            {
                return string.Empty;
            }

            return AnalyticsEvents.ManageCoverLinkSecondary;
        }

        /// <summary>
        /// Logs the request before doing anything else. Without online authority, the user sees a
        /// not-permitted dialog and nothing else happens. Navigation for a matching key happens
        /// before the app-lock check, so it still runs when the app is locked, while the redirect
        /// for a matching url runs only when the app is unlocked. That redirect is silent and does
        /// not ask the redirector to report errors.
        /// </summary>
        private async Task CheckAuthorityAsync(string redirectUrl, string navigationKey, string navigationArgument)
        {
            analyticsTracker.Value.LogEvent(AnalyticsEvents.ManageCoverAuthorityCheckRequested, null, false, false, null);

            if (!membershipService.Value.HasOnlineAuthority)
            {
                await ((IDialogService)dialogService.Value).ShowMessage(
                    AppResources.ActionNotPermittedDescription,
                    AppResources.ActionNotPermittedTitle,
                    AppResources.OkButton,
                    (Action)null);
                return;
            }

            if (!string.IsNullOrWhiteSpace(navigationKey) && navigationKey == ResourceStrings.GetString(11127))
            {
                await navigationService.Value.NavigateToWithBackstackAsync(ResourceStrings.GetString(11211), BackStack, navigationArgument, null);
            }

            if (await appLockService.Value.IsLockedAsync())
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(redirectUrl) && redirectUrl == ResourceStrings.GetString(11127))
            {
                await RedirectAsync(ResourceStrings.GetString(11220), true, true, true, false, null);
            }
        }

        /// <summary>
        /// Follows the same steps as CheckAuthorityAsync but skips the authority check, and it
        /// compares both the key and the url against its own fixed value.
        /// </summary>
        private async Task NavigateAndCheckLockAsync(string redirectUrl, string key, string navigationArgument)
        {
            analyticsTracker.Value.LogEvent(AnalyticsEvents.ManageCoverNavigateRequested, null, false, false, null);

            if (!string.IsNullOrWhiteSpace(key) && key == ResourceStrings.GetString(11055))
            {
                await navigationService.Value.NavigateToWithBackstackAsync(ResourceStrings.GetString(11053), BackStack, navigationArgument, null);
            }

            if (await appLockService.Value.IsLockedAsync())
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(redirectUrl) && redirectUrl == ResourceStrings.GetString(11055))
            {
                await RedirectAsync(ResourceStrings.GetString(11080), true, true, true, false, null);
            }
        }

        /// <summary>
        /// Bridges the synchronous RelayCommand callback to the async handler. Because the handler
        /// is async void, the command returns before the redirect finishes.
        /// </summary>
        private async void RedirectToWeb(RedirectEntry link)
        {
            await HandleRedirectAsync(link);
        }

        /// <summary>
        /// Wraps the dialog call as a Func&lt;Task&gt; so that LoadSectionsAsync can pass it to the
        /// main-thread dispatcher.
        /// </summary>
        private async Task DismissWaitAsync()
        {
            await dialogService.Value.DismissWaitAsync();
        }
    }
}

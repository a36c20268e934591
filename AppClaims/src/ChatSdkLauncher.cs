/*
 * Base class for the platform chat launchers. It reads chat credentials from remote configuration
 * on demand, fetches a messaging token, and then runs the launch in order: wait dialog, feature
 * check, initialisation, platform launch. When a step fails it shows a technical-issues dialog.
 * Subclasses supply the SDK-specific launch, user update, visibility and logout, and report back
 * through the protected helpers, which publish messages on the shared messenger or log analytics
 * events. The session fields, the visibility flag and the reset-pending flag are shared by
 * ResetSession, the token fetch and the readiness check. After ResetSession, a fresh token must be
 * fetched before the chat counts as ready again.
 */
namespace App.Claims
{
    using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
    using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Chat Service.
    /// </summary>
    public abstract class ChatSdkLauncher : IChatService
    {
        /// <summary>
        /// Each dependency is wrapped in Lazy and resolved on its first Value access, so
        /// constructing the launcher creates none of the services.
        /// </summary>
        private readonly Lazy<IRemoteConfiguration> configurationService;
        private readonly Lazy<IMessagingTokenProvider> messagingTokenProvider;
        private readonly Lazy<IExtendedDialogService> dialogService;
        private readonly Lazy<ISharedMessenger> mediatorInstance;
        private readonly Lazy<IAnalyticsTracker> analyticsTracker;
        protected const string EmptyValue = "";
        protected const string ReferenceTokenKey = "referenceToken";
        protected const string SelectedMemberKey = "selectedMember";
        protected const string HashKey = "hash";
        protected const string LastConversationKey = "LAST_CONVERSATION";
        protected const string ExistingConversationKey = "EXISTING_CONVERSATION";
        protected const string LaunchOptionsKey = "launchOptions";
        protected const string LandingScreenKey = "landingScreen";
        protected const string ModernKey = "MODERN";
        protected const string SprinklrCaseIdKey = "SprinklrCaseID";
        protected const string ConversationIdKey = "conversationId";
        protected const string ParamsKey = "params";
        /// <summary>
        /// Holds the source for the latest token request. Each initialisation cancels the previous
        /// source and replaces it, so only the newest request keeps an uncancelled token.
        /// </summary>
        private CancellationTokenSource cancellationTokenSourcegetCharToken;
        private string apiKey;
        /// <summary>
        /// Set by ResetSession and cleared after a successful token fetch. While it is true,
        /// IsChatReady returns false even if the chat is visible.
        /// </summary>
        private bool sessionResetPending;
        protected string sslPublicKey;
        protected string locale;
        protected string environment;
        protected string pushAppId;
        protected string appKey;
        protected string appId;
        protected string referenceToken;
        protected string membershipSuffix;
        protected string signature;
        /// <summary>
        /// Never assigned in this class; subclasses maintain it. It decides both readiness and
        /// whether a token refresh calls UpdateUser.
        /// </summary>
        protected bool isChatVisible;

        /// <summary>
        /// Abstracts Chat service methods that must be implemented by each platform.
        /// </summary>
        /// <param name="associatedParams"></param>
        /// <returns></returns>
        protected abstract Task<bool> LaunchChatAsync(IDictionary<string, string> associatedParams = null);

        /// <summary>
        /// Updates the chat user.
        /// </summary>
        protected abstract void UpdateUser();

        /// <summary>
        /// Check chat visibility.
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckIfChatIsVisible();

        /// <summary>
        /// Logs out of chat.
        /// </summary>
        public abstract void Logout();

        /// <summary>
        /// Close Chat Window.
        /// </summary>
        public abstract void CloseChatWindow();

        /// <summary>
        /// Check if there's unread messages.
        /// </summary>
        public abstract void CheckUnreadMessagesCount();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatSdkLauncher"/> class.
        /// </summary>
        /// <param name="configurationService">Configuration Service.</param>
        /// <param name="messagingTokenProvider">Messaging token provider.</param>
        /// <param name="dialogService">Dialog service.</param>
        /// <param name="mediatorInstance">Mediator instance.</param>
        /// <param name="analyticsTracker">Analytics tracker.</param>
        protected ChatSdkLauncher(
            Lazy<IRemoteConfiguration> configurationService,
            Lazy<IMessagingTokenProvider> messagingTokenProvider,
            Lazy<IExtendedDialogService> dialogService,
            Lazy<ISharedMessenger> mediatorInstance,
            Lazy<IAnalyticsTracker> analyticsTracker)
        {
            this.configurationService = configurationService;
            this.messagingTokenProvider = messagingTokenProvider;
            this.dialogService = dialogService;
            this.mediatorInstance = mediatorInstance;
            this.analyticsTracker = analyticsTracker;
        }

        /// <summary>
        /// Used to check credentials and connection to chat services, returns a value of true if it initialised correctly.
        /// </summary>
        /// <returns>Bool if chat successfully initialised.</returns>
        public virtual async Task<bool> InitialiseChatSdkAsync()
        {
            // A visible chat with no pending reset needs neither configuration reads nor a new
            // token.
            if (this.IsChatReady())
            {
                return true;
            }

            // Each setting is read only while it is null or empty, so values cached by an earlier
            // call are reused. A setting that comes back empty is read again on the next call.
            if (string.IsNullOrEmpty(this.appId))
            {
                this.appId = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ChatAppId);
            }

            if (string.IsNullOrEmpty(this.appKey))
            {
                this.appKey = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ChatAppKey);
            }

            if (string.IsNullOrEmpty(this.apiKey))
            {
                this.apiKey = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ChatApiKey);
            }

            if (string.IsNullOrEmpty(this.pushAppId))
            {
                this.pushAppId = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ChatPushAppId);
            }

            if (string.IsNullOrEmpty(this.environment))
            {
                this.environment = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ChatEnvironment);
            }

            if (string.IsNullOrEmpty(this.locale))
            {
                this.locale = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ChatLocale);
            }

            if (string.IsNullOrEmpty(this.sslPublicKey))
            {
                this.sslPublicKey = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.ChatSslPublicKey);
            }

            // Signals cancellation to any earlier request still holding the old token before a new
            // source is created.
            if (this.cancellationTokenSourcegetCharToken != null)
            {
                this.cancellationTokenSourcegetCharToken.Cancel();
            }

            this.cancellationTokenSourcegetCharToken = new CancellationTokenSource();

            var signatureToken = await this.GetMembershipTokenAsync(this.cancellationTokenSourcegetCharToken.Token);

            // GetMembershipTokenAsync turns any exception into null, so a failed token request
            // becomes false here. Exceptions from the configuration reads above are not caught and
            // reach the caller.
            return signatureToken != null;
        }

        /// <summary>
        /// Used to intitate the chat SDK connects to chat services and launches chat in single call.
        /// </summary>
        /// <param name="associatedParams">Associated params for X domain and Y domain.</param>
        /// <returns>Bool if chat successfully initialised.</returns>
        public async Task<bool> InitialiseAndLaunchChatAsync(IDictionary<string, string> associatedParams = null)
        {
            // The wait dialog is shown first, and each return path below dismisses it, either
            // directly or through ShowTechnicalIssuesAsync.
            await this.dialogService.Value.ShowWaitAsync();

            // When the feature is off, the error dialog is shown directly, without logging the
            // failure event that ShowTechnicalIssuesAsync records.
            if (!await this.IsFeatureOnAsync())
            {
                await this.dialogService.Value.DismissWaitAsync();

                await this.dialogService.Value.ShowTechnicalIssuesDialogAsync(null);

                return false;
            }

            if (!await this.InitialiseChatSdkAsync())
            {
                await this.ShowTechnicalIssuesAsync();
                return false;
            }

            // A fixed 100 ms pause between successful initialisation and dismissing the wait
            // dialog.
            await Task.Delay(100);

            await this.dialogService.Value.DismissWaitAsync();

            // By this point the wait dialog is already dismissed, so on failure
            // ShowTechnicalIssuesAsync dismisses it a second time before showing the error.
            if (!await this.LaunchChatAsync(associatedParams))
            {
                await this.ShowTechnicalIssuesAsync();
                return false;
            }

            // The success event is logged only after the platform launch returns true.
            this.analyticsTracker.Value.LogEvent(StringTable.Text082, null, true, false, null);

            return true;
        }

        /// <inheritdoc/>
        public async Task<bool> IsFeatureOnAsync()
        {
            // Redirect mode overrides the flag: when it is enabled, chat is reported off and the
            // flag is never queried.
            if (this.configurationService.Value.IsRedirectEnabled)
            {
                return false;
            }

            return await this.configurationService.Value.IsFeatureOnAsync(CardFeature.Flag8192, true);
        }

        /// <summary>
        /// Resets session properties.
        /// </summary>
        protected void ResetSession()
        {
            // Clearing the token fields and raising the pending flag makes IsChatReady false. The
            // next InitialiseChatSdkAsync therefore fetches a new token, and if the chat is still
            // visible then, that fetch calls UpdateUser.
            this.referenceToken = null;
            this.membershipSuffix = null;
            this.signature = null;
            this.sessionResetPending = true;
        }

        /// <summary>
        /// Notifies that the chat was closed.
        /// </summary>
        protected void NotifyChatClosed()
        {
            // A closed chat is signalled by sending an EmptyResponse, so subscribers must listen
            // for that message type.
            this.mediatorInstance.Value.Send(new EmptyResponse());
        }

        /// <summary>
        /// Notifies the count of open conversations.
        /// </summary>
        /// <param name="unreadMessagesCount">Unread messages count.</param>
        protected void NotifyUnreadCountChanged(int unreadMessagesCount)
        {
            // Publishes the given count wrapped in an OpenConversationsSummary message.
            this.mediatorInstance.Value.Send(new OpenConversationsSummary(unreadMessagesCount));
        }

        /// <summary>
        /// Notifies the count of unread messages.
        /// </summary>
        /// <param name="unreadMessagesCount">Unread messages count.</param>
        protected void NotifyChatVisibilityChanged(int unreadMessagesCount)
        {
            // Publishes the given count wrapped in an UnreadMessagesSummary message.
            this.mediatorInstance.Value.Send(new UnreadMessagesSummary(unreadMessagesCount));
        }

        /// <summary>
        /// Send chat start abandon event to analytics.
        /// </summary>
        /// <param name="visitorId">Visitor id.</param>
        /// <param name="indentifier">Member surffix.</param>
        protected void TrackChatRequest(string visitorId, string indentifier)
        {
            // The visitor id is compared with two resource strings, and a match logs the matching
            // abandonment event. Any other value, null included, logs nothing.
            if (visitorId == ResourceStrings.GetString(41191))
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ChatStartAbandonedNonIOS, null, false, false, null);
            }
            else if (visitorId == ResourceStrings.GetString(41213))
            {
                this.analyticsTracker.Value.LogEvent(AnalyticsEvents.ChatStartAbandonedIOS, null, false, false, null);
            }
        }

        /// <summary>
        ///  Gets signature token.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns></returns>
        private async Task<MembershipToken> GetMembershipTokenAsync(CancellationToken cancellationToken)
        {
            try
            {
                // The token is requested before the session state is checked, so every call issues
                // a request whichever branch runs.
                var request = await this.messagingTokenProvider.Value.IssueMessagingTokenAsync(cancellationToken);

                // UpdateUser runs when a reset is pending while the chat is visible, or when all
                // three session fields were already set. For example, after ResetSession with the
                // chat visible, the fields are null and the flag is true, so the first condition
                // holds. On the very first fetch the fields are null and the flag is false, so the
                // else branch only stores the values.
                if ((this.sessionResetPending && this.isChatVisible) || (!string.IsNullOrEmpty(this.referenceToken) && !string.IsNullOrEmpty(this.membershipSuffix) && !string.IsNullOrEmpty(this.signature)))
                {
                    this.referenceToken = request.ReferenceToken;
                    this.membershipSuffix = request.MembershipSuffix;
                    this.signature = request.Signature;
                    this.UpdateUser();
                    // Both branches clear the flag, so after any successful fetch IsChatReady
                    // depends on isChatVisible alone.
                    this.sessionResetPending = false;
                    return request;
                }
                else
                {
                    this.referenceToken = request.ReferenceToken;
                    this.membershipSuffix = request.MembershipSuffix;
                    this.signature = request.Signature;
                    this.sessionResetPending = false;

                    return request;
                }
            }
            catch (Exception)
            {
                // An exception from the request or from UpdateUser is reported as null. If
                // UpdateUser throws, the newly assigned fields are kept and the pending flag stays
                // set.
                return null;
            }
        }

        /// <summary>
        /// Ready means the chat is visible and no session reset is waiting for a new token.
        /// </summary>
        private bool IsChatReady()
        {
            return this.isChatVisible && !this.sessionResetPending;
        }

        private async Task ShowTechnicalIssuesAsync()
        {
            // The failure event is logged before the wait dialog is dismissed and the error dialog
            // is shown.
            this.analyticsTracker.Value.LogEvent(StringTable.Text083, null, true, false, null);

            await this.dialogService.Value.DismissWaitAsync();

            await this.dialogService.Value.ShowTechnicalIssuesDialogAsync(null);
        }
    }
}

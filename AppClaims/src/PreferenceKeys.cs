namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// User preferences service constants.
    /// </summary>
    internal static class PreferenceKeys
    {
        /// <summary>
        /// Device pin hash key.
        /// </summary>
        public const string PinHash = "mybupa.pinhash";

        /// <summary>
        /// Device pin attempts key.
        /// </summary>
        public const string PinAttempts = "mybupa.pinattempts";

        /// <summary>
        /// App last active key.
        /// </summary>
        public const string LastActive = "mybupa.lastactive";

        /// <summary>
        ///  Setting that shows whether the user wants to use Touch ID or not.
        /// </summary>
        public const string AllowTouchId = "mybupa.allowtouchid";

        /// <summary>
        /// Member ship key.
        /// </summary>
        public const string Membership = "mybupa.membership";

        /// <summary>
        /// Refresh membership details key.
        /// </summary>
        public const string MembershipRefresh = "mybupa.membership.refresh";

        /// <summary>
        /// Session key.
        /// </summary>
        public const string Session = "mybupa.session";

        /// <summary>
        /// OTC key.
        /// </summary>
        public const string Otc = "mybupa.otc";

        /// <summary>
        /// Lock key.
        /// </summary>
        public const string Lock = "mybupa.lock";

        /// <summary>
        /// Change pin attempts key.
        /// </summary>
        public const string ChangePinAttempts = "mybupa.change.pinattempts";

        /// <summary>
        /// Claim entities destination key.
        /// </summary>
        public const string ClaimsEntities = "mybupa.claims.entities";
        
        /// <summary>
        /// Claims age limit key.
        /// </summary>
        public const string ClaimsAge = "mybupa.claims.age";
        
        /// <summary>
        /// Claims detail limit key.
        /// </summary>
        public const string ClaimsDetail = "mybupa.claims.detail";

        /// <summary>
        /// The key for entire policies and MemberIds (hashed).
        /// </summary>
        public const string HashedOid = "mybupa.hashedOid";

        /// <summary>
        /// Login type of the user. 
        /// </summary>
        public const string UserLoginType = "mybupa.userLoginType";

        /// <summary>
        /// Key for active tokens belonging to the current user.
        /// </summary>
        public const string MobileApiStsTokens = "mybupa.mobileapi.sts.tokens";

        /// <summary>
        /// Key for active tokens belonging to the current user.
        /// </summary>
        public const string SsoStsTokens = "mybupa.sso.sts.tokens";

        /// <summary>
        /// The claims auth key.
        /// </summary>
        public const string ClaimsAuth = "mybupa.claims.auth";

        /// <summary>
        /// List of contacts associated with the user.
        /// </summary>
        public const string Contacts = "mybupa.contacts";

        /// <summary>
        /// Refresh contacts key.
        /// </summary>
        public const string ContactsRefresh = "mybupa.contacts.refresh";

        /// <summary>
        /// Current communication preferences key.
        /// </summary>
        public const string CommsPref = "mybupa.commspref";

        /// <summary>
        /// Refresh communication preferences key.
        /// </summary>
        public const string CommsPrefRefresh = "mybupa.commspref.refresh";

        /// <summary>
        /// Current list of modalities.
        /// </summary>
        public const string Modalities = "mybupa.modalities";

        /// <summary>
        /// Current modalities version.
        /// </summary>
        public const string ModalitiesVersion = "mybupa.modalities.version";

        /// <summary>
        /// Refresh modalities key.
        /// </summary>
        public const string ModalitiesRefresh = "mybupa.modalities.refresh";

        /// <summary>
        /// Managed cover menu items key.
        /// </summary>
        public const string MenuData = "mybupa.menudata";

        /// <summary>
        /// Key currect payment details.
        /// </summary>
        public const string CurrentPaymentDetails = "mybupa.payments.currentpaymentdetails";

        /// <summary>
        /// Key for current direct debit details.
        /// </summary>
        public const string CurrentDirectDebitDetails = "mybupa.payments.currentdirectdebitdetails";

        /// <summary>
        /// Key for current frequency details.
        /// </summary>
        public const string CurrentFrequencyDetails = "mybupa.payments.currentfrequencydetails";

        /// <summary>
        /// Key for last find a provider name.
        /// </summary>
        public const string LastFindAProviderName = "mybupa.lastfindaprovidername";

        /// <summary>
        /// Key for last find a provider detail.
        /// </summary>
        public const string LastFindAProviderDetail = "mybupa.lastfindaproviderdetail";

        /// <summary>
        /// Key for location not available.
        /// </summary>
        public const string LocationNotAvailableShown = "mybupa.locationnotavailableshown";

        /// <summary>
        /// Key for location permission checked
        /// </summary>
        public const string LocationPermissionsChecked = "mybupa.locationpermissionschecked";

        /// <summary>
        /// The nearest bravavel to centre.
        /// </summary>
        public const string NearestBravavelCentre = "mybupa.nearest.bupacentre";

        /// <summary>
        /// The is OSHC key.
        /// </summary>
        public const string IsOshc = "mybupa.isoshc";

        /// <summary>
        /// Cover key.
        /// </summary>
        public const string Cover = "mybupa.cover";

        /// <summary>
        /// OSHC claiming makes a call for the claim submission and the phone number could either be International or
        /// Domestic
        /// </summary>
        public const string OshcClaimPreferredPhoneType = "mybupa.oshcclaimpreferredphonetype";

        /// <summary>
        /// Pending notifications key
        /// </summary>
        public const string PendingNotifications = "mybupa.pendingnotifications";

        /// <summary>
        /// Version check key.
        /// </summary>
        public const string VersionCheck = "mybupa.versioncheck";

        /// <summary>
        /// The has shown prestart message.
        /// </summary>
        public const string HasShownPrestartMessage = "mybupa.hasshownprestartmessage";

        /// <summary>
        /// Redirect key.
        /// </summary>
        public const string Redirect = "mybupa.redirect";

        /// <summary>
        /// Is pin set key.
        /// </summary>
        public const string IsPinSet = "mybupa.ispinset";

        /// <summary>
        /// Used to keep a persistent cache during the app.
        /// </summary>
        public const string Cache = "mybupa.cache";

        /// <summary>
        /// Prevents opening leaving the app message when expanss button is clicked.
        /// </summary>
        public const string LeavingAppMessageShown = "mybupa.leavingapp.message.shown";

        /// <summary>
        /// Key to show the tool tip over the menu icon.
        /// </summary>
        public const string FapMfpShown = "mybupa.fap.mfp.shown";

        /// <summary>
        /// Key to show tool tip to LHSM users if they haven't logged online and their policy can be upgraded to MFP.
        /// </summary>
        public const string FapOnlineShown = "mybupa.fap.online.shown";

        /// <summary>
        /// Point of sale title.
        /// </summary>
        public const string Pos = "mybupa.pos";

        /// <summary>
        /// Random number key.
        /// </summary>
        public const string RandomKey = "mybupa.random.key";

        /// <summary>
        /// Member id and suffix hash key.
        /// </summary>
        public const string MemberIdSuffixHashKey = "mybupa.memberidsuffixhash.key";

        /// <summary>
        /// Key for app installed tag that stores notification handle.
        /// </summary>
        public const string AppInstallTag = "mybupa.appinstalltag";

        /// <summary>
        /// Current notification handle key.
        /// </summary>
        public const string PnsHandleHash = "mybupa.pnshandlehash";

        /// <summary>
        /// A key to be used in setting notification handle
        /// </summary>
        public const string PnsHandle = "mybupa.pnshandle";

        /// <summary>
        /// Key for current notification handle to be registered with Notification Hub.
        /// </summary>
        public const string PnsHandleRegisterKey = "mybupa.PnsHandleRegisterKey";

        /// <summary>
        /// Key for current notification handle to be updated with Notification Hub.
        /// </summary>
        public const string PnsHandleUpdateKey = "mybupa.PnsHandleUpdateKey";

        /// <summary>
        /// Key for the date when notification was updated.
        /// </summary>
        public const string PnsHandleDateUpdatedKey = "mybupa.PnsHandleDateUpdatedKey";

        /// <summary>
        /// Key for PNS handle.
        /// </summary>
        public const string GuidKey = "00bb804a-0108-47e5-a89d-f073f77b261f";

        /// <summary>
        /// Key for PNS object to be deleted from Notification Hub upon logout.
        /// </summary>
        public const string PnsHandleDeletePnsObjectKey = "mybupa.PnsHandleDeletePnsObjectKey";

        /// <summary>
        /// Key for notification badge count.
        /// </summary>
        public const string NotificationBadgeCount = "mybupa.NotificationBadgeCount";

        /// <summary>
        /// Key for notification permission status.
        /// </summary>
        public const string PushPermissionStatus = "mybupa.PushPermissionStatus";

        /// <summary>
        /// Key for Conversation Id extras.
        /// </summary>
        public const string ConversationId = "conversationId";

        /// <summary>
        /// Key for the push notification value we got when the notification arrived.
        /// </summary>
        public const string PnsHandleNsDataKey = "mybupa.PnsHandleNsDataKey";

        /// <summary>
        /// Current enrolment year key.
        /// </summary>
        public const string EnrolmentYear = "mybupa.enrolment.year";

        /// <summary>
        /// Key for latest app version.
        /// </summary>
        public const string CurrentVersion = "mybupa.current.version";

        /// <summary>
        /// Key for digitalcard current card number.
        /// </summary>
        public const string DigitalCardNumber = "mybupa.digitalcard.number";

        /// <summary>
        /// Key for digital card details
        /// </summary>
        public const string DigitalCardsDetails = "mybupa.digitalcards.details";

        /// <summary>
        /// Key for digitalcard hint to inform user about the multicard label change.
        /// </summary>
        public const string DigitalCardsMulticardHint = "mybupa.digitalcards.multicard.hint";

        /// <summary>
        /// Key for digitalcard promotion last shown date.
        /// </summary>
        public const string DigitalCardPromotionShownDate = "mybupa.digitalcard.promotion.shown.date";

        /// <summary>
        /// Key for digitalcard promotion has been opted-out. 
        /// </summary>
        public const string DigitalCardPromotionOptOut = "mybupa.digitalcard.promotion.optout";

        /// <summary>
        /// Cached digital card slider preference result.
        /// </summary>
        public const string DigitalCardCardPref = "mybupa.digitalcard.cardpref";

        /// <summary>
        /// Show digital card on the next appearance, if possible
        /// </summary>
        public const string DigitalCardCardPrefNextShow = "mybupa.digitalcard.cardpref.next.show";

        /// <summary>
        /// Show digital card on the first appearance, if possible
        /// </summary>
        public const string DigitalCardCardPrefFirstShow = "mybupa.digitalcard.cardpref.first.show";

        /// <summary>
        /// Key for not covered items message.
        /// </summary>
        public const string ExtrasNtMessageShown = "mybupa.extras.nt.message.shown";

        /// <summary>
        /// Key for connected care promotion last shown date.
        /// </summary>
        public const string ConnectedCareDomesticGpPromoShownDate = "mybupa.connectedcare.domesticgp.promo.shown.date";

        /// <summary>
        /// Key for connected care promotion has been opted-out. 
        /// </summary>
        public const string ConnectedCareDomesticGpPromoOptOut = "mybupa.connectedcare.domesticgp.promo.optout";

        /// <summary>
        /// Key for manage your cover message shown.
        /// </summary>
        public const string ManageCoverMessageShownDate = "mybupa.manage.cover.message.shown.date";

        /// <summary>
        /// key for manage your cover icon.
        /// </summary>
        public const string ManageCoverShown = "mybupa.manage.cover.shown";

        public const string DigitalCardMultiCardHintSeen = "DigitalCardMultiCardHintSeen";

        public const string NextDismissalDateForADigitalCardCampaign = "NextDismissalDateForADigitalCardCampaign";

        public const string IsInstallDigitalCardCampaignDismissed = "IsInstallDigitalCardCampaignDismissed";

        /// <summary>
        /// Key for storing time of check to show app rating.
        /// </summary>
        public const string LastRatingCheckDateKey = "mybupa.lastratingcheckdate.key";

        /// <summary>
        /// Key for storing the first login date.
        /// </summary>
        public const string FirstLoginDateKey = "mybupa.firstlogindate.key";

        /// <summary>
        /// Key for pass serial numbers.
        /// </summary>
        public const string PassSerialNumbers = "mybupa.pass.serialnumbers";

        /// <summary>
        /// Key for the last upgrade prompt time.
        /// </summary>
        public const string LastUpgradePromptTime = "mybupa.lastupgradeprompt.time";

        /// <summary>
        /// Queue key.
        /// </summary>
        public const string Queue = "mybupa.queue";

        /// <summary>
        /// Complex product key.
        /// </summary>
        public const string ComplexProduct = "mybupa.complex.product";

        /// <summary>
        /// Key for a previous forced logout.
        /// </summary>
        public const string ForcedLogoutPreviously = "mybupa.forced.logout.previously";

        /// <summary>
        /// Key for the simpler registration request.
        /// </summary>
        public const string SimplerRegRegistrationRequest = "mybupa.simplerreg.registrationrequest";

        /// <summary>
        /// Key for a requested deletion.
        /// </summary>
        public const string DeleteRequested = "mybupa.delete.requested";

        /// <summary>
        /// Key for the credit card token validation time.
        /// </summary>
        public const string CreditCardTokenValidationTime = "mybupa.creditcard.token.validationtime";

        /// <summary>
        /// Copayment key.
        /// </summary>
        public const string Copayment = "mybupa.copayment";

        /// <summary>
        /// Key for online authorised people.
        /// </summary>
        public const string OnlineAuthPeople = "mybupa.online.auth.people";

        /// <summary>
        /// Key for the feedback init token.
        /// </summary>
        public const string FeedbackInitToken = "mybupa.feedback.inittoken";

        /// <summary>
        /// Config key.
        /// </summary>
        public const string Config = "mybupa.config";

        /// <summary>
        /// Key for active sessions.
        /// </summary>
        public const string ActiveSessions = "mybupa.active.sessions";

        /// <summary>
        /// Key for completed token migration.
        /// </summary>
        public const string TokenMigrationCompleted = "mybupa.token.migration.completed";

        /// <summary>
        /// Account management key.
        /// </summary>
        public const string AccountManagement = "mybupa.account.management";

        /// <summary>
        /// Account management auth key.
        /// </summary>
        public const string AccountManagementAuth = "mybupa.account.management.auth";

        /// <summary>
        /// Key for previous prior app version.
        /// </summary>
        public const string PriorAppVersion = "mybupa.priorAppVersion";

        /// <summary>
        /// User Policy Flag.
        /// </summary>
        public const string PolicyIsUnderage = "mybupa.policy.isunderage";
    }
}

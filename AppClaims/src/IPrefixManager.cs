namespace App.Claims
{
    /// <summary>
    /// Cache entry states. Values run from 0 (Missing) to 4 (Pinned); they are plain values, not
    /// flags.
    /// </summary>
    internal enum CacheEntryState
    {
        /// <summary>
        /// The entry is missing.
        /// </summary>
        Missing = 0,

        /// <summary>
        /// The entry is fresh.
        /// </summary>
        Fresh = 1,

        /// <summary>
        /// The entry is stale.
        /// </summary>
        Stale = 2,

        /// <summary>
        /// The entry has expired.
        /// </summary>
        Expired = 3,

        /// <summary>
        /// The entry is pinned.
        /// </summary>
        Pinned = 4,
    }

    /// <summary>
    /// Implemented by cached payloads that record when they were refreshed. LastUpdatedOn is null
    /// when the value has never been set.
    /// </summary>
    internal interface ILastUpdated
    {
        /// <summary>
        /// Gets or sets the date the cache was last updated.
        /// </summary>
        System.DateTime? LastUpdatedOn { get; set; }
    }

    /// <summary>
    /// Persisted storage key names. PersistentReadItem is a format string: fill {0} with
    /// string.Format to get one key per inbox item. Changing any value orphans data already stored
    /// under the old key.
    /// </summary>
    internal static class StorageKeys
    {
        /// <summary>
        /// Extras movements.
        /// </summary>
        public const string ExtrasMovements = "mybupa.extras";

        /// <summary>
        /// Extras spots metadata.
        /// </summary>
        public const string ExtrasSpotsMetadata = "mybupa.extras.metadata";

        /// <summary>
        /// Inbox.
        /// </summary>
        public const string Inbox = "mybupa.inbox";

        /// <summary>
        /// Persistent read item.
        /// </summary>
        public const string PersistentReadItem = "mybupa.inbox.item.{0}";

        /// <summary>
        /// Document types.
        /// </summary>
        public const string DocumentTypes = "mybupa.documenttypes";

        /// <summary>
        /// Info messages.
        /// </summary>
        public const string InfoMessages = "mybupa.infoMessages";

        /// <summary>
        /// Communication preferences.
        /// </summary>
        public const string CommunicationPreferences = "mybupa.metadata.commsPref";

        /// <summary>
        /// Certificate pinning keys.
        /// </summary>
        public const string CertificatePinningKeys = "mybupa.pinning.keys";

        public const string AesKeyKey = "app.aesKeyKey";

        /// <summary>The stored token details of the signed-in user (see <see cref="CoreConstants.MemoryKeys.BffApiResult"/>).</summary>
        public static readonly string BefRefreshTokenCookie = CoreConstants.MemoryKeys.BffApiResult;

        public const string BffApiRefreshToken = "app.bffApiRefreshToken";

        public const string CachedMemberships = "app.cachedMemberships";

        public const string CachedPolicySwitched = "app.cachedPolicySwitched";

        public const string CrashLoggerCustomAttributes = "app.crashLoggerCustomAttributes";

        public const string CrashLoggerDefaultAttributes = "app.crashLoggerDefaultAttributes";

        public const string CurrentAccountManagementActionAndResultFilePath = "app.currentAccountManagementActionAndResultFilePath";

        public const string ExternalLoginActionProgressCancellationToken = "app.externalLoginActionProgressCancellationToken";

        public const string ExtrasServiceSelectionHasDisplayed = "app.extrasServiceSelectionHasDisplayed";

        public const string HasSeenGPSBackgroundMessage = "app.hasSeenGPSBackgroundMessage";

        public const string HomeScreenDismissedPrefix = "app.homeScreenDismissedPrefix";

        /// <summary>The account's policies as PolicyManager caches them (<see cref="CachedMemberships"/>), read back for a switch.</summary>
        public const string LongRunCachedMemberships = CachedMemberships;

        public const string NotClearOnLogout = "app.notClearOnLogout";

        public const string OIDCEnableRedirection = "app.oIDCEnableRedirection";

        public const string OidClaim = "app.oidClaim";

        /// <summary>A policy stored for a later switch is stored as the current one; the switch in memory comes when it is read.</summary>
        public const string PendingPolicy = PolicyManager.CurrentPolicyKey;

        public const string PermissionRequested = "app.permissionRequested";

        public const string TokenDetails = "app.tokenDetails";
    }
}

/*
 * Sends analytics events and screen views to Tealium on a background task, initialising the
 * subclass's Tealium instance on first use. Each public LogEvent call queues work that takes one
 * process-wide lock and initialises Tealium and its session data if needed. It then builds an
 * attribute dictionary from stored identifiers, plus membership cover details when requested,
 * merges the caller's data into it and tracks the result as a view or an event. Subclasses supply
 * the Tealium instance and PlatformInitAsync. Collaborators are held as Lazy, so each is resolved
 * on first use rather than at construction.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Constants;
using Tealium;

namespace App.Claims
{
    internal abstract class TealiumTracker : IAnalyticsTracker
    {
        protected const string SessionIdKey = "tealium_session_id";

        /// <summary>
        /// Static, so it is shared by every instance and subclass: initialisation, event building
        /// and tracking run for one call at a time.
        /// </summary>
        private static readonly SemaphoreSlim LogEventLock = new(1);

        private readonly System.Lazy<IExceptionLogger> _exceptionLogger;
        private readonly System.Lazy<FallbackStoreFactory> _fallbackStoreFactory;
        private readonly System.Lazy<IStorageService> _storageService;
        private readonly System.Lazy<IMembershipSession> _membershipSession;

        protected TealiumTracker(
            System.Lazy<IExceptionLogger> exceptionLogger,
            System.Lazy<FallbackStoreFactory> fallbackStoreFactory,
            System.Lazy<IStorageService> storageService,
            System.Lazy<IMembershipSession> membershipSession)
        {
            _exceptionLogger = exceptionLogger;
            _storageService = storageService;
            _fallbackStoreFactory = fallbackStoreFactory;
            _membershipSession = membershipSession;
        }

        /// <summary>
        /// A null value means not yet initialised; LogEvent calls PlatformInitAsync, which must set
        /// this, before anything reads it.
        /// </summary>
        protected abstract global::Tealium.ITealium Tealium { get; set; }

        private bool TealiumInitialised
        {
            get { return Tealium != null; }
        }

        /// <summary>
        /// Returns immediately; the work runs on a thread-pool task, so the callback, if any, runs
        /// on that background thread after the dispatch has been handed to Tealium.
        /// </summary>
        public void LogEvent(string eventName, ICollection<KeyValuePair<string, string>> eventData = null, bool isView = false, bool injectTealiumHeaderData = false, Action callback = null)
        {
            Task.Run(async () =>
            {
                try
                {
                    await LogEventLock.WaitAsync().ConfigureAwait(false);
                    // Checked while holding the lock, so two concurrent first calls cannot both
                    // initialise; the second sees the instance set by the first.
                    if (!TealiumInitialised)
                    {
                        await PlatformInitAsync().ConfigureAwait(false);
                        // Session data is added only in this branch, so it is written once per
                        // initialisation rather than on every event.
                        AddSessionDataToLayer();
                    }

                    await LogEventAsync(eventName, eventData, isView, injectTealiumHeaderData).ConfigureAwait(false);

                    // The callback runs while the lock is still held; a callback that calls
                    // LogEvent again only queues another task, so it does not block.
                    callback?.Invoke();
                }
                finally
                {
                    LogEventLock.Release();
                }
            });
        }

        protected abstract Task PlatformInitAsync();

        /// <summary>
        /// Any exception while building or tracking is logged and swallowed, so a failure drops
        /// only this event and never reaches the background task.
        /// </summary>
        private async Task LogEventAsync(string eventName, ICollection<KeyValuePair<string, string>> eventData, bool isView = false, bool injectTealiumHeaderData = false)
        {
            try
            {
                // The Tealium visitor id is passed through as the visitor id parameter of the
                // enrichment lookup.
                var dataDictionary = await GetMembershipDataAsync(GetVisitorId(), isView, injectTealiumHeaderData);

                // A null or empty collection adds nothing to the generated attributes.
                if (eventData is { Count: > 0 })
                {
                    foreach (var (key, value) in eventData)
                    {
                        // TryAdd keeps an existing entry, so on a key clash the generated
                        // identifier or membership value wins. For example, if the dictionary
                        // already holds key K, a caller's pair for K is ignored.
                        dataDictionary.TryAdd(key, value);
                    }
                }

                LogEvent(eventName, isView, dataDictionary);
            }
            catch (Exception exception)
            {
                await _exceptionLogger.Value.LogHandledExceptionAsync(exception).ConfigureAwait(false);
            }
        }

        private void LogEvent(string eventName, bool isView, Dictionary<string, object> eventData)
        {
            // The flag chooses the dispatch type only; the same merged attributes go into both
            // kinds.
            global::Tealium.Dispatch dispatch = isView ? new TealiumView(eventName, eventData) : new TealiumEvent(eventName, eventData);
            Tealium.Track(dispatch);
        }

        /// <summary>
        /// Returns a list with the single category pair when the session has a category, and an
        /// empty list otherwise. It uses the same key that GetMembershipInfoAsync uses for the
        /// category.
        /// </summary>
        public List<KeyValuePair<string, string>> MembershipCategoryData()
        {
            List<KeyValuePair<string, string>> membershipDataList = new();
            string memberCategory = _membershipSession.Value.ProductSubCategoryAnalyticsValue;

            if (!string.IsNullOrEmpty(memberCategory))
            {
                membershipDataList.Add(new KeyValuePair<string, string>(StringTable.Text012, memberCategory));
            }

            return membershipDataList;
        }

        /// <summary>
        /// Reads the instance directly, outside the lock, so it needs Tealium to be initialised
        /// already; LogEventAsync calls it only after initialisation.
        /// </summary>
        public string GetVisitorId()
        {
            return Tealium.GetVisitorId();
        }

        public virtual string GetSessionId()
        {
            // The literal matches SessionIdKey. A missing entry returns null rather than an empty
            // string.
            var sessionId = Tealium.GetFromDataLayer("tealium_session_id");
            return sessionId == null ? null : sessionId.ToString();
        }

        private async Task<Dictionary<string, object>> GetMembershipDataAsync(string visitorId, bool isView, bool injectTealiumHeaderData)
        {
            // For views the visitor id is replaced by an empty string, and GetUserIdentifierAsync
            // then leaves the visitor id attribute out. Only events carry it.
            var dictionary = injectTealiumHeaderData
                ? await GetMembershipInfoAsync(isView ? string.Empty : visitorId)
                : await GetUserIdentifierAsync(isView ? string.Empty : visitorId);

            return dictionary;
        }

        /// <summary>
        /// Starts from the identifier attributes and adds each cover, category and cohort value
        /// only when it is non-empty. If an exception is thrown partway, it is logged and the
        /// entries added so far are still returned.
        /// </summary>
        private async Task<Dictionary<string, object>> GetMembershipInfoAsync(string visitorId)
        {
            var dictionary = await GetUserIdentifierAsync(visitorId);

            try
            {
                var membershipInfo = _membershipSession.Value.Membership;

                if (membershipInfo == null)
                {
                    return dictionary;
                }

                var packageName = membershipInfo.Cover?.PackageName;

                if (!string.IsNullOrEmpty(packageName))
                {
                    dictionary.Add(StringTable.Text004, packageName);
                }

                var memberCoverIdentifier = membershipInfo.Cover?.ProductDetailsForCover?.HospitalProduct?.OptId;

                if (!string.IsNullOrEmpty(memberCoverIdentifier))
                {
                    dictionary.Add(StringTable.Text005, memberCoverIdentifier);
                }

                var memberCoverDescription = membershipInfo.Cover?.ProductDetailsForCover?.HospitalProduct?.CoverDescription;

                if (!string.IsNullOrEmpty(memberCoverDescription))
                {
                    dictionary.Add(StringTable.Text006, memberCoverDescription);
                }

                // When HospitalProduct or anything before it is null, the whole chain yields null
                // and nothing is added. When the product exists but has no level,
                // GetValueOrDefault gives the default value, and its text is added.
                var memberCoverLevel = membershipInfo.Cover?.ProductDetailsForCover?.HospitalProduct?.CoverLevel.GetValueOrDefault().ToString();

                if (!string.IsNullOrEmpty(memberCoverLevel))
                {
                    dictionary.Add(StringTable.Text007, memberCoverLevel);
                }

                var memberAddonIdentifier = membershipInfo.Cover?.ProductDetailsForCover?.AncillaryProduct?.OptId;

                if (!string.IsNullOrEmpty(memberAddonIdentifier))
                {
                    dictionary.Add(StringTable.Text008, memberAddonIdentifier);
                }

                var memberAddonDescription = membershipInfo.Cover?.ProductDetailsForCover?.AncillaryProduct?.CoverDescription;

                if (!string.IsNullOrEmpty(memberAddonDescription))
                {
                    dictionary.Add(StringTable.Text009, memberAddonDescription);
                }

                var memberAddonLevel = membershipInfo.Cover?.ProductDetailsForCover?.AncillaryProduct?.CoverLevel.GetValueOrDefault().ToString();

                if (!string.IsNullOrEmpty(memberAddonLevel))
                {
                    dictionary.Add(StringTable.Text010, memberAddonLevel);
                }

                var memberCategory = _membershipSession.Value.ProductSubCategoryAnalyticsValue;

                if (!string.IsNullOrEmpty(memberCategory))
                {
                    dictionary.Add(StringTable.Text012, memberCategory);
                }

                var memberCohort = _membershipSession.Value.ContributorType;

                if (!string.IsNullOrEmpty(memberCohort))
                {
                    dictionary.Add(StringTable.Text013, memberCohort);
                }
            }
            catch (Exception exception)
            {
                await _exceptionLogger.Value.LogHandledExceptionAsync(exception);
            }

            return dictionary;
        }

        /// <summary>
        /// Collects identifiers in a fixed order: the visitor id, two values from the storage
        /// service, then one from the fallback store factory, which is cast to IPreferenceStore to
        /// read it. Empty or missing values are skipped, so the result may be empty.
        /// </summary>
        private async Task<Dictionary<string, object>> GetUserIdentifierAsync(string visitorId)
        {
            var attributeData = new Dictionary<string, object>();

            if (!string.IsNullOrEmpty(visitorId))
            {
                attributeData.Add(StringTable.Text018, visitorId);
            }

            var unbrandedGuid = await _storageService.Value.GetStringAsync(HybridConstants.UnbrandedGuidKey);

            if (!string.IsNullOrEmpty(unbrandedGuid))
            {
                attributeData.Add(StringTable.Text001, unbrandedGuid);
            }

            var uhiPermId = await _storageService.Value.GetStringAsync(HybridConstants.UhiPermIdKey);
            if (!string.IsNullOrEmpty(uhiPermId))
            {
                attributeData.Add(StringTable.Text026, uhiPermId);
            }

            var bravavelGlobalId = await ((IPreferenceStore)_fallbackStoreFactory.Value).GetStringAsync(HybridConstants.BravavelGlobalIdKey);

            if (!string.IsNullOrEmpty(bravavelGlobalId))
            {
                attributeData.Add(StringTable.Text002, bravavelGlobalId);
            }

            return attributeData;
        }

        /// <summary>
        /// Both entries use Expiry.Untilrestart, so they stay in the data layer until the app
        /// restarts.
        /// </summary>
        private void AddSessionDataToLayer()
        {
            Tealium.AddToDataLayer(
                new Dictionary<string, object>(1) { { "tealium_implementation_type", "native" } },
                Expiry.Untilrestart);

            Tealium.AddToDataLayer(
                new Dictionary<string, object>(1) { { "tealium_customer_type_uk", "member" } },
                Expiry.Untilrestart);
        }
    }
}

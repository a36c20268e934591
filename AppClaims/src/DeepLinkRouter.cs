/*
 * Turns an incoming URL into a call on a registered handler. ProcessUrlClickAsync checks that the
 * app is ready, ProcessUrl parses and validates the URL into a LinkInfo, and TryOpenLinkAsync
 * resolves the type registered for the link's host from the container and dispatches on the
 * interface that object implements. Handler types are added through RegisterUrlHandler, keyed by
 * the lowercased URL string. A link that arrives while the app lock reports locked is stored in
 * deferredDeepLinkContext and retried once when the next RawMessage arrives through the messenger.
 * Each new attempt cancels the previous token source, and Dispose or the finalizer cancels the
 * current one and unregisters from the messenger.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;

namespace App.Claims
{
    internal sealed class DeepLinkRouter : LinkRouterBase, IDisposable
    {
        private const string SchemeURN = "p";
        private const string SchemeDeepLink = "link";
        /// <summary>
        /// Hosts that skip the scheme check in ProcessUrl; a URL on any other host must carry one
        /// specific scheme.
        /// </summary>
        private readonly List<string> urlOverlayHosts = new()
        {
            ResourceStrings.GetString(187485), ResourceStrings.GetString(187508)
        };

        /// <summary>
        /// Taken from the static bootstrap when the object is created; TryOpenLinkAsync resolves
        /// handler types from this container rather than through the constructor's services.
        /// </summary>
        private readonly IContainer container = ContainerBootstrap.Container;
        /// <summary>
        /// Lazy services are created on first use; the constructor touches only the messenger.
        /// </summary>
        private readonly Lazy<MembershipService> membershipService;
        private readonly Lazy<ISecureKeyStore> secureKeyStore;
        private readonly Lazy<INavigationService> navigationService;
        private readonly Lazy<IAppLockService> unlockService;
        private readonly Lazy<ILoggingService> loggingService;
        private readonly Lazy<ISharedMessenger> messenger;

        /// <summary>
        /// Matched against the URL-decoded full URL in ProcessOnAppURLs; the deep-link pattern
        /// below plays the same role in ProcessCustomScheme.
        /// </summary>
        private readonly Lazy<Regex> regexExtractURN = new(
                                                                   new Regex(pattern: ResourceStrings.GetString(187531),
                                                                             RegexOptions.IgnoreCase | RegexOptions.Compiled));
        private readonly Lazy<Regex> regexExtractDeepLink = new(
                                                                    new Regex(pattern: ResourceStrings.GetString(187604),
                                                                              RegexOptions.IgnoreCase | RegexOptions.Compiled));

        /// <summary>
        /// Keys are lowercased on registration, while TryOpenLinkAsync looks up link.Host as it
        /// stands with the default comparer, so a match needs the host to equal the lowercased key.
        /// </summary>
        private readonly IDictionary<string, Type> registeredTypes = new Dictionary<string, Type>();

        /// <summary>
        /// Set only when a link arrives while the app is locked; a later locked link overwrites it,
        /// so at most one link waits for replay.
        /// </summary>
        private LinkInfo? deferredDeepLinkContext;
        /// <summary>
        /// Shared by click handling and resume replay; whichever starts last cancels the one in
        /// flight.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource;

        public DeepLinkRouter(Lazy<MembershipService> membershipService, Lazy<IAppLockService> unlockService,
                              Lazy<ISecureKeyStore> secureKeyStore, Lazy<INavigationService> navigationService,
                              Lazy<ILoggingService> logger, Lazy<ISharedMessenger> messenger)
        {
            this.membershipService = membershipService;
            this.secureKeyStore = secureKeyStore;
            this.navigationService = navigationService;
            this.unlockService = unlockService;
            this.loggingService = logger;
            this.messenger = messenger;

            // Registered for every RawMessage; the handler acts only when a deferred link is
            // stored.
            this.messenger.Value.Register<RawMessage>(this, this.OnApplicationResumeMessage);
        }

        ~DeepLinkRouter()
        {
            // Finalizer path, reached only when Dispose was not called, since Dispose suppresses
            // finalization.
            this.ReleaseResources();
        }

        /// <summary>
        /// Converts a URL into a deep link definition.
        /// </summary>
        /// <param name="url">The URL to process.</param>
        /// <param name="isDeferredLaunch">Flag indicating whether we launched due to an action taken before
        /// (for example a tap on a notification or a tap on an app-links URL).  Default value is
        /// not deferred.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        public async Task ProcessUrlClickAsync(string url, bool isDeferredLaunch = false)
        {
            try
            {
                // Cancels an earlier call still in flight; that call sees the request after its
                // readiness await and returns without navigating.
                this.cancellationTokenSource?.Cancel();
                this.cancellationTokenSource = new CancellationTokenSource();
                CancellationToken token = this.cancellationTokenSource.Token;

                // An empty URL still cancels the earlier attempt before returning.
                if (string.IsNullOrEmpty(url))
                {
                    return;
                }

                // Ready means both the membership service and the stored flag read by
                // CheckIsReadyAsync report true.
                bool appReady = await this.IsReadyAsync().ConfigureAwait(continueOnCapturedContext: true);

                // A newer click arrived while readiness was being checked, so this one gives way.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // When not ready, deferred launches go through HandleDeferredLaunch(false); direct
                // clicks navigate to a separate key in the same category.
                if (!appReady)
                {
                    if (isDeferredLaunch)
                    {
                        this.HandleDeferredLaunch(false);
                    }
                    else
                    {
                        ((NavigationService)this.navigationService.Value).NavigateTo(ResourceStrings.GetString(187846), ServiceCategory.Option11);
                    }

                    return;
                }

                LinkInfo? context = this.ProcessUrl(url, true);

                if (context is null)
                {
                    // A URL that fails parsing or validation sends a deferred or direct launch to
                    // the default landing page.
                    this.HandleDeferredLaunch(true);

                    return;
                }

                // Silent is the inverse of isDeferredLaunch, so a launch from a notification or
                // app-link tap is processed non-silently.
                bool handled = await this.TryOpenLinkAsync(context.Value, !isDeferredLaunch, token)
                                         .ConfigureAwait(continueOnCapturedContext: true);

                // Only deferred launches fall back to the default page, and not when a newer
                // attempt has taken over. A link stored because the app is locked also returns
                // false here, so the default page shows until the resume replay.
                if (!handled && isDeferredLaunch && !token.IsCancellationRequested)
                {
                    this.HandleDeferredLaunch(true);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Registers a service that maps to a URL.
        /// </summary>
        /// <typeparam name="TService">The service to use for handling the URL.</typeparam>
        /// <param name="url">The URL to map to the service.</param>
        public void RegisterUrlHandler<TService>(string url)
            where TService : IAccountSessionService
        {
            Type type = typeof(TService);
            // Lowercased with the current culture; registering the same key again replaces the
            // earlier type, so "Claims" then "claims" leaves one entry holding the second type.
            if (this.registeredTypes.ContainsKey(url.ToLower()))
            {
                this.registeredTypes[url.ToLower()] = type;
            }
            else
            {
                this.registeredTypes.Add(key: url.ToLower(), type);
            }
        }

        public void Dispose()
        {
            this.ReleaseResources();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// True navigates to the default landing key with no category; false navigates to another
        /// key under Option11.
        /// </summary>
        protected void HandleDeferredLaunch(bool isDefaultLaunch)
        {
            if (isDefaultLaunch)
            {
                ((NavigationService)this.navigationService.Value).NavigateTo(ResourceStrings.GetString(187666));
            }
            else
            {
                ((NavigationService)this.navigationService.Value).NavigateTo(ResourceStrings.GetString(187671), ServiceCategory.Option11);
            }
        }

        private void ReleaseResources()
        {
            this.cancellationTokenSource?.Cancel();

            this.messenger.Value.Unregister<RawMessage>(this);
        }

        private async Task<bool> TryOpenLinkAsync(LinkInfo link, bool silent, CancellationToken cancellationToken)
        {
            // An unregistered host is logged together with the original URL and reported as not
            // handled.
            if (!this.registeredTypes.TryGetValue(link.Host, out Type? type))
            {
                await this.loggingService.Value.LogHandledExceptionAsync(
                                  new Exception(ResourceStrings.GetString(187753) + link.OriginalUrl))
                          .ConfigureAwait(continueOnCapturedContext: true);
                return false;
            }

            if (type is null)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(
                                  new Exception(ResourceStrings.GetString(187787) + link.OriginalUrl))
                          .ConfigureAwait(continueOnCapturedContext: true);
                return false;
            }

            // Declared outside the try so the finally block can dispose a resolved service on
            // every exit path, including the locked and failure returns.
            object? service = null;
            try
            {
                // Resolve throws when the type is not registered in the container; the general
                // catch logs that and returns false.
                service = this.container.Resolve(type);
                if (service is null)
                {
                    return false;
                }

                // The lock is checked after resolving, and a locked app stores the link for
                // OnApplicationResumeMessage instead of opening it.
                bool isLocked = await this.unlockService.Value.IsLockedAsync().ConfigureAwait(continueOnCapturedContext: true);
                // Cancellation here surfaces as OperationCanceledException, which returns false
                // without logging.
                cancellationToken.ThrowIfCancellationRequested();

                if (isLocked)
                {
                    this.deferredDeepLinkContext = link;
                    return false;
                }

                // The order of the checks decides dispatch: a service implementing more than one
                // of these interfaces is handled by the first match.
                if (service is IAccountManagementFlow accountManagementService)
                {
                    return await this.ProcessHandlerAsync(accountManagementService, link, silent)
                                     .ConfigureAwait(continueOnCapturedContext: true);
                }
                else if (service is IClaimServiceSelectionView selectionView)
                {
                    return await ProcessProcessorAsync(selectionView, link, silent)
                                     .ConfigureAwait(continueOnCapturedContext: true);
                }
                else if (service is INavigable navigable)
                {
                    return await this.NavigateFallbackAsync(navigable).ConfigureAwait(continueOnCapturedContext: true);
                }
                else
                {
                    await this.loggingService.Value.LogHandledExceptionAsync(
                                      new Exception(ResourceStrings.GetString(187810) + link.OriginalUrl))
                              .ConfigureAwait(continueOnCapturedContext: true);
                    return false;
                }
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (Exception ex)
            {
                await this.loggingService.Value.LogHandledExceptionAsync(ex).ConfigureAwait(continueOnCapturedContext: true);
                return false;
            }
            finally
            {
                (service as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Passes the full original URL and a dictionary copy of the query to the account flow.
        /// </summary>
        private async Task<bool> ProcessHandlerAsync(IAccountManagementFlow service, LinkInfo link, bool silent)
        {
            Dictionary<string, string> context = new();

            if (link.Query is null)
            {
                return await service.ProcessUrlAsync(link.OriginalUrl, context, silent)
                    .ConfigureAwait(continueOnCapturedContext: true);
            }

            // NameValueCollection joins repeated keys, so Get returns their values comma-separated
            // and Add meets each key once. A query item without '=' lands under a null key, where
            // Add throws and TryOpenLinkAsync logs the error and reports not handled.
            for (int i = 0; i < link.Query.Keys.Count; i++)
            {
                string? key = link.Query.GetKey(i);
                string? value = link.Query.Get(key);
                context.Add(key, value);
            }

            return await service.ProcessUrlAsync(link.OriginalUrl, context, silent).ConfigureAwait(continueOnCapturedContext: true);
        }

        /// <summary>
        /// Same copying as ProcessHandlerAsync, but the selection view receives the lowercased path
        /// instead of the full URL.
        /// </summary>
        private static async Task<bool> ProcessProcessorAsync(IClaimServiceSelectionView service, LinkInfo link, bool silent)
        {
            string path = link.Path;
            Dictionary<string, string> context = new();

            if (link.Query is null)
            {
                return await service.ProcessUrlAsync(path, context, silent)
                    .ConfigureAwait(continueOnCapturedContext: true);
            }

            for (int i = 0; i < link.Query.Keys.Count; i++)
            {
                string? key = link.Query.GetKey(i);
                string? value = link.Query.Get(key);
                context.Add(key, value);
            }

            return await service.ProcessUrlAsync(path, context, silent).ConfigureAwait(continueOnCapturedContext: true);
        }

        /// <summary>
        /// Dismisses to the root first, then checks the lock again because it may have engaged
        /// meanwhile. When locked, navigation is handed to RequestLockNow as a callback. Always
        /// reports handled.
        /// </summary>
        private async Task<bool> NavigateFallbackAsync(INavigable target)
        {
            await this.navigationService.Value.DismissToRootAsync().ConfigureAwait(continueOnCapturedContext: true);

            bool isLocked = await this.unlockService.Value.IsLockedAsync().ConfigureAwait(continueOnCapturedContext: true);

            if (isLocked)
            {
                this.unlockService.Value.RequestLockNow(() =>
                {
                    ((NavigationService)this.navigationService.Value).NavigateTo(target.NavigableKey);
                });
            }
            else
            {
                ((NavigationService)this.navigationService.Value).NavigateTo(target.NavigableKey);
            }

            return true;
        }

        private LinkInfo? ProcessUrl(string url, bool silent)
        {
            // Relative or malformed input yields null.
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri? uri))
            {
                return null;
            }

            if (!this.urlOverlayHosts.Any(t => t.Equals(uri.Host, StringComparison.InvariantCultureIgnoreCase)))
            {
                if (!uri.Scheme.Equals(ResourceStrings.GetString(187681), StringComparison.InvariantCultureIgnoreCase))
                {
                    return null;
                }
            }

            NameValueCollection queryParams = HttpUtility.ParseQueryString(uri.Query);

            // A particular query key marks a wrapper link: the URL held in a query parameter must
            // parse as absolute and have one expected host, and it then replaces both uri and
            // queryParams. The outer url string is still what later regex checks test and what
            // becomes OriginalUrl.
            if (queryParams.HasKeys() && queryParams.AllKeys.Any(t => string.Equals(t, ResourceStrings.GetString(187750),
                                                                         StringComparison.InvariantCultureIgnoreCase)))
            {
                Uri.TryCreate(queryParams.Get(ResourceStrings.GetString(187688)), UriKind.Absolute, out Uri? tapLinkUri);

                if (tapLinkUri is null || !tapLinkUri.Host.Equals(ResourceStrings.GetString(187693),
                        StringComparison.InvariantCultureIgnoreCase))
                {
                    return null;
                }

                uri = tapLinkUri;
                queryParams = HttpUtility.ParseQueryString(uri.Query);
            }

            string scheme = uri.Scheme;
            // Two schemes are treated as web app links and resolved to a target page; any other
            // scheme is read as a custom-scheme deep link.
            if (scheme == ResourceStrings.GetString(187708) || scheme == ResourceStrings.GetString(187713))
            {
                return this.ProcessOnAppURLs(url, uri, queryParams, silent);
            }

            return this.ProcessCustomScheme(url, uri, queryParams);
        }

        private LinkInfo? ProcessCustomScheme(string url, Uri uri, NameValueCollection queryParams)
        {
            if (!this.regexExtractDeepLink.Value.IsMatch(HttpUtility.UrlDecode(url)))
            {
                return null;
            }

            // The host is kept as parsed and the path lowercased invariantly, so "/Claims/New"
            // becomes "/claims/new".
            string host = uri.Host;
            string path = uri.LocalPath.ToLowerInvariant();

            return new LinkInfo
            {
                Host = host,
                Path = path,
                Query = queryParams,
                OriginalUrl = url,
            };
        }

        private LinkInfo? ProcessOnAppURLs(string url, Uri uri, NameValueCollection queryParams, bool silent)
        {
            if (!this.regexExtractURN.Value.IsMatch(HttpUtility.UrlDecode(url)))
            {
                return null;
            }

            string[]? segments = uri.Segments;

            if ((segments?.Length ?? 0) < 2)
            {
                return null;
            }

            // The parameter name is matched case-insensitively, and its value is then read under
            // the exact spelling found.
            string? targetPageKey = queryParams.AllKeys.FirstOrDefault(t => string.Equals(t, ResourceStrings.GetString(187755),
                                                                  StringComparison.InvariantCultureIgnoreCase));

            if (string.IsNullOrEmpty(targetPageKey))
            {
                return null;
            }

            // ParseQueryString has already decoded the value once; this decodes it a second time.
            string? targetPage = HttpUtility.UrlDecode(queryParams[targetPageKey]);
            if (string.IsNullOrEmpty(targetPage))
            {
                return null;
            }

            // Builds a new URL from two resource prefixes and the target page, then runs it
            // through ProcessUrl again so it meets the same host, scheme and regex checks.
            string targetPageUrl = ResourceStrings.GetString(187723) + ResourceStrings.GetString(187730) + targetPage;

            return this.ProcessUrl(targetPageUrl, silent);
        }

        private async Task<bool> IsReadyAsync()
        {
            // Both checks run concurrently, with the stored-flag read moved onto the thread pool.
            bool[] results = await Task.WhenAll(this.membershipService.Value.IsReadyAsync(),
                                                Task.Run(this.CheckIsReadyAsync))
                                       .ConfigureAwait(continueOnCapturedContext: true);
            return results.All(t => t);
        }

        /// <summary>
        /// The replay runs silently. TryOpenLinkAsync catches its own exceptions, so none escape
        /// this async void handler through that call.
        /// </summary>
        private async void OnApplicationResumeMessage(object recipient, RawMessage message)
        {
            if (this.deferredDeepLinkContext.HasValue)
            {
                // Cancels any click still in flight so it cannot navigate over the replayed link.
                if (this.cancellationTokenSource is not null)
                {
                    this.cancellationTokenSource.Cancel();
                }

                this.cancellationTokenSource = new CancellationTokenSource();

                // The stored link is cleared before the attempt, so it is replayed at most once. A
                // link stored again during this attempt is kept for the next resume.
                LinkInfo link = this.deferredDeepLinkContext.Value;
                this.deferredDeepLinkContext = default;

                await this.TryOpenLinkAsync(link, true,
                     this.cancellationTokenSource.Token).ConfigureAwait(continueOnCapturedContext: true);
            }
        }

        private async Task<bool> CheckIsReadyAsync()
        {
            // A missing flag reads as null and counts as not ready.
            bool? value = await ((IDataStore)this.secureKeyStore.Value).GetBoolAsync(ResourceStrings.GetString(187734))
                                                                       .ConfigureAwait(continueOnCapturedContext: true);
            return value.GetValueOrDefault();
        }

        /// <summary>
        /// A struct, so the router uses Nullable&lt;LinkInfo&gt;, and assigning default clears the
        /// stored link.
        /// </summary>
        private struct LinkInfo
        {
            public string Host { get; set; }

            public string Path { get; set; }

            public NameValueCollection Query { get; set; }

            public string OriginalUrl { get; set; }
        }
    }
}

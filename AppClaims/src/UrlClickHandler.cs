/*
 * Routes external links to handler services chosen by host. ProcessUrlClickAsync cancels any
 * earlier run, waits until the session is ready and a feature flag is on, and turns the URL into a
 * ParsedLink. It then looks up the service type registered for the link's host, resolves it from
 * the Autofac container and dispatches on the interface it implements. Links that arrive while the
 * app is locked are kept in defferedRoute and replayed when an ObjectArgument message comes
 * through the messenger. The click path and the replay share one cancellation source, so starting
 * either cancels the one before.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims;

/// <summary>
/// Handles external URLs.
/// </summary>
[SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "No other way to catch the defined exception types")]
internal sealed class UrlClickHandler : IUrlClickRouter, IDisposable
{
    /// <summary>
    /// Hosts in deniedHosts pass the first check in ConvertToRoute even when their scheme is not
    /// the custom one.
    /// </summary>
    private const string JourneysServiceHost = "p";
    private const string SuggestedLinksHost = "link";

    private readonly Lazy<IAppLockService> appStateService;
    private readonly Lazy<IStorageService> featureFlagService;
    private readonly Lazy<IExceptionLogger> loggingService;
    private readonly Lazy<IBackstackNavigationService> navigationService;
    private readonly Lazy<IMembershipSession> sessionService;
    private readonly Lazy<IMessenger> messenger;
    private readonly IContainer container = AppModule.Container;
    private readonly List<string> deniedHosts = new () { JourneysServiceHost, SuggestedLinksHost };
    /// <summary>
    /// Matched against the whole URL-decoded link. The pattern is not anchored, so it only has to
    /// appear somewhere in the text. Only http and https links must match it.
    /// </summary>
    private readonly Lazy<Regex> bravavelDeepLinkRegex = new (new Regex(@"https?://garvarel(-uat|-dev|-stag|-qa)*\.com.au/app/", RegexOptions.IgnoreCase | RegexOptions.Compiled));
    private readonly Lazy<Regex> bravavelRegex = new (new Regex(@"(https?://.*.?bravavel.com.au.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled));
    /// <summary>
    /// Keys are host names lower-cased by RegisterUrlHandler. Values are service types resolved per
    /// link.
    /// </summary>
    private readonly IDictionary<string, Type> urlHandlers = new Dictionary<string, Type>();
    /// <summary>
    /// Set only when a resolved link meets a locked app. Cleared before it is replayed, so each
    /// stored link is replayed at most once.
    /// </summary>
    private ParsedLink? defferedRoute;
    /// <summary>
    /// Replaced on each click and each replay, and the previous source is cancelled first, so only
    /// the newest run keeps a live token.
    /// </summary>
    private CancellationTokenSource? cancellationTokenSource;
    public UrlClickHandler(
        Lazy<IMembershipSession> sessionService,
        Lazy<IAppLockService> appStateService,
        Lazy<IStorageService> featureFlagService,
        Lazy<IBackstackNavigationService> navigationService,
        Lazy<IExceptionLogger> loggingService,
        Lazy<IMessenger> messenger)
    {
        this.sessionService = sessionService;
        this.featureFlagService = featureFlagService;
        this.loggingService = loggingService;
        this.navigationService = navigationService;
        this.appStateService = appStateService;
        this.messenger = messenger;

        // The registration ties this instance to the messenger until ReleaseResources unregisters
        // it.
        this.messenger.Value.Register<ObjectArgument>(this, this.HandleAppCamToForeground);
    }

    ~UrlClickHandler()
    {
        this.ReleaseResources();
    }

    /// <inheritdoc />
    public async Task ProcessUrlClickAsync(string url, bool isRoot = false)
    {
        try
        {
            // Cancelling before the empty-URL check means even an empty call stops any run still
            // in progress.
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new ();
            var canLaunchBrowser = this.cancellationTokenSource.Token;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            // Session readiness and the flag are awaited together. If a newer click cancelled this
            // token in the meantime, this run stops without navigating.
            var isReady = await this.IsReadyAsync();
            if (canLaunchBrowser.IsCancellationRequested)
            {
                return;
            }

            // Both branches go to the intro page. HandleDeferredLaunch(false) and the direct call
            // navigate the same way.
            if (!isReady)
            {
                if (isRoot)
                {
                    this.HandleDeferredLaunch(false);
                }
                else
                {
                    this.navigationService.Value.NavigateTo(Routes.IntroPage, BenefitType.Surgery);
                }

                return;
            }

            // A URL that cannot be parsed, or whose host or scheme is rejected, always lands on
            // the menu page, even when isRoot is false.
            var route = this.ConvertToRoute(url, true);
            if (!route.HasValue)
            {
                this.HandleDeferredLaunch(true);
                return;
            }

            // Root launches are handled as non-anonymous. Only a failed root launch falls back to
            // the menu, and only if no newer run has taken over.
            if (!await this.ProcessUrlAsync(route.Value, !isRoot, canLaunchBrowser) && isRoot)
            {
                if (!canLaunchBrowser.IsCancellationRequested)
                {
                    this.HandleDeferredLaunch(true);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <inheritdoc />
    public void RegisterUrlHandler<TService>(string host)
        where TService : IAccountActions
    {
        var serviceType = typeof(TService);

        // Hosts are lower-cased so lookups match Uri.Host, which is already lower case.
        // Registering the same host again replaces the earlier type.
        if (this.urlHandlers.ContainsKey(host.ToLower()))
        {
            this.urlHandlers[host.ToLower()] = serviceType;
        }
        else
        {
            this.urlHandlers.Add(host.ToLower(), serviceType);
        }
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        this.ReleaseResources();
        // Cleanup already ran here, so the finalizer is skipped.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Handle a deferred launch.
    /// </summary>
    /// <param name="returnToHome">Return to home.</param>
    protected void HandleDeferredLaunch(bool returnToHome)
    {
        // true goes to the menu page. false goes to the intro page with BenefitType.Surgery.
        if (returnToHome)
        {
            this.navigationService.Value.NavigateTo(Routes.MénūPage);
        }
        else
        {
            this.navigationService.Value.NavigateTo(Routes.IntroPage, BenefitType.Surgery);
        }
    }

    private static async Task<bool> ProcessUrlAsync(IUrlHandler urlHandler, ParsedLink parsedUrl, bool isAnonymous)
    {
        var route = new Dictionary<string, string>();
        if (parsedUrl.Query != null)
        {
            // Keys in the parsed query are unique. Get joins the values of a repeated key with
            // commas, so "a=1&a=2" becomes one entry with "1,2".
            for (var i = 0; i < parsedUrl.Query.Keys.Count; ++i)
            {
                var key = parsedUrl.Query.GetKey(i);
                var value = parsedUrl.Query.Get(key);

                route.Add(key, value);
            }
        }

        return await urlHandler.ProcessUrlAsync(parsedUrl.Path, route, isAnonymous);
    }

    private void ReleaseResources()
    {
        // Cancels any pending click or replay and drops the foreground registration. Both Dispose
        // and the finalizer call this.
        this.cancellationTokenSource?.Cancel();
        this.messenger.Value.UnregisterAll(this);
    }

    private async void HandleAppCamToForeground(object recipient, ObjectArgument message)
    {
        // Replays the stored link as anonymous and skips the readiness check, so a stale flag or
        // session state is not re-evaluated here.
        if (this.defferedRoute != null)
        {
            this.cancellationTokenSource?.Cancel();
            this.cancellationTokenSource = new ();
            var route = this.defferedRoute.Value;
            this.defferedRoute = null;
            await this.ProcessUrlAsync(route, true, this.cancellationTokenSource.Token);
        }
    }

    private async Task<bool> ProcessUrlAsync(ParsedLink parsedUrl, bool isAnonymous, CancellationToken token)
    {
        // A host with no registration is logged with the full original URL and reported as
        // failure.
        if (!this.urlHandlers.TryGetValue(parsedUrl.Host, out var serviceType))
        {
            await this.loggingService.Value.LogHandledExceptionAsync(new Exception($"{nameof(UrlClickHandler)}: Missing URL service. {parsedUrl.OriginalUrl}"));
            return false;
        }

        if (serviceType is null)
        {
            await this.loggingService.Value.LogHandledExceptionAsync(new Exception($"{nameof(UrlClickHandler)}: Missing URL service. {parsedUrl.OriginalUrl}"));
            return false;
        }

        object? service = null;
        try
        {
            // A new service is resolved for each link and disposed in the finally block if it
            // implements IDisposable.
            service = this.container.Resolve(serviceType);
            if (service is null)
            {
                return false;
            }

            // The lock check runs before dispatch. A cancel that arrives while waiting exits
            // through the OperationCanceledException catch and returns false.
            var isLocked = await this.appStateService.Value.IsLockedAsync();
            token.ThrowIfCancellationRequested();
            if (isLocked)
            {
                // The link is kept for replay and false is returned. A root click therefore still
                // navigates to the menu while the link waits.
                this.defferedRoute = parsedUrl;
                return false;
            }

            // Order matters. A service that implements both IUrlRouter and IUrlHandler is treated
            // as a router and gets the original URL instead of the path.
            switch (service)
            {
                case IUrlRouter urlRouter:
                    return await this.ProcessUrlAsync(urlRouter, parsedUrl, isAnonymous);
                case IUrlHandler urlHandler:
                    return await ProcessUrlAsync(urlHandler, parsedUrl, isAnonymous);
                case INavigableHandler navigableHandler:
                    return await this.NavigateAsync(navigableHandler);
                default:
                    await this.loggingService.Value.LogHandledExceptionAsync(new Exception($"{nameof(UrlClickHandler)}: Unhandled URL path. {parsedUrl.OriginalUrl}"));
                    return false;
            }
        }
        catch (OperationCanceledException)
        {
            return false;
        }
        catch (Exception ex)
        {
            await this.loggingService.Value.LogHandledExceptionAsync(ex);
            return false;
        }
        finally
        {
            (service as IDisposable)?.Dispose();
        }
    }

    /// <summary>
    /// Builds the same query dictionary as the static overload, but passes the full original URL
    /// rather than the lower-cased path.
    /// </summary>
    private async Task<bool> ProcessUrlAsync(IUrlRouter urlRouter, ParsedLink parsedUrl, bool isAnonymous)
    {
        var route = new Dictionary<string, string>();
        if (parsedUrl.Query != null)
        {
            for (var i = 0; i < parsedUrl.Query.Keys.Count; ++i)
            {
                var key = parsedUrl.Query.GetKey(i);
                var value = parsedUrl.Query.Get(key);

                route.Add(key, value);
            }
        }

        return await urlRouter.ProcessUrlAsync(parsedUrl.OriginalUrl, route, isAnonymous);
    }

    private async Task<bool> NavigateAsync(INavigableHandler navigableHandler)
    {
        // The stack is dismissed to the root first. If the app is locked, navigation is handed to
        // RequestLockNow as a callback. The method always returns true.
        await this.navigationService.Value.DismissToRootAsync();

        if (await this.appStateService.Value.IsLockedAsync())
        {
            this.appStateService.Value.RequestLockNow(() => this.navigationService.Value.NavigateTo(navigableHandler.NavigableKey));
        }
        else
        {
            this.navigationService.Value.NavigateTo(navigableHandler.NavigableKey);
        }

        return true;
    }

    private ParsedLink? ConvertToRoute(string url, bool isAnonymous)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            return null;
        }

        // Non-web links must use the garvarel scheme to be considered at all.
        if (!this.deniedHosts.Any(baseUrl => baseUrl.Equals(uri.Host, StringComparison.InvariantCultureIgnoreCase)) && !uri.Scheme.Equals("garvarel", StringComparison.InvariantCultureIgnoreCase))
        {
            return null;
        }

        // A query key named lp_rd, in any letter case, swaps the link for the URL it holds, but
        // only if that URL is absolute and has the expected host. Any other lp_rd value rejects
        // the whole link.
        var parsedQuery = HttpUtility.ParseQueryString(uri.Query);
        if (parsedQuery.HasKeys())
        {
            if (parsedQuery.AllKeys.Any(ak => string.Equals(ak, "lp_rd", StringComparison.InvariantCultureIgnoreCase)))
            {
                if (Uri.TryCreate(parsedQuery.Get("lp_rd"), UriKind.Absolute, out var forwardUri) && forwardUri.Host.Equals("bravavel.oneapp.mobi", StringComparison.InvariantCultureIgnoreCase))
                {
                    uri = forwardUri;
                    parsedQuery = HttpUtility.ParseQueryString(uri.Query);
                }
                else
                {
                    return null;
                }
            }
        }

        // Schemes are compared case-sensitively here, though Uri normalizes them to lower case.
        // Every scheme other than http and https goes through ParseGarvaRelUrl.
        switch (uri.Scheme)
        {
            case "http":
            case "https":
                return this.ParseHttpUrl(url, uri, parsedQuery, isAnonymous);
            default:
                return this.ParseGarvaRelUrl(url, uri, parsedQuery);
        }
    }

    private ParsedLink? ParseGarvaRelUrl(string url, Uri uri, NameValueCollection parsedQuery)
    {
        // The original string is decoded and tested, not the forwarded lp_rd URI.
        if (!this.bravavelRegex.Value.IsMatch(HttpUtility.UrlDecode(url)))
        {
            return default;
        }

        // Lower-casing the path lets handlers compare paths without case rules. The query values
        // keep their case.
        var path = uri.LocalPath.ToLowerInvariant();

        return new ParsedLink { Host = uri.Host, Path = path, Query = parsedQuery, OriginalUrl = url };
    }

    private ParsedLink? ParseHttpUrl(string url, Uri uri, NameValueCollection parsedQuery, bool isAnonymous)
    {
        // Check for deep links
        if (!this.bravavelDeepLinkRegex.Value.IsMatch(HttpUtility.UrlDecode(url)))
        {
            return default;
        }

        // Segments keep trailing slashes. For a path of "/app/open" they are "/", "app/" and
        // "open", so the first two give the prefix "/app/".
        var segments = uri.Segments;
        if (segments is null || segments.Length < 2)
        {
            return default;
        }

        // The goto key may be in any letter case. A missing key or an empty decoded value ends
        // parsing with no route.
        var goToKey = parsedQuery.AllKeys.FirstOrDefault(ak => string.Equals(ak, "goto", StringComparison.InvariantCultureIgnoreCase));
        if (string.IsNullOrEmpty(goToKey))
        {
            return default;
        }

        var goTo = HttpUtility.UrlDecode(parsedQuery[goToKey]);
        if (string.IsNullOrEmpty(goTo))
        {
            return default;
        }

        // The decoded goto target is appended to the two-segment prefix and the result is parsed
        // again from the start, so it must pass the host, scheme and lp_rd checks in turn.
        var computedUrl = $"{uri.Segments[0]}{uri.Segments[1]}{goTo}";
        return this.ConvertToRoute(computedUrl, isAnonymous);
    }

    private async Task<bool> IsReadyAsync()
    {
        // Both checks run at the same time, and the app is ready only when both return true.
        var sessionReady = this.sessionService.Value.IsReadyAsync();
        var featureEnabled = Task.Run<bool>(this.IsFeatureEnabledAsync);
        var results = await Task.WhenAll(sessionReady, featureEnabled);
        return results.All(r => r);
    }

    private async Task<bool> IsFeatureEnabledAsync()
    {
        var value = await this.featureFlagService.Value.GetBoolAsync("LIFEOPS-779");
        // A flag with no stored value counts as disabled.
        return value.GetValueOrDefault();
    }

    /// <summary>
    /// A value type, so storing it in defferedRoute keeps a copy of the fields. Query still refers
    /// to the same collection.
    /// </summary>
    private struct ParsedLink
    {
        public string Host { get; set; }

        public string Path { get; set; }

        public NameValueCollection Query { get; set; }

        public string OriginalUrl { get; set; }
    }
}

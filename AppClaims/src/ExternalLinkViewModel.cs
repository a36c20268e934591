using System;
using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Health Result Webview DTO
    /// </summary>
    public sealed class ExternalLinkViewModel : WebPageViewModel
    {
        /// <summary>
        /// Fragment Tag
        /// </summary>
        public const string ResultKey = "healthshare.result";
        private const string TelScheme = "tel";
        private const string MapsHost = "www.google.com";
        private const string MapsPath = "/maps";
        private readonly Lazy<IDeviceService> deviceService;
        /// <summary>
        /// The base class keeps its own private analytics reference, so this class stores one for
        /// the link events it logs.
        /// </summary>
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly RelayCommand<LinkNavigationArgs> openExternalWebUrlCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalLinkViewModel"/> class.
        /// </summary>
        /// <param name="log">Log file</param>
        /// <param name="platformPageService">Sarvice to open other pages in System</param>
        /// <param name="pageService">Page service.</param>
        /// <param name="android">Android service.</param>
        /// <param name="analyticsService">Analytics logging service.</param>
        public ExternalLinkViewModel(
            Lazy<IExceptionLogger> log,
            Lazy<IMainThreadDispatcher> platformPageService,
            Lazy<IUserFeedbackService> pageService,
            Lazy<IDeviceService> android,
            Lazy<IAnalyticsService> analyticsService)
            : base(platformPageService, log, pageService, analyticsService)
        {
            this.deviceService = android;
            this.openExternalWebUrlCommand = new RelayCommand<LinkNavigationArgs>(this.OpenExternalWebUrl);
            this.analyticsService = analyticsService;
        }

        /// <summary>
        /// Gets command to open external link in default browser.
        /// </summary>
        public RelayCommand<LinkNavigationArgs> OpenExternalWebUrlCommand
        {
            get
            {
                return this.openExternalWebUrlCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether if webcontent is for a result page
        /// </summary>
        protected override bool IsResultPage => true;

        /// <summary>
        /// Opens the link by phone call or in the browser, or leaves it to the web view.
        /// </summary>
        /// <param name="args">Nav object.</param>
        private void OpenExternalWebUrl(LinkNavigationArgs args)
        {
            // Relative or malformed addresses are refused and left unhandled by the app, with the
            // callback told false.
            bool isUrl = Uri.TryCreate(args.Url, UriKind.Absolute, out var uriResult);
            if (!isUrl)
            {
                args.Callback?.Invoke(false);
                return;
            }

            // A phone link with a non-empty number is claimed by the app and dialled; the callback
            // runs before the call starts.
            if (uriResult.Scheme.Equals(StringTable3.Get(44654)) && !string.IsNullOrEmpty(uriResult.LocalPath))
            {
                args.Callback?.Invoke(true);
                this.deviceService.Value.MakeACall(uriResult.LocalPath);
                this.analyticsService.Value.LogEvent(StringTable.Text182);
                return;
            }

            // A link counts as internal only when both host and path prefix match; comparison is
            // case-sensitive because Equals and StartsWith use ordinal rules here.
            bool isInternalUrl = uriResult.Host.Equals(StringTable3.Get(44664)) && uriResult.LocalPath.StartsWith(StringTable3.Get(44587));
            // Tapped links to anywhere but the internal address open in the external browser and
            // are reported as handled.
            if (args.IsLinkTapped && !isInternalUrl)
            {
                args.Callback?.Invoke(true);
                this.deviceService.Value.ShowWebPage(uriResult, false);
                this.analyticsService.Value.LogEvent(StringTable.Text183);
                return;
            }

            // For untapped loads, the callback gets true only for the internal address, which then
            // opens through the device service; other addresses get false and nothing is opened or
            // logged.
            args.Callback?.Invoke(isInternalUrl);
            if (isInternalUrl)
            {
                this.deviceService.Value.ShowWebPage(uriResult, false);
                this.analyticsService.Value.LogEvent(StringTable.Text181);
            }
        }
    }
}

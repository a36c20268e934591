/*
 * Shows a portrait web page that is opened with a POST body holding a session id and token, and
 * returns to the app once the page navigates to a given redirect address. The three values come
 * from the launching intent on first creation and from the saved bundle after re-creation, and are
 * written back under the same names on save. Back, close and reaching the redirect all leave
 * through NavigateBackToApp, which finishes the activity and sends an ActivityResultMessage
 * through the messenger. While resumed, the activity listens for ObjectNotice messages, and each
 * one stops loading, logs out and opens the login screen. Page loads and load errors are reported
 * to the analytics service.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    /// <summary>
    /// This class is used to show the AccessVerificationWebViewActivity screen.
    /// </summary>
    [Activity(
        Theme = "@style/BravavelTheme.Splash",
        Exported = false,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden,
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
    public class AccessVerificationWebViewActivity : WebViewActivity
    {
        public const string SessionIdKey = "AccessVerificationWebViewActivity.sessionId";
        public const string TokenKey = "AccessVerificationWebViewActivity.token";
        public const string ReturnUrlKey = "AccessVerificationWebViewActivity.returnurl";
        /// <summary>
        /// Each service is resolved from the container only when its Value is first read, not when
        /// the activity is built.
        /// </summary>
        private readonly Lazy<IParameterStore> navigationHost;
        private readonly Lazy<ISessionService> sessionService;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// Stored in the intent and bundle under the field names produced by nameof, such as
        /// "sessionId" and "redirectUri".
        /// </summary>
        private string sessionId;
        private string token;
        private Uri redirectUri;

        public AccessVerificationWebViewActivity()
        {
            this.navigationHost = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.sessionService = new Lazy<ISessionService>(() => ContainerBootstrap.Container.Resolve<ISessionService>());
            this.mainThreadDispatcher = new Lazy<IMainThreadDispatcher>(() => ContainerBootstrap.Container.Resolve<IMainThreadDispatcher>());
            this.analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            this.messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        }

        /// <summary>
        /// Used by the Android runtime to wrap an existing Java object, so it sets up the same lazy
        /// services as the default constructor.
        /// </summary>
        public AccessVerificationWebViewActivity(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            this.navigationHost = new Lazy<IParameterStore>(() => ContainerBootstrap.Container.Resolve<IParameterStore>());
            this.sessionService = new Lazy<ISessionService>(() => ContainerBootstrap.Container.Resolve<ISessionService>());
            this.mainThreadDispatcher = new Lazy<IMainThreadDispatcher>(() => ContainerBootstrap.Container.Resolve<IMainThreadDispatcher>());
            this.analyticsService = new Lazy<IAnalyticsService>(() => ContainerBootstrap.Container.Resolve<IAnalyticsService>());
            this.messenger = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // On first launch the redirect address is required, and a missing one throws before
            // base.OnCreate runs. After re-creation a missing one is allowed and leaves
            // redirectUri null, so IsRedirectUri then never matches.
            if (savedInstanceState == null && this.Intent != null)
            {
                this.sessionId = this.Intent.GetStringExtra(nameof(this.sessionId));
                this.token = this.Intent.GetStringExtra(nameof(this.token));
                string redirectUrl = this.Intent.GetStringExtra(nameof(this.redirectUri));
                if (string.IsNullOrEmpty(redirectUrl))
                {
                    throw new ArgumentNullException(nameof(this.redirectUri));
                }

                this.redirectUri = new Uri(redirectUrl);
            }
            else if (savedInstanceState != null)
            {
                this.sessionId = savedInstanceState.GetString(nameof(this.sessionId));
                this.token = savedInstanceState.GetString(nameof(this.token));
                string redirectUrl = savedInstanceState.GetString(nameof(this.redirectUri));
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    this.redirectUri = new Uri(redirectUrl);
                }
            }

            // The secure flag keeps the page out of screenshots and the recent-apps preview, which
            // matters because it is opened with the session id and token.
            this.Window?.AddFlags(WindowManagerFlags.Secure);

            // Runs after the fields are filled, so any override the base class calls during
            // creation, such as GetPostRequestBody, sees them.
            base.OnCreate(savedInstanceState);
        }

        public override void OnBackPressed()
        {
            this.NavigateBackToApp(Result.Canceled);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            outState.PutString(nameof(this.redirectUri), this.redirectUri?.AbsoluteUri);
            outState.PutString(nameof(this.sessionId), this.sessionId);
            outState.PutString(nameof(this.token), this.token);
        }

        protected override bool CanLoadOnRestoring(Bundle savedInstanceState)
        {
            return true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Pairs with the registration in OnResume, so rejection notices are handled only while
            // the activity is in the foreground.
            this.messenger.Value.Unregister<ObjectNotice>(this);
        }

        protected override void OnResume()
        {
            base.OnResume();

            this.messenger.Value.Register<ObjectNotice>(this, this.OnAccessVerificationConsentRejectedMessageReceived);
        }

        protected override void OnCloseButtonTapped(object sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
        {
            // Unlike back, close passes the current page address along with the cancelled result.
            this.NavigateBackToApp(Result.Canceled, this.HybridWebView.Url);
        }

        protected override void OnPageLoading(string url, Android.Graphics.Bitmap favicon, int pageNumber)
        {
            if (this.IsRedirectUri(url))
            {
                this.NavigateBackToApp(Result.Ok);
            }
            else
            {
                base.OnPageLoading(url, favicon, pageNumber);
            }
        }

        protected override void OnPageLoaded(string url, string httpResponseHeader)
        {
            base.OnPageLoaded(url, httpResponseHeader);
            // Only host and path are compared, so the event is logged for the root page under any
            // scheme or query.
            Uri baseBaseUri = new Uri(url);
            Uri rootUri = new Uri(this.destination);
            if (baseBaseUri.Host == rootUri.Host && baseBaseUri.AbsolutePath == rootUri.AbsolutePath)
            {
                this.analyticsService.Value.LogEvent(StringTable.Text054);
            }
        }

        protected override void OnError(string url, Android.Webkit.WebResourceError error)
        {
            base.OnError(url, error);

            this.analyticsService.Value.LogEvent(StringTable.Text055, new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>(StringTable.Text014, url + ":" + error.Description),
            });
        }

        protected override byte[] GetPostRequestBody()
        {
            // The values are URL-encoded, so a '&', '=' or '+' inside the session id or token stays
            // part of its form field. A null value becomes empty text.
            return Encoding.UTF8.GetBytes("SessionId=" + Uri.EscapeDataString(this.sessionId ?? string.Empty) + "&Token=" + Uri.EscapeDataString(this.token ?? string.Empty));
        }

        private bool IsRedirectUri(string url)
        {
            // A relative or unparsable url gives false. Port, query and fragment are not part of
            // the match.
            if (Uri.TryCreate(url, UriKind.Absolute, out var currentUri) &&
                this.redirectUri != null &&
                currentUri.Scheme == this.redirectUri.Scheme &&
                currentUri.Host == this.redirectUri.Host &&
                currentUri.AbsolutePath == this.redirectUri.AbsolutePath)
            {
                return true;
            }

            return false;
        }

        private void NavigateBackToApp(Result result, string url = null)
        {
            // Several triggers can fire one after another, such as a redirect load after a back
            // press, and this guard lets only the first one send a result message.
            if (this.IsFinishing)
            {
                return;
            }

            this.HybridWebView.StopLoading();
            this.Finish();

            // A null or empty url picks the constructor that takes only the result.
            ActivityResultMessage message = string.IsNullOrEmpty(url)
                ? new ActivityResultMessage(result)
                : new ActivityResultMessage(result, url);

            this.messenger.Value.Send(message);
        }

        private async void OnAccessVerificationConsentRejectedMessageReceived(object recipient, ObjectNotice message)
        {
            // The steps run one after another: loading stops on the main thread, then the logout
            // finishes, and only then are the UI steps dispatched back to the main thread.
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.HybridWebView.StopLoading);
            await this.sessionService.Value.LogoutAsync();
            await this.mainThreadDispatcher.Value.InvokeOnMainThreadAsync(this.OnAccessVerificationConsentRejected);
        }

        private void OnAccessVerificationConsentRejected()
        {
            // Finishes this screen, sends a ToggleMessage with false, and then asks the parameter
            // store to navigate to the login screen.
            this.Finish();
            this.messenger.Value.Send(new ToggleMessage(this, false));
            this.navigationHost.Value.NavigateTo(AppConstants.LoginScreen, false);
        }
    }
}

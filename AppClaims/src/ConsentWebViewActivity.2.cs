/*
 * Shows the consent page in a secured web view and reports how it ended. On a fresh start it reads
 * the tokens and the required return URL from the intent, and on recreation it reads them from
 * saved state. GetPostRequestBody builds its request body from those tokens. Reaching the return
 * URL finishes with Ok, while back or the close button finishes with Canceled. Every ending goes
 * through FinishWithConsentResult, which sends ConsentClosedMessage, the message type
 * ConsentPromptService waits for. Analytics events record opening, errors, cancellation and
 * closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using AndroidX.AppCompat.Widget;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;

namespace App.Claims
{
    [Activity(Theme = "@style/BravavelTheme.Splash", Exported = false, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation,
        WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ConsentWebViewActivity : WebViewActivity2
    {
        /// <summary>
        /// These keys serve both as intent extras and as saved-state entries, so the launch path
        /// and the restore path look up the same names.
        /// </summary>
        public const string SessionIdExtra = "ConsentWebViewActivity.sessionId";
        public const string TokenExtra = "ConsentWebViewActivity.token";
        public const string ReturnUrlExtra = "ConsentWebViewActivity.returnurl";
        /// <summary>
        /// Dependencies are resolved from the container on first use rather than when Android
        /// constructs the activity.
        /// </summary>
        private readonly Lazy<IAnalyticsTracker> _lazyGoogleAnalytics;
        private readonly Lazy<MembershipService> _lazyMembershipRepository;
        private readonly Lazy<IMessenger> _lazyMessenger;
        private readonly Lazy<IDeviceCapabilities> _lazyWebPageNavigator;
        private string _verificationToken;
        private string _requestId;
        /// <summary>
        /// IsReturnUrl compares only its scheme, host and path. It stays null when a restored
        /// bundle has no return URL, and then IsReturnUrl is always false.
        /// </summary>
        private Uri _retrunUrl;

        public ConsentWebViewActivity()
        {
            _lazyGoogleAnalytics = new Lazy<IAnalyticsTracker>(() => ContainerSetup.Container.Resolve<IAnalyticsTracker>());
            _lazyMembershipRepository = new Lazy<MembershipService>(() => ContainerSetup.Container.Resolve<MembershipService>());
            _lazyMessenger = new Lazy<IMessenger>(() => ContainerSetup.Container.Resolve<IMessenger>());
            _lazyWebPageNavigator = new Lazy<IDeviceCapabilities>(() => ContainerSetup.Container.Resolve<IDeviceCapabilities>());
        }

        /// <summary>
        /// The runtime uses this constructor when it wraps an existing Java instance. It sets up
        /// the same lazy fields as the default constructor.
        /// </summary>
        public ConsentWebViewActivity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
            _lazyGoogleAnalytics = new Lazy<IAnalyticsTracker>(() => ContainerSetup.Container.Resolve<IAnalyticsTracker>());
            _lazyMembershipRepository = new Lazy<MembershipService>(() => ContainerSetup.Container.Resolve<MembershipService>());
            _lazyMessenger = new Lazy<IMessenger>(() => ContainerSetup.Container.Resolve<IMessenger>());
            _lazyWebPageNavigator = new Lazy<IDeviceCapabilities>(() => ContainerSetup.Container.Resolve<IDeviceCapabilities>());
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // A fresh launch must carry a return URL and throws ArgumentNullException without one.
            // A restore accepts its absence.
            if (savedInstanceState == null && Intent != null)
            {
                _verificationToken = Intent.GetStringExtra(TokenExtra);
                _requestId = Intent.GetStringExtra(SessionIdExtra);
                var returnUrl = Intent.GetStringExtra(ReturnUrlExtra);

                if (string.IsNullOrEmpty(returnUrl))
                {
                    throw new ArgumentNullException(ReturnUrlExtra);
                }

                _retrunUrl = new Uri(returnUrl);
            }
            else if (savedInstanceState != null)
            {
                _requestId = savedInstanceState.GetString(SessionIdExtra);
                _verificationToken = savedInstanceState.GetString(TokenExtra);
                var returnUrl = savedInstanceState.GetString(ReturnUrlExtra);
                if (!string.IsNullOrEmpty(returnUrl))
                {
                    _retrunUrl = new Uri(returnUrl);
                }
            }

            // FLAG_SECURE keeps the window's contents out of screenshots and off non-secure
            // displays.
            Window?.AddFlags(WindowManagerFlags.Secure);
            base.OnCreate(savedInstanceState);
        }

        public override void OnBackPressed()
        {
            // The base back behaviour is skipped, so back always ends the flow as cancelled.
            FinishWithConsentResult(Result.Canceled);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Written under the same keys that OnCreate reads on restore. A missing return URL is
            // stored as null.
            outState.PutString(SessionIdExtra, _requestId);
            outState.PutString(ReturnUrlExtra, _retrunUrl?.AbsoluteUri);
            outState.PutString(TokenExtra, _verificationToken);
        }

        protected override bool CanLoadOnRestoring(Bundle savedInstanceState)
        {
            return true;
        }

        protected override void OnCloseButtonTapped(object sender, Toolbar.NavigationClickEventArgs e)
        {
            _lazyGoogleAnalytics.Value.LogEvent(AnalyticsEvents.MyMembershipVerifyMeCancelled, GetLiveChatParameters(), false, true);
            // Passes the page the user was on, which is then carried in the close message.
            FinishWithConsentResult(Result.Canceled, Browser.Url);
        }
         
        protected override bool ShouldLoadUrl(string url)
        {
            // A navigation to the return URL is handed to IDeviceCapabilities.ShowWebPage, and the
            // method returns false instead of deferring to the base.
            if (IsReturnUrl(url))
            {
                _lazyWebPageNavigator.Value.ShowWebPage(new Uri(url), false);
                return false;
            }

            return base.ShouldLoadUrl(url);
        }

        protected override void OnPageLoading(string url, Bitmap favicon, int progress)
        {
            // Matched when loading starts. FinishWithConsentResult then stops the load and ends
            // the flow with Ok.
            if (IsReturnUrl(url))
            {
                FinishWithConsentResult(Android.App.Result.Ok);
            }
            else
            {
                base.OnPageLoading(url, favicon, progress);
            }
        }

        protected override void OnPageLoaded(string url, string title)
        {
            base.OnPageLoaded(url, title);
            var url1 = new Uri(url);
            var uri2 = new Uri(Destination);
            // Only the query and fragment may differ from Destination. Both opened events fire
            // whenever a page with that host and path finishes loading.
            if (url1.Host == uri2.Host && url1.AbsolutePath == uri2.AbsolutePath)
            {
                _lazyGoogleAnalytics.Value.LogEvent(StringTable.Text049, null, true, false);
                _lazyGoogleAnalytics.Value.LogEvent(AnalyticsEvents.MyMembershipVerifyMeOpened, GetMembershipAddress(), false, true);
            }
        }

        protected override void OnError(string failingUrl, WebResourceError error)
        {
            base.OnError(failingUrl, error);
            // The code and the description are joined with a colon into a single parameter value.
            _lazyGoogleAnalytics.Value.LogEvent(AnalyticsEvents.MyMembershipVerifyMeError, new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>(AnalyticsEvents.MyMembershipVerifyMeAnalyticErrorCodeKey, $"{error.ErrorCode}:{error.Description}")
            }, false, false);
        }

        protected override byte[] GetPostRequestBody()
        {
            // Each parameter prefix is followed directly by its value, the two pairs are joined
            // with an ampersand, and the result is encoded as UTF-8.
            return System.Text.Encoding.UTF8.GetBytes($"{AuthUrlJWTParameter}{_verificationToken}&{RequestIdParameter}{_requestId}");
        }

        private bool IsReturnUrl(string pageUrl)
        {
            // Query and fragment are ignored, so a URL with the return URL's scheme, host and path
            // plus an extra query string still matches. Relative or unparsable URLs, or a null
            // return URL, never match.
            if (Uri.TryCreate(pageUrl, UriKind.Absolute, out var pageUri) && _retrunUrl != null &&
                pageUri.Scheme == _retrunUrl.Scheme &&
                pageUri.Host == _retrunUrl.Host &&
                pageUri.AbsolutePath == _retrunUrl.AbsolutePath)
            {
                return true;
            }

            return false;
        }

        private void FinishWithConsentResult(Android.App.Result result, string url = null)
        {
            // Guards against a second close, for example when OnPageLoading fires again or back is
            // pressed during finishing. This way only one closed event and one message are sent.
            if (IsFinishing)
            {
                return;
            }

            Browser.StopLoading();
            Finish();
            _lazyGoogleAnalytics.Value.LogEvent(AnalyticsEvents.MyMembershipVerifyMeClosed, GetMembershipAddress(), false, true);

            // The URL is attached only when it is given and non-empty, as it is from the close
            // button.
            ConsentClosedMessage message = string.IsNullOrEmpty(url) ? new ConsentClosedMessage(result) : new ConsentClosedMessage(result, url);
            _lazyMessenger.Value.Send(message);
        }

        private List<KeyValuePair<string, string>> GetMembershipAddress()
        {
            List<KeyValuePair<string, string>> addressParameters = new List<KeyValuePair<string, string>>();
            // Only the first address is used. No addresses, or no postcode, gives an empty list.
            Address2 address = _lazyMembershipRepository.Value.Membership.ContactInformation?.Addresses?.FirstOrDefault();
            var postCode = address?.PostCode;
            if (!string.IsNullOrEmpty(postCode))
            {
                addressParameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.MyMembershipProfilePostcode, postCode));
            }
            return addressParameters;
        }

        private List<KeyValuePair<string, string>> GetLiveChatParameters()
        {
            List<KeyValuePair<string, string>> addressParameters = new List<KeyValuePair<string, string>>();
            // Each value is added only when non-empty, so the list holds zero, one or two pairs.
            var packageName = _lazyMembershipRepository.Value.Membership.Cover?.PackageName;
            if (!string.IsNullOrEmpty(packageName))
            {
                addressParameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.PackageName, packageName));
            }

            var productSubCategory = _lazyMembershipRepository.Value.ProductSubCategoryAnalyticsValue;
            if (!string.IsNullOrEmpty(productSubCategory))
            {
                addressParameters.Add(new KeyValuePair<string, string>(AnalyticsEvents.ProductAnalyticName, productSubCategory));
            }

            return addressParameters;
        }
    }
}

/*
 * Implements the OIDC client's browser call by opening BrowserActivity and waiting until its
 * messenger result arrives. InvokeAsync starts a timeout timer, creates the pending result,
 * launches the login screen on the main thread and then awaits that result. The messenger handler
 * completes it as a success, an error, a timeout or a user cancel. A firing timer reopens
 * BrowserActivity with the timeout query, so a timeout also comes back through the messenger. The
 * tcs and cts fields hold a single current flow, and a new call replaces both.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using CommunityToolkit.Mvvm.Messaging;
using IdentityModel.OidcClient.Browser;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    public class OidcBrowser : Java.Lang.Object, IAuthFlowBrowser, IBrowser
    {
        // The error value that BrowserActivity.TimeoutCallbackQuery carries.
        public const string TimeoutKey = NativeBrowser.CancelledValue;

        private readonly Lazy<IMainThreadDispatcher> mainThreadService;
        private readonly Lazy<IAnalyticsService> telemetryService;
        private readonly Lazy<IMessenger> messenger;

        /// <summary>
        /// Created in InvokeAsync, completed by the messenger handler, and cancelled in Dispose.
        /// </summary>
        private TaskCompletionSource<BrowserResult> tcs;
        private CancellationTokenSource cts;

        private bool isInAuthFlow;

        public OidcBrowser(
            Lazy<IMainThreadDispatcher> mainThreadServiceLazy,
            Lazy<IAnalyticsService> telemetryServiceLazy,
            Lazy<IMessenger> messengerLazy)
        {
            this.mainThreadService = mainThreadServiceLazy;

            telemetryService = telemetryServiceLazy;
            messenger = messengerLazy;

            messenger.Value.Register<OperationResultMessage>(this, (r, m) =>
            {
                // An unsuccessful message with empty text, as sent by BrowserActivity.CancelAuth,
                // means the user cancelled.
                if (!m.IsSuccess && string.IsNullOrEmpty(m.Message))
                {
                    // The field is read once into a local, so the null check and the completion
                    // use the same instance.
                    var tcs = this.tcs;
                    if (tcs is null)
                    {
                        return;
                    }

                    // TrySetResult keeps only the first result, so a late timeout or a duplicate
                    // message cannot replace an earlier outcome.
                    tcs.TrySetResult(this.CreateCanceledResult());
                    return;
                }

                // A message whose URL carries an "error" query parameter becomes an error result
                // holding that parameter's value. This includes the timeout URL. Any other URL is
                // passed through as the redirect response.
                var uri = Android.Net.Uri.Parse(m.Message);
                var error = uri?.GetQueryParameter("error");
                var resultSource = this.tcs;
                if (resultSource is null)
                {
                    return;
                }

                resultSource.TrySetResult(string.IsNullOrEmpty(error)
                    ? CreateResult(m.Message)
                    : CreateError(error));
            });
        }

        public bool IsInAuthFlow
        {
            get => this.isInAuthFlow;
            private set => this.isInAuthFlow = value;
        }

        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            // Captured before any await, so the login screen starts from the activity that was
            // current when the call began.
            var activity = Platform.CurrentActivity;

            // The timer starts now: after options.Timeout, the registered callback runs on the
            // main thread and sends the timeout URL to BrowserActivity.
            this.cts = new CancellationTokenSource(options.Timeout);
            this.cts.Token.Register(() => this.mainThreadService.Value.BeginInvokeOnMainThread(() =>
            {
                Context context = Platform.CurrentActivity;
                var intent = new Intent(context, typeof(BrowserActivity));
                // ReorderToFront brings an already running BrowserActivity forward, which then
                // receives the timeout URL through OnNewIntent.
                intent.AddFlags(ActivityFlags.ReorderToFront);
                intent.SetData(Android.Net.Uri.Parse(OidcLoginService.BuildRedirectUri() + BrowserActivity.TimeoutCallbackQuery));
                context.StartActivity(intent);
            }));

            this.tcs = new TaskCompletionSource<BrowserResult>();

            try
            {
                // The flag stays true from launch until the finally block, including when the
                // await throws.
                this.IsInAuthFlow = true;

                await this.PerformFrontChannelLogin(activity, options.StartUrl);

                // This completes only from the messenger handler or from Dispose, and Dispose's
                // TrySetCanceled makes this await throw.
                var result = await this.tcs.Task;

                // Telemetry runs only when a result was produced, so a cancelled wait logs
                // nothing.
                this.TrackAuthorizationResult(result);

                return result;
            }
            finally
            {
                // Ends the timer once a result exists, without running the timeout callback.
                // Disposed only if the timeout has not already fired.
                if (!this.cts.IsCancellationRequested)
                {
                    this.cts.Dispose();
                }

                this.IsInAuthFlow = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A pending await is cancelled before the field is dropped, and unregistering
                // stops later messages from reaching this object.
                this.tcs?.TrySetCanceled();
                this.tcs = null;

                this.messenger.Value.Unregister<OperationResultMessage>(this);
            }

            base.Dispose(disposing);
        }

        private async Task PerformFrontChannelLogin(Activity activity, string startUrl)
        {
            await this.mainThreadService.Value.InvokeOnMainThreadAsync(() =>
            {
                var intent = new Intent(activity, typeof(BrowserActivity));
                // Extras passed are launch mode 0, the start URL, and false for the tabbed browser
                // source menu item.
                intent.PutExtra(BrowserActivity.LaunchModeIntentParameterName, 0);

                intent.PutExtra(BrowserActivity.LoginUrlIntentParameterName, startUrl);

                intent.PutExtra(BrowserActivity.ShowTabbedBrowserSourceMenuItemIntentParameterName, false);

                // Awaiting the main-thread call means the screen has been requested before
                // InvokeAsync begins waiting on the result.
                activity.StartActivity(intent);
            });
        }

        private BrowserResult CreateResult(string uri) =>
            new BrowserResult()
            {
                ResultType = BrowserResultType.Success,
                Response = uri,
            };

        private BrowserResult CreateError(string error)
        {
            // An error equal to TimeoutKey gives Timeout, while any other value, for example
            // "access_denied", gives UnknownError with Response left at its default.
            var resultType = error == TimeoutKey ? BrowserResultType.Timeout : BrowserResultType.UnknownError;
            return new BrowserResult()
            {
                Error = error,
                ResultType = resultType,
                Response = default,
            };
        }

        private BrowserResult CreateCanceledResult() =>
            new BrowserResult()
            {
                ResultType = BrowserResultType.UserCancel,
            };

        private void TrackAuthorizationResult(BrowserResult result)
        {
            // There are three events: one for UserCancel, one for Timeout, HttpError and
            // UnknownError with a detail of "timeout" or the error text, and one for every other
            // type, including Success.
            switch (result.ResultType)
            {
                case BrowserResultType.UserCancel:
                    this.telemetryService.Value.LogEvent(StringTable.Text030);
                    break;
                case BrowserResultType.Timeout:
                case BrowserResultType.HttpError:
                case BrowserResultType.UnknownError:
                    this.telemetryService.Value.LogEvent(
                        StringTable.Text032,
                        eventData: new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text014, result.ResultType == BrowserResultType.Timeout ? "timeout" : result.Error) });
                    break;
                default:
                    this.telemetryService.Value.LogEvent(StringTable.Text031);
                    break;
            }
        }
    }
}

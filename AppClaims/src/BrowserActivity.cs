/*
 * Runs the sign-in web page inside the inherited authentication WebView and turns how the page
 * ends into one messenger result. Reaching the app's own callback URL sends a success that carries
 * that URL. A new intent carrying the cancelled marker sends a failure that carries the intent's
 * URL. Back with no web history left, or the close button, sends an empty failure. Each of these
 * stops loading and finishes the task.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.Snackbar;

namespace App.Claims
{
    [Activity(
        Theme = "@style/BravavelTheme.Splash",
        Exported = false,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.KeyboardHidden,
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
        WindowSoftInputMode = global::Android.Views.SoftInput.StateHidden | global::Android.Views.SoftInput.AdjustResize)]
    public sealed class BrowserActivity : AuthenticationActivity
    {
        /// <summary>
        /// Resolved from the container on first use and then shared by every instance, so all
        /// results reach the same messenger that OidcBrowser listens on.
        /// </summary>
        private static readonly Lazy<IMessenger> MessengerLazy = new Lazy<IMessenger>(() => ContainerBootstrap.Container.Resolve<IMessenger>());

        public BrowserActivity()
        {
        }

        /// <summary>
        /// The .NET Android runtime calls this constructor when it wraps an existing Java instance.
        /// </summary>
        public BrowserActivity(nint handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public override void OnBackPressed()
        {
            // Back steps through the web history first, and only cancels the flow when there is no
            // page to go back to.
            if (this.wvAuthenticationWebView is not null && this.wvAuthenticationWebView.CanGoBack())
            {
                this.wvAuthenticationWebView.GoBack();
                return;
            }

            // The cancel message is sent and the task finished before the base back handling runs.
            this.CancelAuth();
            base.OnBackPressed();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            var uri = intent.Data;
            // Only a URI whose CancelledParameter value equals NativeBrowser.CancelledValue ends
            // the flow here, as a failure carrying the whole data string; any other new intent is
            // ignored.
            if (uri?.GetQueryParameter(CancelledParameter)?.Equals(NativeBrowser.CancelledValue) == true)
            {
                this.ReceivedResult(false, intent.DataString);
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The secure flag keeps the window's content out of screenshots and non-secure
            // displays.
            this.Window?.AddFlags(WindowManagerFlags.Secure);
        }

        protected override void OnPageLoading(string url, Bitmap favicon, int progress)
        {
            // Checked before the base handling so the callback URL is reported and never processed
            // further; it matches only when the scheme equals AppScheme and the host equals
            // AuthHost.
            if (this.IsInAuthenticationCallback(url))
            {
                this.ReceivedResult(true, url);
                return;
            }

            base.OnPageLoading(url, favicon, progress);

            // Once the start page at OriginalUrl reaches progress 100, history is cleared, so back
            // cannot return to pages loaded before it.
            if (this.wvAuthenticationWebView?.OriginalUrl == url && progress == 100)
            {
                this.wvAuthenticationWebView?.ClearHistory();
            }
        }

        protected override void OnReceivedTitle(string title)
        {
            base.OnReceivedTitle(title);
            // The toolbar shows the current host instead of the page title, and is set to null
            // when CurrentUri is null.
            this.tvNavigationTitle.Text = this.CurrentUri?.Host;
        }

        protected override void OnCloseButtonTapped(object sender, global::AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e) => this.CancelAuth();

        private bool IsInAuthenticationCallback(string url)
        {
            // Relative or malformed URLs fail TryCreate and count as not being the callback.
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return uri.Scheme == AppScheme && uri.Host == AuthHost;
            }

            return false;
        }

        private void CancelAuth()
        {
            this.wvAuthenticationWebView?.StopLoading();
            // OidcBrowser reads an unsuccessful message with empty text as a user cancel.
            var result = OperationResultMessage.EmptyFailure();
            MessengerLazy.Value.Send(result);
            this.FinishAndRemoveTask();
        }

        private void ReceivedResult(bool success, string url)
        {
            this.wvAuthenticationWebView?.StopLoading();
            // A failure carries the cancelled intent's URL, which OidcBrowser searches for an
            // "error" query parameter.
            var result = success ? OperationResultMessage.Success(url) : OperationResultMessage.Failure(url);
            MessengerLazy.Value.Send(result);
            this.FinishAndRemoveTask();
        }
    }
}

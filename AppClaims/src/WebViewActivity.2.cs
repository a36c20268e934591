/*
 * Hosts a web page and reports how the visit ended as an Outcome, sent through a shared messenger
 * that is resolved lazily from the container. A page load whose absolute URL matches a configured
 * scheme and host sends Success with that URL. A new intent whose configured query parameter
 * equals a configured value sends Failure with the intent's data string. Closing, or pressing back
 * with no web history left, sends Unknown. Each report stops loading and then ends the activity
 * and its task.
 */
using System;
using System.Runtime.CompilerServices;
using System.Web;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Autofac;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;

namespace App.Claims;

[Activity(Theme = "@style/BravavelTheme.Splash", Exported = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateHidden)]
public sealed class WebViewActivity : WebViewActivity2
{
    /// <summary>
    /// Static, so all instances share one messenger; the container is only consulted on the first
    /// report.
    /// </summary>
    private static readonly Lazy<ISharedMessenger> _messenger = new Lazy<ISharedMessenger>(() => Autofac.ResolutionExtensions.Resolve<ISharedMessenger>(ContainerSetup.Container));

    public WebViewActivity()
    {
    }

    public WebViewActivity(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
      : base(javaReference, transfer)
    {
    }

    public override void OnBackPressed()
    {
        // Back moves through the web view's history first and closes the activity only when there
        // is nothing left to go back to.
        if (Browser?.CanGoBack() == true)
            Browser?.GoBack();
        else
        {
            CloseActivity();

            base.OnBackPressed();
        }
    }

    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);

        // A missing intent, data or parameter leaves result null, so nothing is reported.
        var result = intent?.Data?.GetQueryParameter(ResourceStrings.GetString(1217));
        if (result?.Equals(ResourceStrings.GetString(1227)) == true)
            OnPayCheckComplete(false, intent!.DataString);
    }

    protected override void OnCreate(Android.OS.Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        Window?.AddFlags(WindowManagerFlags.Secure);
    }

    protected override void OnPageLoading(string? url, Android.Graphics.Bitmap? favicon, int progress)
    {
        // A matching URL is reported and kept from the base loading handler. A null URL fails
        // Uri.TryCreate and counts as unmatched.
        if (IsUrlExpected(url!))
        {
            OnPayCheckComplete(true, url);
            return;
        }

        base.OnPageLoading(url, favicon, progress);

        // Clearing history once the starting page is fully loaded keeps back navigation from
        // returning to it.
        if (Browser?.OriginalUrl == url && progress == 100)
            Browser?.ClearHistory();
    }

    protected override void OnReceivedTitle(string? title)
    {
        base.OnReceivedTitle(title);
        // The label shows the current URL's host, not the page title.
        TitleLabel!.Text = CurrentUrl?.Host;
    }

    protected override void OnCloseButtonTapped(object? sender, AndroidX.AppCompat.Widget.Toolbar.NavigationClickEventArgs e)
    {
        CloseActivity();
    }

    private bool IsUrlExpected(string url)
    {
        // Relative or malformed URLs fail parsing and count as unmatched.
        if (Uri.TryCreate(url, UriKind.Absolute, out Uri? uriResult))
        {
            return uriResult!.Scheme == ResourceStrings.GetString(1241) && uriResult.Host == ResourceStrings.GetString(1254);
        }

        return false;
    }

    private void CloseActivity()
    {
        Browser?.StopLoading();
        OnPayCheckComplete(Outcome.Unknown());
    }

    private void OnPayCheckComplete(bool isSuccessReceived, string? urlReceived)
    {
        Browser?.StopLoading();

        Outcome args = isSuccessReceived ?
            Outcome.Success(urlReceived) :
            Outcome.Failure(urlReceived);

        OnPayCheckComplete(args);
    }

    private void OnPayCheckComplete(Outcome messageArgs)
    {
        _messenger.Value.Send<Outcome>(messageArgs);

        // Make sure we kill this activity instance when coming back to it via appswitch.
        FinishAndRemoveTask();
    }
}

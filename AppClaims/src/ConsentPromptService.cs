/*
 * Opens the consent page in its own Android activity and turns the activity's closing into an
 * awaitable task. ShowConsentRequestAsync puts the tokens, endpoint and return URL into an intent
 * and starts ConsentWebViewActivity. It then awaits a TaskCompletionSource that either the
 * ConsentClosedMessage handler completes or the cancellation token cancels. The handler is
 * registered in the constructor and removed in Dispose, so one instance serves every request until
 * it is disposed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Droid;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    internal class ConsentPromptService : ConsentCoordinator
    {
        private readonly Lazy<ISharedMessenger> _lazyMessenger;
        /// <summary>
        /// Replaced on each request. The message handler completes whichever source is current,
        /// always with true, whatever result the message carries.
        /// </summary>
        private TaskCompletionSource<bool> _consentSourceTask;

        public ConsentPromptService(Lazy<ILoggingService> lazyLogger, Lazy<IIdentityManagementApi> lazyIdentityManagementApi, Lazy<IExtendedDialogService> lazyDialogService, Lazy<ISharedMessenger> lazyMessenger, Lazy<IAuthenticationService2> lazyAuthenticationService, Lazy<IAuthenticatedAppLauncher> lazyAppLauncher, Lazy<MembershipService> lazyMembershipService, Lazy<IAnalyticsTracker> lazyAnalyticsTracker) 
            : base(lazyLogger, lazyIdentityManagementApi, lazyDialogService, lazyAuthenticationService, lazyAppLauncher, lazyMembershipService, lazyAnalyticsTracker)
        {
            _lazyMessenger = lazyMessenger;

            // Registered once for the service's lifetime. The null-conditional drops a message
            // that arrives before any request has created a source.
            _lazyMessenger.Value.Register<ConsentClosedMessage>(
                this,
                (r, message) => { _consentSourceTask?.TrySetResult(true); });
        }

        protected override async Task ShowConsentRequestAsync(string verificationToken, string requestId, string returnUrl, Uri authenticationEndpoint, CancellationToken cancellationToken)
        {
            var context = Platform.CurrentActivity;
            var whatIsKvmLink = Android.App.Application.Context.Resources?.GetString(Resource.String.MyDetailsJustOnceMoreNiceEnoughURL);
            var authUrl = authenticationEndpoint.AbsoluteUri;

            // Created before the activity starts, so the source already exists when a close
            // message comes back.
            _consentSourceTask = new TaskCompletionSource<bool>();

            var intent = new Intent(context, typeof(ConsentWebViewActivity));
            intent.PutExtra(ConsentWebViewActivity.SessionIdExtra, verificationToken);
            intent.PutExtra(ConsentWebViewActivity.TokenExtra, requestId);
            intent.PutExtra(ConsentWebViewActivity.AuthenticationUrlExtra, authUrl);
            intent.PutExtra(ConsentWebViewActivity.ContactTypeExtra, 1);
            intent.PutExtra(ConsentWebViewActivity.ReturnUrlExtra, returnUrl);
            intent.PutExtra(ConsentWebViewActivity.ShowToolbarNavigationIconExtra, false);
            intent.PutExtra(ConsentWebViewActivity.WhatIsUrlExtra, whatIsKvmLink);

            context.StartActivity(intent);

            // If the token fires first, the await throws TaskCanceledException. Disposing the
            // registration when the await ends detaches the callback from the token.
            await using (cancellationToken.Register(() => _consentSourceTask.TrySetCanceled(cancellationToken)))
            {
                await _consentSourceTask.Task;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Unregistering stops the handler from touching task sources once the service is
            // disposed.
            _lazyMessenger.Value.Unregister<ConsentClosedMessage>(this);
        }
    }
}

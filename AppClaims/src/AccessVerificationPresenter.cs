/*
 * Android side of an access-verification flow, supplying the platform steps its base class calls.
 * A redirect starts AccessVerificationActivity through an intent on the main thread. It then waits
 * on a TaskCompletionSource that completes when an ActivityResultEventArgs arrives on the shared
 * messenger, and that same message is logged to analytics by result code. The success and
 * early-exit screens share one pattern: hide the wait dialog, put a fragment into LHSContainer
 * under the "ASSVSplashScreen" back stack entry, and wait for the fragment's event to supply a
 * PolicyCollection. They then send a FlaggedMessage, pop the fragment and show the wait dialog
 * again. The messenger registration made in the constructor is removed in Dispose.
 */
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Connectivity.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Activities;
#nullable enable
namespace App.Claims;/// <summary>
/// Manage AccessVerification operation.
/// </summary>
public class AccessVerificationPresenter : AccessVerificationFlow2
{
    private readonly Lazy<IExtendedDialogService> modalService;
    private readonly Lazy<IAnalyticsTracker> analyticsService;
    private readonly Lazy<ISharedMessenger> sharedMessenger;
    private readonly Lazy<IMainThreadDispatcher> platformExecutionStrategy;
    /// <summary>
    /// Set only while StartAccessVerificationActivityAsync waits for the started activity; a single
    /// field, so it holds only the most recent start's source.
    /// </summary>
    private TaskCompletionSource<bool>? whatsNewClose;/// <summary>
    /// Initializes a new instance of the <see cref="AccessVerificationPresenter" /> class.
    /// </summary>
    /// <param name="appConfigController">cache service reference.</param>
    /// <param name="identityManagementApi">IdentityManagement Api Implementation reference.</param>
    /// <param name="secureKeyStore">secure storage key value Implementation reference.</param>
    /// <param name="modalRouteService">dialog service reference.</param>
    /// <param name="errorService">navigation service reference.</param>
    /// <param name="authorisationService">logout service reference.</param>
    /// <param name="analyticsService">analyticsService ref.</param>
    /// <param name="sharedMessenger">sharedMessageBus ref.</param>
    /// <param name="platformExecutionStrategy">main thread dispatcher ref.</param>
    /// <param name="connectivity">connectivity ref.</param>
    /// <param name="livePersonSdkService">chat service ref.</param>
    public AccessVerificationPresenter(
        Lazy<ICacheService> appConfigController,
        Lazy<IIdentityManagementApi> identityManagementApi,
        Lazy<ISecureKeyStore> secureKeyStore,
        Lazy<IExtendedDialogService> modalRouteService,
        Lazy<INavigationService> errorService,
        Lazy<ILogoutService> authorisationService,
        Lazy<IAnalyticsTracker> analyticsService,
        Lazy<ISharedMessenger> sharedMessenger,
        Lazy<IMainThreadDispatcher> platformExecutionStrategy,
        Lazy<IConnectivity> connectivity,
        Lazy<IChatService> livePersonSdkService)
        : base(appConfigController, identityManagementApi, secureKeyStore, modalRouteService, errorService, authorisationService, analyticsService, sharedMessenger, connectivity, livePersonSdkService, platformExecutionStrategy)
    {
        this.modalService = modalRouteService;
        this.analyticsService = analyticsService;
        this.sharedMessenger = sharedMessenger;
        this.platformExecutionStrategy = platformExecutionStrategy;
        // The handler does not check which activity produced the result, so any
        // ActivityResultEventArgs sent on the bus completes the pending wait.
        this.sharedMessenger.Value.Register<ActivityResultEventArgs>(this, this.OnWebRedirectionComplete);
    }

    /// <inheritdoc/>
    protected override void NotifyUserPolicyHasSwitched(string newPolicyNumber)
    {
        // Nothing is announced if the current activity is not an AppCompatActivity, has no
        // fragments, or its first fragment has no view yet.
        if (Platform.CurrentActivity is AppCompatActivity activity)
        {
            var fragment = activity.SupportFragmentManager.Fragments.FirstOrDefault();
            if (fragment != null)
            {
                var fragmentView = fragment.View;

                if (fragmentView == null)
                {
                    return;
                }

                fragmentView.AnnounceForAccessibility(newPolicyNumber);
            }
        }
    }

    /// <inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Removes the registration made in the constructor so the messenger stops calling into
        // this instance.
        this.sharedMessenger.Value.Unregister<ActivityResultEventArgs>(this);
    }

    /// <inheritdoc/>
    protected override async Task RedirectToAccessVerification(AccessRequest request, string redirectUrl)
    {
        // The returned task finishes only after the inner lambda does, which includes waiting for
        // the activity result, not just after the activity is launched.
        await this.platformExecutionStrategy.Value.InvokeOnMainThreadAsync(async () =>
        {
            await this.StartAccessVerificationActivityAsync(request, redirectUrl);
        });
    }

    /// <inheritdoc/>
    protected override async Task<PolicyCollection> ShowSuccessScreenAsync()
    {
        // Dissmiss the app Splash screen of Screen reader announcements.
        await modalService.Value.DismissWaitAsync();

        // Completed only by a non-null event argument; TrySetResult keeps later events from
        // throwing once the first has set the result.
        var resultSource = new TaskCompletionSource<PolicyCollection>();
        var statusScreen = new QueueStatusFragment();
        statusScreen.StatusChangedWeak += (sender, args) =>
        {
            if (args != null)
            {
                resultSource.TrySetResult(args.Policy);
            }
        };
        this.DisplayContent(statusScreen);

        // Suspends until the user acts on the fragment; the wait dialog stays hidden meanwhile.
        var result = await resultSource.Task;
        // Sent before the fragment is popped, so receivers see it while the status screen is still
        // on the back stack.
        sharedMessenger.Value.Send(new FlaggedMessage(this, true));
        this.RemoveContent();

        // Show the app Splash screen after the assv splash screen shows the finished messages screen reader announcements.
        await modalService.Value.ShowWaitAsync();
        return result;
    }

    /// <inheritdoc/>
    protected override async Task<PolicyCollection> ShowEarlyExitScreenForResultAsync()
    {
        // Dissmiss the app Splash screen of Screen reader announcements.
        await modalService.Value.DismissWaitAsync();

        var resultSource = new TaskCompletionSource<PolicyCollection>();
        // Unlike the success screen, this fragment is given the dialog service; otherwise the flow
        // matches ShowSuccessScreenAsync step for step.
        var assvEarlyExitScreen = new EarlyExitFragment(this.modalService);
        assvEarlyExitScreen.ExitRequestedWeak += (sender, args) =>
        {
            if (args != null)
            {
                resultSource.TrySetResult(args.Policy);
            }
        };
        this.DisplayContent(assvEarlyExitScreen);

        var result = await resultSource.Task;
        sharedMessenger.Value.Send(new FlaggedMessage(this, true));
        this.RemoveContent();

        // Show the app Splash screen after the assv splash screen shows the finished messages screen reader announcements.
        await modalService.Value.ShowWaitAsync();
        return result;
    }

    private async Task StartAccessVerificationActivityAsync(AccessRequest request, string redirectUrl)
    {
        var currentActivity = Platform.CurrentActivity;
        // With no current activity, whatsNewClose is never created, so the redirect completes at
        // once without launching anything.
        if (currentActivity == null)
        {
            return;
        }

        // Resources may be null here, in which case a null path is placed in the intent extra.
        var redirectPath = Android.App.Application.Context.Resources?.GetString(Resource.String.FeatureBack_AccessVerificationURLPath);
        var baseUrl = ServiceUri.AbsoluteUri;
        this.whatsNewClose = new TaskCompletionSource<bool>();

        var intent = new Intent(currentActivity, typeof(AccessVerificationActivity));
        intent.PutExtra(IntentExtras.ARG_SESSION_ID, request.SessionId);
        intent.PutExtra(IntentExtras.ARG_REDIRECT_URL, redirectUrl);
        intent.PutExtra(IntentExtras.ARG_BASE_URL, baseUrl);
        intent.PutExtra(IntentExtras.ARG_FLOW_TYPE, 1);
        intent.PutExtra(IntentExtras.ARG_ACCESS_VERIFICATION_URL, request.AccessVerificationURL);
        intent.PutExtra(IntentExtras.ARG_SHOW_BACK_ARROW, false);
        intent.PutExtra(IntentExtras.ARG_URL_PATH, redirectPath);
        currentActivity.StartActivity(intent);

        // Completed by OnWebRedirectionComplete; clearing it afterwards makes later result
        // messages skip the TrySetResult through the null check.
        await this.whatsNewClose.Task;

        this.whatsNewClose = null;
    }

    private void DisplayContent<TContent>(TContent content)
        where TContent : AndroidX.Fragment.App.Fragment
    {
        if (!(Platform.CurrentActivity is AndroidX.Fragment.App.FragmentActivity activity))
        {
            return;
        }

        var fragmentManager = activity.SupportFragmentManager;
        // Flushes queued transactions so the replace below acts on the manager's current state
        // rather than racing an earlier pending one.
        fragmentManager.ExecutePendingTransactions();
        // CommitAllowingStateLoss lets the commit run even after the activity has saved its state,
        // where a plain Commit would throw.
        fragmentManager.BeginTransaction()
           .Replace(Resource.Id.LHSContainer, content)
           .AddToBackStack("ASSVSplashScreen")
           .CommitAllowingStateLoss();
    }

    private void RemoveContent()
    {
        if (!(Platform.CurrentActivity is AndroidX.Fragment.App.FragmentActivity activity))
        {
            return;
        }

        // Inclusive pops the "ASSVSplashScreen" entry itself along with anything stacked above it,
        // restoring the view shown before DisplayContent.
        activity.SupportFragmentManager
            .PopBackStack("ASSVSplashScreen", (int)PopBackStackFlags.Inclusive);
    }

	private void OnWebRedirectionComplete(object sender, ActivityResultEventArgs message)
	{
		// Releases the waiting StartAccessVerificationActivityAsync before analytics are logged.
		this.whatsNewClose?.TrySetResult(true);

		this.OnMyBravavelWebRedirectionCompleted(message);
	}

	private void OnMyBravavelWebRedirectionCompleted(ActivityResultEventArgs webRedirection)
    {
		// Only Ok and Canceled are logged; any other result code is ignored.
		switch (webRedirection.ResultCode)
		{
			case Result.Ok:
				// Ok is logged under the event name OutcomeCancelledBiometricSuccess, with no
				// context data.
				this.analyticsService.Value.LogEvent(AnalyticsEvents.OutcomeCancelledBiometricSuccess, null, false, false, null);
				break;

			case Result.Canceled:
				// A cancel with empty or null Data logs nothing; otherwise Data is sent as the
				// error-message context value of an OutcomeError event.
				if (!string.IsNullOrEmpty(webRedirection.Data))
				{
					this.analyticsService.Value.LogEvent(
						AnalyticsEvents.OutcomeError,
						new List<KeyValuePair<string, string>>
						{
							new KeyValuePair<string, string>(AnalyticsEvents.ContextDataErrorMessage, webRedirection.Data),
						},
						false,
						false,
						null);
				}

				break;
		}
	}
}

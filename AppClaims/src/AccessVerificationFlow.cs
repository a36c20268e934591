/*
 * Android side of an access verification flow built on PolicyManager. Verification runs by
 * starting a web view activity on the main thread and waiting until an ActivityResultMessage
 * arrives through the messenger; the result code is then logged to analytics. The success and
 * early-exit screens are shown as fragments, and each screen's task completes with the option the
 * user picks. Policy switches are announced through accessibility. The messenger registration made
 * in the constructor is removed in Dispose, so a disposed instance no longer receives activity
 * results.
 */
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace App.Claims
{
    public class AccessVerificationFlow : PolicyManager
    {
        /// <summary>
        /// Kept as Lazy so each service is resolved only when Value is first read.
        /// </summary>
        private readonly Lazy<IUserFeedbackService> userFeedback;
        private readonly Lazy<IAnalyticsService> analytics;
        private readonly Lazy<IMessenger> messenger;
        private readonly Lazy<IMainThreadDispatcher> mainThreadDispatcher;

        /// <summary>
        /// Set only while a verification activity is running. OnActivityResult completes it, and it
        /// is null at other times, so a result message that arrives then does not resume anything.
        /// </summary>
        private TaskCompletionSource<bool> activityResultSource;

        public AccessVerificationFlow(
            Lazy<ICacheService2> cache,
            Lazy<IIdentityManagementApi> identityApi,
            Lazy<IStorageService> storage,
            Lazy<IUserFeedbackService> userFeedback,
            Lazy<IBackstackNavigationService> navigation,
            Lazy<ISessionService> session,
            Lazy<IMessagingService> messaging,
            Lazy<IAnalyticsService> analytics,
            Lazy<IMessenger> messenger,
            Lazy<IMainThreadDispatcher> mainThreadDispatcher,
            Lazy<IConnectivity> connectivity)
            : base(
                  cache,
                  identityApi,
                  storage,
                  userFeedback,
                  navigation,
                  session,
                  messaging,
                  analytics,
                  messenger,
                  connectivity)
        {
            this.userFeedback = userFeedback;
            this.analytics = analytics;
            this.messenger = messenger;
            this.mainThreadDispatcher = mainThreadDispatcher;

            // Registers this instance as recipient for ActivityResultMessage. Dispose removes the
            // registration again.
            this.messenger.Value.Register<object, ActivityResultMessage>(this, OnActivityResult);
        }

        protected override void NotifyUserPolicyHasSwitched(string message)
        {
            // `Platform.CurrentActivity` returns instance of a currently running activity (that the user interacts with)
            // The casting step ensures it is a `FragmentActivity`, which allows accessing `FragmentManager`
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is AppCompatActivity appCompatActivity)
            {
                // Only the first fragment in the support manager announces the message. If there
                // is no fragment, or it has no view, nothing is announced.
                if (appCompatActivity.SupportFragmentManager.Fragments.FirstOrDefault() is Fragment fragment)
                {
                    fragment.View?.AnnounceForAccessibility(message);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs after the base cleanup, whatever the value of disposing.
            messenger.Value.Unregister<ActivityResultMessage>(this);
        }

        protected override async Task RedirectToAccessVerification(AccessVerificationSession session, string idToken)
        {
            // LaunchVerificationAsync reads the current activity and starts a new one, so it is
            // marshalled to the main thread. The awaited task finishes only once the activity
            // result message has arrived.
            await mainThreadDispatcher.Value.InvokeOnMainThreadAsync(async () =>
                {
                    await LaunchVerificationAsync(session, idToken);
                });
        }

        protected override async Task<ProviderSearchMode> ShowSuccessScreenAsync()
        {
            // The wait indicator is hidden so the fragment can be seen, and it is shown again
            // after the user's choice.
            await userFeedback.Value.DismissWaitAsync();
            var resultSource = new TaskCompletionSource<ProviderSearchMode>();

            DashboardFragment fragment = new DashboardFragment();
            // A null args is ignored, so the await keeps waiting. TrySetResult makes any event
            // after the first a no-op.
            fragment.WeakActionPerformed += (sender, args) =>
            {
                if (args != null)
                {
                    resultSource.TrySetResult(args.Item);
                }
            };
            ShowFragment(fragment);

            // Suspends until the fragment reports a choice.
            var result = await resultSource.Task;

            // The toggle message is sent before the fragment is popped and the wait indicator
            // returns.
            messenger.Value.Send(new ToggleMessage(this, true));
            PopFragment();
            await userFeedback.Value.ShowWaitAsync();

            return result;
        }

        /// <summary>
        /// Same sequence as ShowSuccessScreenAsync, but it uses an ExitPromptFragment, which also
        /// receives the feedback service.
        /// </summary>
        protected override async Task<ProviderSearchMode> ShowEarlyExitScreenForResultAsync()
        {
            await userFeedback.Value.DismissWaitAsync();
            var resultSource = new TaskCompletionSource<ProviderSearchMode>();

            ExitPromptFragment fragment = new ExitPromptFragment(userFeedback);
            fragment.WeakActionPerformed += (sender, args) =>
            {
                if (args != null)
                {
                    resultSource.TrySetResult(args.Item);
                }
            };
            ShowFragment(fragment);

            var result = await resultSource.Task;

            messenger.Value.Send(new ToggleMessage(this, true));
            PopFragment();
            await userFeedback.Value.ShowWaitAsync();

            return result;
        }

        private async Task LaunchVerificationAsync(AccessVerificationSession session, string idToken)
        {
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            // With no current activity the method returns without launching, and the caller
            // continues as if verification had finished.
            if (activity is null)
            {
                return;
            }

            // May be null when Resources is null, in which case a null extra is passed.
            var apiKey = Android.App.Application.Context.Resources?.GetString(2131951717);
            var intent = new Intent(activity, typeof(AccessVerificationWebViewActivity));
            intent.PutExtra(StringTable3.Get(5206), session.SessionId);
            intent.PutExtra(StringTable3.Get(6138), session.AccessVerificationURL);
            intent.PutExtra(StringTable3.Get(5888), VerificationCompleteUri.AbsoluteUri);
            intent.PutExtra(StringTable3.Get(5884), apiKey);
            intent.PutExtra(StringTable3.Get(5999), false);
            intent.PutExtra(StringTable3.Get(6071), idToken);
            intent.PutExtra(StringTable3.Get(6632), 1);
            // Created before StartActivity so that a result message arriving any time after launch
            // can complete it.
            activityResultSource = new TaskCompletionSource<bool>();
            activity.StartActivity(intent);
            await activityResultSource.Task;
            // Cleared after completion so later result messages resume nothing.
            activityResultSource = null;
        }

        private void ShowFragment<TFragment>(TFragment fragment) where TFragment : Fragment
        {
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is not FragmentActivity activity)
            {
                return;
            }

            var fragmentManager = activity.SupportFragmentManager;
            // Flushes queued transactions so this replace is applied on top of them.
            fragmentManager.ExecutePendingTransactions();

            // Replaces the contents of the main container and records a named back stack entry.
            // CommitAllowingStateLoss lets the commit go through even after the activity's state
            // has been saved.
            fragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.main, fragment)
                .AddToBackStack(StringTable3.Get(5648))
                .CommitAllowingStateLoss();
        }

        private void PopFragment()
        {
            if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity is not FragmentActivity activity)
            {
                return;
            }

            // PopBackStackInclusive removes the named entry together with every entry above it.
            activity.SupportFragmentManager.PopBackStack(StringTable3.Get(5652), FragmentManager.PopBackStackInclusive);
        }

        private void OnActivityResult(object recipient, ActivityResultMessage message)
        {
            // Completes for any result code. Duplicate messages are harmless because of
            // TrySetResult.
            activityResultSource?.TrySetResult(true);
            LogActivityResult(message);
        }

        private void LogActivityResult(ActivityResultMessage message)
        {
            // Ok logs one event. Canceled with a non-empty Detail logs another event carrying
            // Detail as a parameter. Any other result, or Canceled with no detail, logs nothing.
            if (message.Result == Android.App.Result.Ok)
            {
                analytics.Value.LogEvent(StringTable.Text058);
                return;
            }

            if (message.Result != Android.App.Result.Canceled)
            {
                return;
            }

            if (string.IsNullOrEmpty(message.Detail))
            {
                return;
            }

            analytics.Value.LogEvent(StringTable.Text053, new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(StringTable.Text014, message.Detail) });
        }
    }
}

using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Firebase.Messaging;
using Newtonsoft.Json;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // Push messages as Firebase delivers them (the device's push command): a data message to the app's
    // PushMessagingService, which shows its notification; a notification message while the app is in the background,
    // shown by the system, whose tap starts MainActivity with the message's data; the device token Firebase gives.
    [Collection("app")]
    public class PushTests
    {
        private readonly AppFixture app;

        public PushTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public void NotificationTappedWhileTheAppIsClosedOpensTheScreenItNames()
        {
            // It comes while the app is in the background; the system closes the app before the tap.
            app.Run("start route=home", "wait", "home", "push gcm.notification.title=Offer gcm.notification.body=Inside fromNotification=popup", "wait");
            Looper.MainLooper.Invoke(() => ActivityThread.Stack.ToList().ForEach(a => a.Finish()));

            var shown = app.Run("screen").Split('\n').Where(l => l.StartsWith("notification:")).ToList();
            app.Run("notification " + shown.FindIndex(l => l.Contains("\"Offer\" \"Inside\"")), "wait");

            Assert.Contains("fragment: PopupScreenFragment in main", app.Run("screen"));
        }

        [Fact]
        public void DataMessageIsShownToTheSignedInMemberUnlessItTargetsAnotherOrIsSilent()
        {
            app.SignIn();
            var hash = app.Server.Store.Memberships[MemoryStore.TestMembershipNumber].HashedMembershipIdentifier;

            Assert.Contains("notification: \"Paid\" \"Claim\"", app.Run("push title=Paid body=Claim correlation_id=c-1", "wait", "screen"));
            Assert.Contains("notification: \"Yours\" \"Claim\"", app.Run("push title=Yours body=Claim is_targeted_to_user=true member_hash=" + hash, "wait", "screen"));
            Assert.DoesNotContain("\"Theirs\"", app.Run("push title=Theirs body=Claim is_targeted_to_user=true member_hash=other", "wait", "screen"));
            Assert.DoesNotContain("\"Quiet\"", app.Run("push title=Quiet body=Claim is_silent_notification=true", "wait", "screen"));
        }

        [Fact]
        public void NotificationTheAppShowedOpensMainActivityWithItsStatusAndLink()
        {
            app.SignIn();
            var shown = app.Run("push title=Moved body=Claim correlation_id=c-2 category_tag=claims app_redirect_to_schema=claims/history", "wait", "screen").Split('\n').Where(l => l.StartsWith("notification:")).ToList();
            app.Run("notification " + shown.FindIndex(l => l.Contains("\"Moved\" \"Claim\"")), "wait");

            // The tap's intent as MainActivity.ProcessIntent reads it: the status to log and, for a view action, the link.
            var intent = ActivityThread.Stack.OfType<MainActivity>().Last().Intent;
            Assert.Equal((Intent.ActionView, "c-2", "claims", "claims/history"), (intent.Action, intent.GetStringExtra("correlationId"), intent.GetStringExtra("categoryTag"), intent.GetStringExtra("url")));
        }

        [Fact]
        public async Task NotificationOpenedIsReportedAsOpenedAndOneReceivedAsReceived()
        {
            // MainActivity reports a tapped notification with false, PushMessagingService a received one with true; the
            // status goes to a recording API, past the session lookup that waits after sign-in (see the README).
            app.SignIn();
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope(b =>
            {
                b.RegisterInstance(DispatchProxy.Create<IPushNotificationApi, Recorder>());
                b.RegisterInstance(DispatchProxy.Create<ISessionService, Recorder>());
            });
            var statusHub = scope.Resolve<IStatusHubLogger>();

            await statusHub.LogToStatusHubAsync(new PushPayload { CorrelationId = "c-3" }, false, CancellationToken.None);
            Assert.Equal("NotificationOpenedOnDevice", Recorder.Status?.Action);
            await statusHub.LogToStatusHubAsync(new PushPayload { CorrelationId = "c-4" }, true, CancellationToken.None);
            Assert.Equal("NotificationReceivedOnDevice", Recorder.Status?.Action);
        }

        public class Recorder : DispatchProxy
        {
            internal static OperationResult2 Status;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Status = args.OfType<OperationResult2>().FirstOrDefault() ?? Status;
                return method.ReturnType == typeof(Task<bool>) ? Task.FromResult(true) : method.ReturnType == typeof(Task<LookupResult>) ? Task.FromResult<LookupResult>(null) : Task.CompletedTask;
            }
        }

        [Fact]
        public async Task AFailedStatusJobIsRetriedTenTimesThenDiscarded()
        {
            var handler = new PushJobHandler(null, null, null, null, null, null, null);
            var job = JsonConvert.SerializeObject(new JobMessage { Details = new JobMessageDetails("c-5", "claims", null) });

            for (var failure = 0; failure < 10; failure++)
            {
                Assert.Equal(JobErrorAction.Retry, await handler.OnBackgroundProcessJobErrorAsync(job, CancellationToken.None));
            }

            Assert.Equal(JobErrorAction.Discard, await handler.OnBackgroundProcessJobErrorAsync(job, CancellationToken.None));
        }

        [Fact]
        public async Task PushServiceLivenessCheckSucceedsOnItsBodylessReply()
        {
            await ServerApi.For<IPushNotificationApi>(app).IsAliveAsync();
        }

        [Fact]
        public void DeviceTokenFromFirebaseIsKeptForTheRegistration()
        {
            // At start PushTokenRegistrar hands Firebase's token to PushNotificationService, which keeps it for the
            // registration with the server (see the README's stops for where that registration ends).
            var token = FirebaseMessaging.Instance.GetToken().Result.ToString();
            var preferences = (IPreferenceStore)ContainerBootstrap.Container.Resolve<FallbackStoreFactory>();

            Assert.True(SpinWait.SpinUntil(() => preferences.GetStringAsync(StringTable3.Get(40607)).Result == token, TimeSpan.FromSeconds(30)));
        }
    }
}

/*
 * Runs both version checks against the in-process server and the update manager factory. The first
 * test signs in and sees no expiry. It then dates the server's expiry a day back, expects the
 * checker to answer true and the popup route to show the update prompt, and afterwards clears the
 * expiry, checks again and dismisses the blocking message. The second test puts the store one
 * version ahead and starts the update check off the test thread. It then accepts the prompt and
 * expects a single immediate update flow.
 */
using System;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Com.Google.Android.Play.Core.Appupdate;
using Com.Google.Android.Play.Core.Install.Model;
using Xunit;
using PackageManager = Android.Content.PM.PackageManager;

namespace AppClaims.Tests
{
    // The version checks: the server's expiry for this version (VersionCheckService, asked at each resume) and the
    // store's in-app update (InAppUpdateManager on Play Core, asked when the app comes to the foreground). Both
    // answer "current" unless the test says otherwise. The expired version clears the member's session: these run last.
    [Collection("app, session changing")]
    public class AppVersionTests
    {
        private readonly AppFixture app;

        public AppVersionTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public async Task VersionTheServerHasExpiredShowsTheUpdateMessageAtTheNextResume()
        {
            app.SignIn();
            var checker = ContainerBootstrap.Container.Resolve<IVersionChecker>();
            // Before the expiry is set, the server's configuration has none, so the check answers
            // false.
            Assert.False(await checker.CheckVersionAsync(true));

            app.Server.Store.Configuration.ExpiryDate = DateTime.UtcNow.AddDays(-1);
            try
            {
                Assert.True(await checker.CheckVersionAsync(true));
                var screen = app.Run("start route=popup", "wait", "screen");
                Assert.Contains(Android.App.Application.Context.GetString(App.Claims.Resource.String.update_prompt_message), screen);
            }
            finally
            {
                app.Server.Store.Configuration.ExpiryDate = null;
                // The check runs again with the expiry cleared, so the checker's last answer no
                // longer comes from the expired date.
                await checker.CheckVersionAsync(true);
                ContainerBootstrap.Container.Resolve<IUserFeedbackService>().DismissBlockingMessage();
            }
        }

        [Fact]
        public async Task UpdateTheStoreOffersIsStartedOnceTheUserAccepts()
        {
            var updates = ContainerBootstrap.Container.Resolve<InAppUpdateManager>();
            Assert.False(await updates.CheckForUpdateAsync());

            // The store gets a version code one above the installed one, for example 11 when 10 is
            // installed, so the update manager finds an update.
            AppUpdateManagerFactory.StoreVersionCode = PackageManager.VersionCode + 1;
            try
            {
                // The check is run on a worker because it only finishes after the prompt is
                // answered; the prompt is tapped below while the check is still pending.
                var check = Task.Run(updates.CheckForUpdateAsync);
                var prompt = app.Run("wait", "screen");
                Assert.Contains(AppResources.AppStoreVersionUpgradeMessage, prompt);

                app.Run("tap button1", "wait");
                // Wait gives false after 30 seconds if the check is unfinished, and && then skips
                // Result, so an unfinished check fails the test instead of blocking it.
                Assert.True(check.Wait(TimeSpan.FromSeconds(30)) && check.Result);
                Assert.Equal(new[] { AppUpdateType.Immediate }, AppUpdateManagerFactory.StartedFlows);
            }
            finally
            {
                // Setting the code back to null stops later checks from seeing a newer store
                // version.
                AppUpdateManagerFactory.StoreVersionCode = null;
            }
        }
    }
}

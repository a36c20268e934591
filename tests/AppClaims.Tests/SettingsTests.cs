/*
 * Drives the settings screen on the device. It waits until the stored biometric choice reads true,
 * taps the settings row at index 3 and checks that the stored choice becomes false. It then
 * navigates by page key and checks that LicencesActivity is shown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Xunit;

namespace AppClaims.Tests
{
    // Settings as the device shows them: SettingsFragment's rows (SettingsViewModel) and the licences page key
    // ContainerBootstrap registers to LicencesActivity.
    [Collection("app")]
    public class SettingsTests
    {
        private readonly AppFixture app;

        public SettingsTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public async Task BiometricRowTurnsTheStoredChoiceOffAndLicencesOpenFromTheirPageKey()
        {
            var storage = ContainerBootstrap.Container.Resolve<IStorageService>();
            app.Run("start route=settings", "wait");
            Assert.True(SpinWait.SpinUntil(() => storage.GetBoolAsync(SettingsService.EnableBiometricId).Result == true, TimeSpan.FromSeconds(10)));

            // The index is zero-based, so this taps the fourth row of the list. The test expects
            // that row to be the biometric toggle.
            app.Run("item recyclerViewSettings 3", "wait");
            Assert.False(await storage.GetBoolAsync(SettingsService.EnableBiometricId));

            ContainerBootstrap.Container.Resolve<INavigationService>().NavigateTo(StringTable3.Get(9514));
            Assert.Contains("activity: LicencesActivity", app.Run("wait", "screen"));
            // Going back leaves LicencesActivity, so the device is not left on that screen.
            app.Run("back", "wait");
        }
    }
}

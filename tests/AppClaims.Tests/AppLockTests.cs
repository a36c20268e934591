using System;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Xunit;

namespace AppClaims.Tests
{
    // The app lock as the device runs it: PinSetupFragment → SetPinViewModel → AppLockManager (stored PIN hash);
    // AppLockManager on the app coming back → ActivityHost (LockScreenViewModel) → PIN pad; ChangePinFragment
    // (SettingsChangePinViewModel).
    [Collection("app")]
    public class AppLockTests
    {
        private readonly AppFixture app;

        public AppLockTests(AppFixture app) => (this.app = app).Reset();

        private static IStorageService Storage => ContainerBootstrap.Container.Resolve<IStorageService>();

        [Fact]
        public async Task PinLocksTheAppWhenItComesBackAndOnlyTheRightPinIsTaken()
        {
            try
            {
                app.Run("start route=pin-setup", "wait", "type new_password 123456", "type confirm_password 123456",
                    "tap biometric_check", "tap primary_button", "wait", "start route=settings", "wait", "home", "wait");

                // Two minutes in the background, past the app's lock timeout.
                await Storage.SaveDateTimeAsync(LocalSettingKeys.AppBackgroundTime, DateTime.UtcNow.AddMinutes(-2));
                // The fingerprint prompt, when the lock screen opens on it, is turned down for the PIN pad.
                var locked = app.Run("resume", "wait", "tap button2", "wait", "screen");
                Assert.Contains("activity: ActivityHost", locked);
                // The PIN pad is the second page, under the PIN title.
                Assert.Contains("fragment: PinEntryFragment", locked);
                Assert.Contains("1 \"reset_pin_pin_text\"", locked);

                app.Run("tap one_button", "tap one_button", "tap one_button", "tap one_button", "tap one_button", "tap one_button", "wait");
                Assert.True(SpinWait.SpinUntil(() => Storage.GetIntAsync(StringTable3.Get(45178)).Result == 1, TimeSpan.FromSeconds(10)));

                // The pad clears itself a moment after a wrong PIN.
                Assert.True(SpinWait.SpinUntil(() => app.Run("screen").Contains("pin1_circle Button [disabled]"), TimeSpan.FromSeconds(10)));
                Assert.Contains("activity: ActivityHost", app.Run("screen"));

                // The right PIN is taken (the count goes back to 0). The unlock itself then waits on the membership load
                // when a member is signed in (README: 54907/54847), so which screen follows is not asserted here.
                app.Run("tap one_button", "tap two_button", "tap three_button", "tap four_button", "tap five_button", "tap six_button", "wait");
                Assert.True(SpinWait.SpinUntil(() => Storage.GetIntAsync(StringTable3.Get(45178)).Result == 0, TimeSpan.FromSeconds(10)));
            }
            finally
            {
                await UnlockAsync();
            }
        }

        [Fact]
        public async Task WrongPinsCountOnAfterTheAppRestarts()
        {
            var appLock = ContainerBootstrap.Container.Resolve<IAppLockService>();
            try
            {
                // Two wrong PINs saved before the app was closed; the restarted app's lock screen takes a third.
                await appLock.SetAuthAsync("123456", false);
                await Storage.SaveIntAsync(StringTable3.Get(45178), 2);
                using var restarted = ContainerBootstrap.Container.BeginLifetimeScope(b => b.RegisterType<LockScreenViewModel>());
                var lockScreen = restarted.Resolve<LockScreenViewModel>();
                for (var i = 0; i < 6; i++)
                {
                    Android.OS.Looper.MainLooper.Invoke(() => lockScreen.OneCommand.Execute(null));
                }

                Assert.True(SpinWait.SpinUntil(() => Storage.GetIntAsync(StringTable3.Get(45178)).Result == 3, TimeSpan.FromSeconds(10)));
            }
            finally
            {
                await Storage.DeleteItemAsync(StringTable3.Get(45178));
                await Storage.DeleteItemAsync(LocalSettingKeys.HCIdentityId);
                await Storage.DeleteItemAsync(LocalSettingKeys.IsAuthenticated);
            }
        }

        [Fact]
        public async Task LockStillShowsAfterThePinIsChangedWithBiometricsOn()
        {
            var appLock = ContainerBootstrap.Container.Resolve<IAppLockService>();
            try
            {
                // Biometrics on, as the settings row saves it, and a PIN set with them.
                await Storage.SaveBoolAsync(SettingsService.EnableBiometricId, true);
                await appLock.SetAuthAsync("123456", true);
                app.Run("start route=change-pin", "wait", "type existing_pin_edit_text 123456", "type new_pin 654321", "type confirm_new_pin 654321", "tap updatePinButton", "wait", "home", "wait");

                await Storage.SaveDateTimeAsync(LocalSettingKeys.AppBackgroundTime, DateTime.UtcNow.AddMinutes(-2));
                Assert.Contains("activity: ActivityHost", app.Run("resume", "wait", "tap button2", "wait", "screen"));
            }
            finally
            {
                await Storage.DeleteItemAsync(SettingsService.EnableBiometricId);
                await UnlockAsync();
            }
        }

        // The app as it was: no PIN, no lock due, the lock screen closed.
        private async Task UnlockAsync()
        {
            await Storage.DeleteItemAsync(LocalSettingKeys.HCIdentityId);
            await Storage.DeleteItemAsync(LocalSettingKeys.IsAuthenticated);
            await Storage.SaveBoolAsync(LocalSettingKeys.IsAutoLockRequired, false);
            Android.OS.Looper.MainLooper.Invoke(() => (Android.App.ActivityThread.Top as ActivityHost)?.Finish());
            app.Run("wait");
        }

        [Fact]
        public async Task PinChangesOnlyWithTheCurrentPin()
        {
            var appLock = ContainerBootstrap.Container.Resolve<IAppLockService>();
            try
            {
                await appLock.SetAuthAsync("123456", false);
                app.Run("start route=change-pin", "wait", "type existing_pin_edit_text 111111", "type new_pin 654321", "type confirm_new_pin 654321", "tap updatePinButton", "wait");
                Assert.False(await appLock.ValidatePinAsync("654321"));
                Assert.Equal(1, await Storage.GetIntAsync(PreferenceKeys.ChangePinAttempts));

                app.Run("type existing_pin_edit_text 123456", "tap updatePinButton", "wait");
                Assert.True(await appLock.ValidatePinAsync("654321"));
            }
            finally
            {
                await Storage.DeleteItemAsync(LocalSettingKeys.HCIdentityId);
                await Storage.DeleteItemAsync(LocalSettingKeys.IsAuthenticated);
            }
        }
    }
}

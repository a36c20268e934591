/*
 * Tests the PIN rules. SetPinViewModel validates the typed PIN and its confirmation. The app lock
 * service stores a PIN and compares later entries with it.
 */
using System;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Xunit;

namespace AppClaims.Tests
{
    // The PIN rules the app lock rests on: SetPinViewModel's form rules and AppLockManager's stored PIN.
    [Collection("app")]
    public class PinRuleTests
    {
        public PinRuleTests(AppFixture app)
        {
        }

        [Theory]
        [InlineData("12345", "12345", false)]
        [InlineData("123456", "123465", false)]
        [InlineData("123456", "123456", true)]
        public void NewPinNeedsSixCharactersConfirmedTheSame(string pin, string confirmPin, bool valid)
        {
            // Five characters fail, six that differ from the confirmation fail, and six that match
            // pass.
            var form = ContainerBootstrap.Container.Resolve<SetPinViewModel>();
            form.Pin = pin;
            form.ConfirmPin = confirmPin;

            Assert.Equal(valid, form.Validate());
        }

        [Fact]
        public async Task OnlySixDigitsAreStoredAndOnlyThatPinMatches()
        {
            var appLock = ContainerBootstrap.Container.Resolve<IAppLockService>();
            try
            {
                // A PIN with a letter throws instead of being stored.
                await Assert.ThrowsAsync<Exception>(() => appLock.SetAuthAsync("12a456", false));
                await appLock.SetAuthAsync("246810", false);

                Assert.True(await appLock.ValidatePinAsync("246810"));
                Assert.False(await appLock.ValidatePinAsync("246811"));
            }
            finally
            {
                // The storage item under HCIdentityId is deleted in finally, so it goes even when
                // an assertion fails.
                await ContainerBootstrap.Container.Resolve<IStorageService>().DeleteItemAsync(LocalSettingKeys.HCIdentityId);
            }
        }
    }
}

using System.Threading.Tasks;
using Android.OS;
using App.Claims;
using Autofac;
using Xunit;

namespace AppClaims.Tests
{
    // The support screen as the device shows it: ContactSupportFragment's numbers (from the app's configuration)
    // open the phone's dialler.
    [Collection("app")]
    public class SupportScreenTests
    {
        private readonly AppFixture app;

        public SupportScreenTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public void LocalAndOverseasNumbersOpenTheDialler()
        {
            var screen = app.Run("start route=contact-support", "wait", "screen");
            var local = app.Run("tap local_number_clickable_view", "wait");
            var overseas = app.Run("tap overseas_number_clickable_view", "wait");

            Assert.Contains("local_number TextView \"+611300555003\"", screen);
            Assert.Contains("act=android.intent.action.DIAL dat=tel:+611300555003", local);
            Assert.Contains("act=android.intent.action.DIAL dat=tel:+61355500004", overseas);
        }

        [Fact]
        public void ANumberTappedBeforeTheScreensNumbersHaveLoadedDoesNotHangTheApp()
        {
            // The screen's view model made and its local number tapped in one go on the main thread, before its
            // numbers have loaded.
            var tapped = Task.Run(() => Looper.MainLooper.Invoke(() => ContainerBootstrap.Container.Resolve<ContactViewModel>().CallCommand.Execute(Outcome.First)));

            Assert.True(tapped.Wait(AppFixture.Patience));
            Assert.Null(tapped.Result);
        }
    }
}

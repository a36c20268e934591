/*
 * Tests the home screen after sign-in, and the home notices. The first test signs in, opens the
 * home route and polls the screen dump until the cover tile's name appears. It then taps the
 * settings button to open the menu popup and goes back. The second calls IMembershipApi for the
 * signed-in membership and for the next number up.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // Home (MainActivity's route home) after sign-in: the tiles AppModule registers, as far as the membership loaded at
    // sign-in builds them, and the menu; the home notices through the app's IMembershipApi and notice model.
    [Collection("app")]
    public class HomeTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// Reset runs before each test, so every test starts from the fixture's fresh app.
        /// </summary>
        public HomeTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public void HomeShowsTheMembersCoverTileAndOpensItsMenu()
        {
            app.SignIn();
            app.Run("start route=home", "wait");

            string screen = null;
            // The tile appears only once the membership loaded at sign-in arrives, so the dump is
            // polled until Patience runs out; the last dump is the failure message.
            Assert.True(SpinWait.SpinUntil(() => (screen = app.Run("wait", "screen")).Contains("\"Gold Hospital and Extras\""), AppFixture.Patience), screen);
            Assert.Contains("fragment: HomeMenuFragment", screen);

            var menu = app.Run("tap settings_actionBar", "wait", "screen");
            Assert.Contains("dialog views (PopupWindow)", menu);
            Assert.Contains("signoutDivider_overlay", menu);
            // Back closes the popup menu.
            app.Run("back");
        }

        [Fact]
        public async Task HomeNoticesAreTheMembershipsOwn()
        {
            var api = ServerApi.For<IMembershipApi>(app);

            var notices = await api.GetHomePageMessagesAsync(MemoryStore.TestMembershipNumber, MemoryStore.TestSuffix, CancellationToken.None);
            // Membership number plus one is not the session's own, so the server answers
            // Forbidden.
            var other = await Assert.ThrowsAsync<Refit.ApiException>(() => api.GetHomePageMessagesAsync(MemoryStore.TestMembershipNumber + 1, MemoryStore.TestSuffix, CancellationToken.None));

            // The notice has no end date and shows its info icon.
            Assert.Contains(notices, n => n.Title == "Your tax statement is ready" && n.ShowInfoIcon && n.EndDate == null);
            Assert.Equal(System.Net.HttpStatusCode.Forbidden, other.StatusCode);
        }
    }
}

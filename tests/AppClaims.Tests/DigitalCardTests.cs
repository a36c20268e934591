/*
 * Tests the digital card against the in-memory server and the card stack view on the Android main
 * looper. The server tests call IPersonApi and IMembershipApi through ServerApi and compare the
 * replies with MemoryStore. The view test builds a DigitalCardStack on the main thread and counts
 * the cards it draws. The last test drives the app through fixture commands and reads the screen
 * dump.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Refit;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // Digital card (routes digital-card, card-preference): the membership's card and the card preference through the
    // app's IMembershipApi and IPersonApi, as DigitalCardServiceBase and MembershipService ask for them.
    [Collection("app")]
    public class DigitalCardTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// The fixture is kept without a Reset; only the browser test resets the app, since it
        /// alone routes a screen.
        /// </summary>
        public DigitalCardTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task ChosenCardPreferenceReadsBackForThatPersonOnly()
        {
            var person = ServerApi.For<IPersonApi>(app);
            const long Sam = 700102;

            // The preference is set for one person id, while a different person id is refused, and
            // the ApiException is kept to check its status.
            await person.UpdateCardPreferencesAsync(Sam, CardPreference.PlasticCard, CancellationToken.None);
            var other = await Assert.ThrowsAsync<ApiException>(() => person.UpdateCardPreferencesAsync(800001, CardPreference.DigitalCard, CancellationToken.None));
            var card = await ServerApi.For<IMembershipApi>(app).GetDigitalCardAsync(MemoryStore.TestMembershipNumber, MemoryStore.TestSuffix, CancellationToken.None);

            Assert.Equal(CardPreference.PlasticCard, await person.GetCardPreferencesAsync(Sam, CancellationToken.None));
            Assert.Equal(System.Net.HttpStatusCode.Forbidden, other.StatusCode);
            Assert.Equal(app.Server.Store.DigitalCards[(MemoryStore.TestMembershipNumber, MemoryStore.TestSuffix)].CardNumber, card.CardNumber);
        }

        [Fact]
        public void AStackWithNoDefaultCardShowsTheFirstOnTopAndANewListReplacesTheShownCards()
        {
            var first = new DigitalCard3 { MembershipId = MemoryStore.TestMembershipNumber, Suffix = 1, CardNumber = "1111" };
            var second = new DigitalCard3 { MembershipId = MemoryStore.TestMembershipNumber, Suffix = 3, CardNumber = "3333" };
            DigitalCardStack stack = null;
            // Counts the stack's child views that hold the enforced card layout, which is how many
            // cards are drawn.
            int Shown() => Enumerable.Range(0, stack.ChildCount).Count(i => stack.GetChildAt(i).FindViewById(App.Claims.Resource.Id.digital_card_enforced) != null);

            // The view is built and given its cards on the main looper, as Android views need.
            // With no default card among them, the first card goes on top.
            Assert.Null(Looper.MainLooper.Invoke(() => (stack = new DigitalCardStack(Application.Context)).Cards = new[] { first, second }));
            Assert.Same(first, stack.TopCard);
            Assert.Equal(2, Shown());

            // A shorter list replaces the drawn cards instead of adding to them, so one shows
            // rather than three.
            Assert.Null(Looper.MainLooper.Invoke(() => stack.Cards = new[] { second }));
            Assert.Equal(1, Shown());

            // A null list clears the stack to zero drawn cards.
            Assert.Null(Looper.MainLooper.Invoke(() => stack.Cards = null));
            Assert.Equal(0, Shown());
        }

        [Fact]
        public void LearnMoreOpensTheCardPageInTheBrowser()
        {
            app.Reset();
            app.Run("start route=digital-card", "wait", "tap learn_more_button", "wait");

            // The tap opens the card page outside the app, so the screen dump begins with the
            // browser line.
            Assert.StartsWith("browser: https://www.insurer.example/membership-card/title", app.Run("screen"));
        }
    }
}

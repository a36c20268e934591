using System.Threading;
using System.Threading.Tasks;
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

        public DigitalCardTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task ChosenCardPreferenceReadsBackForThatPersonOnly()
        {
            var person = ServerApi.For<IPersonApi>(app);
            const long Sam = 700102;

            await person.UpdateCardPreferencesAsync(Sam, CardPreference.PlasticCard, CancellationToken.None);
            var other = await Assert.ThrowsAsync<ApiException>(() => person.UpdateCardPreferencesAsync(800001, CardPreference.DigitalCard, CancellationToken.None));
            var card = await ServerApi.For<IMembershipApi>(app).GetDigitalCardAsync(MemoryStore.TestMembershipNumber, MemoryStore.TestSuffix, CancellationToken.None);

            Assert.Equal(CardPreference.PlasticCard, await person.GetCardPreferencesAsync(Sam, CancellationToken.None));
            Assert.Equal(System.Net.HttpStatusCode.Forbidden, other.StatusCode);
            Assert.Equal(app.Server.Store.DigitalCards[(MemoryStore.TestMembershipNumber, MemoryStore.TestSuffix)].CardNumber, card.CardNumber);
        }

        [Fact]
        public void LearnMoreOpensTheCardPageInTheBrowser()
        {
            app.Reset();
            app.Run("start route=digital-card", "wait", "tap learn_more_button", "wait");

            Assert.StartsWith("browser: https://www.insurer.example/membership-card/title", app.Run("screen"));
        }
    }
}

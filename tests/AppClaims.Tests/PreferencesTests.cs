/*
 * Reads the seeded person's communication preferences from the in-process server through the app's
 * IPersonApi. It turns one opted-in marketing topic off, submits the whole set back and reads it
 * again to check that the change was kept.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Xunit;

namespace AppClaims.Tests
{
    // Communication preferences as the app's IPersonApi sends and reads them (its callers wait at the membership gate,
    // README).
    [Collection("app")]
    public class PreferencesTests
    {
        private const long PersonId = 700101;
        private readonly AppFixture app;

        public PreferencesTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task MarketingTopicTurnedOffReadsBackOff()
        {
            var api = ServerApi.For<IPersonApi>(app);
            var preferences = await api.GetAllCommsPrefForPersonAsync(PersonId, CancellationToken.None);
            // First throws if no topic is opted in, so the seeded data must hold at least one. The
            // topic is changed in place inside the fetched preferences, which are then sent whole.
            var topic = preferences.MarketingTopics.First(t => t.OptIn);
            topic.OptIn = false;

            await api.SubmitCommsPrefForPersonAsync(PersonId, preferences, CancellationToken.None);
            var read = await api.GetAllCommsPrefForPersonAsync(PersonId, CancellationToken.None);

            Assert.False(read.MarketingTopics.Single(t => t.TopicId == topic.TopicId).OptIn);
        }
    }
}

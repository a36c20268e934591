using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using App.Claims;
using Xunit;

namespace AppClaims.Tests
{
    // Communication preferences as IPersonApi sends and reads them (the app's CommunicationPreferences).
    [Collection("app")]
    public class PreferencesTests
    {
        private const long PersonId = 700101;
        private readonly AppFixture app;

        public PreferencesTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task MarketingTopicTurnedOffReadsBackOffWhileEssentialInformationStaysOn()
        {
            using var member = new Member(app.Server);
            var preferences = await member.SendAsync<CommunicationPreferences>(HttpMethod.Get, $"/api/person/{PersonId}/commPrefs");
            var topic = preferences.MarketingTopics.First(t => t.OptIn);
            topic.OptIn = false;
            preferences.EssentialInformation.ForEach(t => t.OptIn = false);

            await member.SendAsync<CommunicationPreferences>(HttpMethod.Post, $"/api/person/{PersonId}/commPrefs", preferences);
            var read = await member.SendAsync<CommunicationPreferences>(HttpMethod.Get, $"/api/person/{PersonId}/commPrefs");

            Assert.False(read.MarketingTopics.Single(t => t.TopicId == topic.TopicId).OptIn);
            Assert.All(read.EssentialInformation, t => Assert.True(t.OptIn));
        }
    }
}

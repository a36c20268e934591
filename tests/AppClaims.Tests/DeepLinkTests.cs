using System.Linq;
using Xunit;

namespace AppClaims.Tests
{
    // Links the app's intent filters take (MainActivity: healthmember:, https://app.healthmember.example/...) go to
    // UrlClickHandler, which opens nothing until the app is ready for links (see the README's stops); a link in
    // another scheme is not the app's.
    [Collection("app")]
    public class DeepLinkTests
    {
        private readonly AppFixture app;

        public DeepLinkTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public void AppLinkIsTakenByTheAppAndLeavesTheScreenAsItWas()
        {
            app.Run("start route=popup", "wait");
            var before = Fragments(app.Run("screen"));

            var opened = app.Run("open https://app.healthmember.example/app/?goto=claims", "open healthmember://p/claims?site=https://www.bravavel.com.au", "wait");

            Assert.DoesNotContain("error", opened);
            Assert.Equal(before, Fragments(app.Run("screen")));
            Assert.Contains("error: no activity handles", app.Run("open garvarel://p/claims"));
        }

        private static string Fragments(string screen) => string.Join("\n", screen.Split('\n').Where(l => l.TrimStart().StartsWith("fragment:") || l.StartsWith("activity:")));
    }
}

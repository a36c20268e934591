/*
 * Drives the running app through AppFixture's commands to sign in, open view cover and read its
 * screen dump, then fetches the product sheet the app opened. Builds a MembershipService from
 * fakes to check the cover type with nothing loaded, and calls the identity API and the server's
 * sso route directly. Every test shares the fixture of the "app" collection, and the constructor
 * resets it before each one.
 */
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using App.Claims;
using CommunityToolkit.Mvvm.Messaging;
using Refit;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // View cover (route view-cover) after sign-in: the member's cover from the membership snapshot, and each product's
    // sheet handed out through IPdfViewer; manage cover's single sign-on token through the app's IIdentityManagementApi.
    [Collection("app")]
    public class CoverTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// xUnit makes a new instance for each test, so the reset runs before every test; the tuple
        /// form stores the fixture and then calls Reset on it.
        /// </summary>
        public CoverTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public async Task ViewCoverShowsTheMembersCoverItsDatesAndEachProductsSheet()
        {
            app.SignIn();
            app.Run("start route=view-cover", "wait");

            string screen = null;
            // Polls the screen until the cover label shows or 30 seconds pass; the last dump is
            // the failure message, and the label checks below read that same dump.
            Assert.True(SpinWait.SpinUntil(() => (screen = app.Run("wait", "screen")).Contains("cover_label TextView \"Gold Hospital and Extras\""), TimeSpan.FromSeconds(30)), screen);
            Assert.Contains("premium_label TextView \"$451.05\"", screen);
            // Each date in view cover's Medium style (DateFormatter2's "dd MMM yy").
            Assert.All(new[] { "member_since_label", "cover_until_label", "last_payment_label" }, label => Assert.Matches(label + @" TextView ""\d\d \w{3} \d\d""", screen));

            // The hospital section hands out the hospital product's sheet, the extras section the extras product's; each
            // opens in the device's browser, which back closes.
            var hospital = Regex.Match(app.Run("tap hospital_cover_layout", "wait", "back", "wait"), @"http://\S+/sheet\.pdf").Value;
            // The hospital run ends with back, so its browser is closed before extras is tapped;
            // each regex takes the first sheet URL its run printed.
            var extras = Regex.Match(app.Run("tap extras_cover_layout", "wait"), @"http://\S+/sheet\.pdf").Value;
            Assert.EndsWith("/products/H100/sheet.pdf", hospital);
            Assert.EndsWith("/products/A200/sheet.pdf", extras);

            // Fetches the hospital URL itself to check that the server serves a PDF whose content
            // holds the product's title as a text-show operator.
            using var response = await new HttpClient().GetAsync(hospital);
            Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
            Assert.Contains("(Gold Hospital: Gold hospital cover) Tj", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task CoverTypeWithNoMembershipLoadedIsTheUnknownType()
        {
            var session = new MembershipService(new(Fake.Of<IMembershipApi>()), new(Fake.Of<IClaimApi>()), new(Fake.Of<ICacheService2>()), new(Fake.Of<IPolicyService>()),
                new(Fake.Of<IConfigurationService>()), new(Fake.Of<IProductsApi>()), new(Fake.Of<IDateFormatter>()), new(Fake.Of<IExceptionLogger>()), new(new StrongReferenceMessenger()));
            // Clearing first leaves the session holding no membership, so the cover type comes
            // from that empty state.
            await session.ClearAsync();

            Assert.Equal(CoverType.Unknown, await session.GetCoverTypeAsync());
        }

        [Fact]
        public async Task SingleSignOnTokenIsForTheMembersOwnMembershipAndSignsInOnce()
        {
            var api = ServerApi.For<IIdentityManagementApi>(app);

            var token = await api.GetWebSsoTokenAsync(new MembershipIdentity { MembershipNumber = MemoryStore.TestMembershipNumber, Suffix = MemoryStore.TestSuffix }, CancellationToken.None);
            // Same membership number but suffix 9: Refit raises ApiException, whose status is
            // checked below as 403.
            var other = await Assert.ThrowsAsync<ApiException>(() => api.GetWebSsoTokenAsync(new MembershipIdentity { MembershipNumber = MemoryStore.TestMembershipNumber, Suffix = 9 }, CancellationToken.None));

            var web = new HttpClient { BaseAddress = new Uri(app.Server.BaseUrl) };
            // The token is spent twice on the same route: the first sign-in succeeds and the
            // second gets 401, so a token signs in once.
            var first = await web.GetAsync("/sso?token=" + Uri.EscapeDataString(token) + "&ReturnUrl=cover/order-member-card");
            var again = await web.GetAsync("/sso?token=" + Uri.EscapeDataString(token) + "&ReturnUrl=cover/order-member-card");

            Assert.Equal(System.Net.HttpStatusCode.Forbidden, other.StatusCode);
            Assert.Contains("Signed in as Alex Sample (membership 40012345): cover/order-member-card", await first.Content.ReadAsStringAsync());
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, again.StatusCode);
        }
    }
}

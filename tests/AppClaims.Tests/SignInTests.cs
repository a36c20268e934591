using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using CommunityToolkit.Mvvm.Messaging;
using IdentityModel.OidcClient.Browser;
using Stubs.Server;
using Stubs.Server.SignIn;
using Xunit;

namespace AppClaims.Tests
{
    // Sign-in as the onboarding screen starts it: SessionManager → OidcLoginService (ContainerBootstrap's handler
    // chain) → BrowserActivity showing the server's form → tokens stored → memberships and session from the server.
    [Collection("app")]
    public class SignInTests
    {
        private readonly AppFixture app;

        public SignInTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task WrongPasswordIsRefusedThenTheRightOneOpensTheMembersSession()
        {
            app.SignIn();

            Assert.Contains("The login details are not correct.", app.WrongPasswordScreen);
            Assert.Equal(0, app.SessionsAfterWrongPassword);

            // The sign-in goes on to load the membership, where it waits (see the README's hidden strings): the
            // session on the server, the policy the app stored and the snapshot naming the member are what it has done by then.
            var account = app.Server.Store.FindAccount(MemoryStore.TestUsername, MemoryStore.TestPassword);
            var policy = await ContainerBootstrap.Container.Resolve<IPolicyService>().GetCurrentPolicyAsync();
            // A request that runs while sign-in makes its session may make its own for the same membership.
            Assert.NotEmpty(app.Server.Store.Sessions.Values);
            Assert.All(app.Server.Store.Sessions.Values, session => Assert.Equal(account.MembershipNumber, session.MembershipNumber));
            Assert.Equal(account.MembershipNumber, policy.MembershipNumber);
            Assert.Equal("Alex", ContainerBootstrap.Container.Resolve<IMembershipSession>().GreetingName);
        }

        [Fact]
        public void UnderAgeTermsLinkOpensItsPageWhenPushRegistrationFails()
        {
            // The under-age screen's push registration fails as with no network; the pages it opens are recorded.
            var opened = new ConcurrentQueue<Uri>();
            var policy = ContainerBootstrap.Container.Resolve<UnderAgePolicyViewModel>(
                TypedParameter.From(new Lazy<IPushNotificationRegistration>(() => Fake.Of<IPushNotificationRegistration>((_, _) => throw new HttpRequestException("offline")))),
                TypedParameter.From(new Lazy<IDeviceService>(() => Fake.Of<IDeviceService>((name, args) => { if (name == nameof(IDeviceService.ShowWebPage)) opened.Enqueue((Uri)args[0]); }))));
            policy.TermsAndConditionsCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => !opened.IsEmpty, TimeSpan.FromSeconds(30)));
            Assert.NotNull(opened.Single());
        }

        [Fact]
        public async Task SignInPageErrorAndTimeoutReachTheLoginAsTheirErrorCode()
        {
            app.Reset();
            var container = ContainerBootstrap.Container;
            using var browser = new OidcBrowser(container.Resolve<Lazy<IMainThreadDispatcher>>(), container.Resolve<Lazy<IAnalyticsService>>(), container.Resolve<Lazy<IMessenger>>());
            var redirect = OidcLoginService.BuildRedirectUri();

            // The sign-in server sends the member back with an error: the result holds its code, which the login service
            // matches (e.g. blocked_access), not the whole address.
            var authorize = app.Server.BaseUrl + SignInRoutes.AuthorizePath + "?client_id=app&response_type=token&redirect_uri=" + Uri.EscapeDataString(redirect);
            var refused = browser.InvokeAsync(new BrowserOptions(authorize, redirect) { Timeout = AppFixture.Patience });
            app.Run("wait");
            var result = await refused.WaitAsync(AppFixture.Patience);
            Assert.Equal((BrowserResultType.UnknownError, "unsupported_response_type"), (result.ResultType, result.Error));

            // The page is left open past the browser's timeout: the result is a timeout.
            var waited = browser.InvokeAsync(new BrowserOptions(app.Server.BaseUrl + "/connected-care/domestic-gp", redirect) { Timeout = TimeSpan.FromSeconds(2) });
            app.Run("wait");
            Assert.Equal(BrowserResultType.Timeout, (await waited.WaitAsync(AppFixture.Patience)).ResultType);
            app.Run("wait");
        }
    }
}

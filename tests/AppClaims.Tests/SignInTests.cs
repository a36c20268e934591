using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Stubs.Server;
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
    }
}

using System;
using System.Linq;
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
            var login = Task.Run(ContainerBootstrap.Container.Resolve<ISessionService>().LoginAsync);
            app.Run("wait", "type username " + MemoryStore.TestUsername, "type password wrong", "tap submit", "wait");

            Assert.Contains("The login details are not correct.", app.Run("screen"));
            Assert.Empty(app.Server.Store.Sessions);

            app.Run("type password " + MemoryStore.TestPassword, "tap submit", "wait");

            // The sign-in goes on to load the membership, where it waits (see the README's hidden strings): the
            // session on the server and the policy the app stored are what it has done by then.
            var account = app.Server.Store.FindAccount(MemoryStore.TestUsername, MemoryStore.TestPassword);
            Assert.True(SpinWait.SpinUntil(() => app.Server.Store.Sessions.Any(), TimeSpan.FromSeconds(30)));
            var policy = await ContainerBootstrap.Container.Resolve<IPolicyService>().GetCurrentPolicyAsync();
            Assert.Equal(account.MembershipNumber, app.Server.Store.Sessions.Values.Single().MembershipNumber);
            Assert.Equal(account.MembershipNumber, policy.MembershipNumber);
        }
    }
}

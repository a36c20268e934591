using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Xunit;

namespace AppClaims.Tests
{
    // The start path as the device runs it: the manifest's application builds ContainerBootstrap's container and the
    // launcher activity asks StartupRouter where to go.
    [Collection("app")]
    public class StartupTests
    {
        private readonly AppFixture app;

        public StartupTests(AppFixture app) => this.app = app;

        [Fact]
        public void NewInstallIsSentToOnboarding()
        {
            // Asked by the fixture right after the device started the app: a new install goes to onboarding, with
            // first-time onboarding still to do.
            var destination = app.FirstDestination;

            Assert.Equal((StringTable3.Get(39244), (object)true), (destination.Name, destination.Value));
        }
    }
}

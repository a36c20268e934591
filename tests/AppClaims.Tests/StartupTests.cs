using System.IO;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Xunit;

namespace AppClaims.Tests
{
    // The start path as the device runs it: the manifest's application builds ContainerBootstrap's container and the
    // launcher activity asks StartupRouter where to go.
    public class StartupTests
    {
        [Fact]
        public async Task NewInstallIsSentToOnboarding()
        {
            Device.Program.Start(new[] { "--data", Directory.CreateTempSubdirectory("app-claims-").FullName });
            var router = ContainerBootstrap.Container.Resolve<IStartupDestinationProvider>();

            // The launcher activity asked first (the first-run route); asked again, a new install still goes to
            // onboarding, with first-time onboarding still to do.
            var destination = await router.GetStartupDestinationAsync();

            Assert.Equal((StringTable3.jvjmajyosmhh(39244), (object)true), (destination.Name, destination.Value));
        }
    }
}

using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // Extras (routes members, service-detail, benefits): each person's entitlements and the limits metadata through the
    // app's IClaimApi and models, as ExtrasUsageService asks for them.
    [Collection("app")]
    public class ExtrasTests
    {
        private readonly AppFixture app;

        public ExtrasTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task EachPersonsLimitsShowWhatIsUsedAndWhatRemains()
        {
            var api = ServerApi.For<IClaimApi>(app);

            var alex = await api.GetEntitlementsAsync(MemoryStore.TestMembershipNumber, 1, CancellationToken.None);
            var riley = await api.GetEntitlementsAsync(MemoryStore.TestMembershipNumber, 3, CancellationToken.None);
            var metadata = await api.GetLimitsMetadataAsync(CancellationToken.None);

            App.Claims.ClaimLimit Limit(App.Claims.ServiceBenefits benefits, string code) =>
                benefits.Services.SelectMany(g => g.Services).Single(s => s.Code == code).Periods.Single().Limits.Single();

            Assert.Equal(new[] { "Dental", "Optical", "Physiotherapy" }, alex.Services.Select(g => g.Name));
            Assert.Equal(ServiceType.Servicegroup, alex.Services[0].ServiceType);
            Assert.Equal(659.50m, Limit(alex, "DEN-GEN").AmountRemaining);
            Assert.Equal(815m, Limit(riley, "DEN-GEN").AmountRemaining);

            // A combined limit is shared: what anyone on the membership used comes off everyone's.
            Assert.Equal(ExtrasLimitType.Combined, Limit(alex, "PHY-TRT").Type);
            Assert.Equal(490m, Limit(alex, "PHY-TRT").AmountRemaining);
            Assert.Equal(490m, Limit(riley, "PHY-TRT").AmountRemaining);
            Assert.Contains(metadata, m => m.Codes == null);
        }

        [Fact]
        public async Task ExtrasListHoldsEachGroupWithItsServices()
        {
            // The extras screen flattens the entitlements as ExtrasViewModel.AddServices does; a service has no
            // services of its own.
            var alex = await ServerApi.For<IClaimApi>(app).GetEntitlementsAsync(MemoryStore.TestMembershipNumber, 1, CancellationToken.None);
            var items = new System.Collections.Generic.List<App.Claims.BenefitViewModel>();
            foreach (var group in alex.Services)
            {
                new App.Claims.ServiceItemBuilder().CollectItems(group, items, null, true);
            }

            Assert.Equal(new[] { "Dental", "Optical", "Physiotherapy" }, items.Select(i => i.ExtrasTitle));
            Assert.Equal(new[] { "General dental", "Major dental" }, items[0].Items.Select(i => i.ExtrasTitle));
        }
    }
}

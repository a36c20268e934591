namespace App.Claims
{
    using System.Threading.Tasks;
    using Autofac;

    /// <summary>
    /// Members the other version's callers read from <see cref="MembershipService"/>, written from
    /// the other version's membership service (MembershipService2) on the running service's data.
    /// </summary>
    internal static class MembershipServiceForms
    {
        /// <summary>
        /// Whether the member may use the chemist delivery: membership data loaded, then the remote
        /// feature flag the other version reads for it.
        /// </summary>
        public static async Task<bool> IsInEPharmacyCohortAsync(this MembershipService membershipService)
        {
            await membershipService.IsReadyAsync();
            return await ScopeProvider.Default.Resolve<IRemoteConfiguration>().IsFeatureOnAsync(CardFeature.Flag4096, false);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // Policies: access verification through the app's IIdentityManagementApi (the member answers the verification
    // page as the web view would show it), then the policy service (AccessVerificationFlow) lists and switches to it.
    [Collection("app")]
    public class PolicyTests
    {
        private readonly AppFixture app;

        public PolicyTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task PolicyLinkedThroughAccessVerificationIsListedAndBecomesTheCurrentOne()
        {
            app.SignIn();
            var identity = ContainerBootstrap.Container.Resolve<IIdentityManagementApi>();
            var policies = ContainerBootstrap.Container.Resolve<IPolicyService>();
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            var original = await policies.GetCurrentPolicyAsync(timeout.Token);
            try
            {
                var session = await identity.InitiateAccessVerificationAsync("healthmember://app/verification", timeout.Token);
                using (var page = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    await page.PostAsync(session.AccessVerificationURL, new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["membershipNumber"] = MemoryStore.LinkableMembershipNumber.ToString(),
                        ["dateOfBirth"] = "1984-03-12",
                    }));
                }

                Assert.Equal(AccessVerificationStatus.Completed, await identity.CompleteAccessVerificationAsync(session.SessionId, timeout.Token));
                var linked = (await policies.GetAllLinkedPoliciesAsync(true, timeout.Token)).Single(p => p.MembershipNumber == MemoryStore.LinkableMembershipNumber);

                await policies.SetCurrentPolicyAsync(linked);
                Assert.Equal(MemoryStore.LinkableMembershipNumber, (await policies.GetCurrentPolicyAsync(timeout.Token)).MembershipNumber);
            }
            finally
            {
                await policies.SetCurrentPolicyAsync(original);
                Unlink(app.Server.Store);
            }
        }

        // The server as it was: the policy linkable again, no session on it.
        private static void Unlink(MemoryStore store)
        {
            lock (store)
            {
                if (store.Memberships.Remove(MemoryStore.LinkableMembershipNumber, out var membership))
                {
                    store.Accounts.RemoveAll(a => a.MembershipNumber == MemoryStore.LinkableMembershipNumber);
                    store.LinkablePolicies.Add(new LinkablePolicy { Membership = membership, PersonId = membership.LoggedInPersonId.Value, DateOfBirth = new DateTime(1984, 3, 12) });
                }

                foreach (var id in store.Sessions.Values.Where(s => s.MembershipNumber == MemoryStore.LinkableMembershipNumber).Select(s => s.Id).ToList())
                {
                    store.Sessions.Remove(id);
                }
            }
        }
    }
}

/*
 * Tests policy switching and linking against the in-memory server. Two tests sign in, switch the
 * current policy through IPolicyService, and switch back in finally. The linking test acts as an
 * unlinked account through IIdentityManagementApi and posts the verification form itself; Unlink
 * then puts the store back. Each change these tests make to the shared MemoryStore is made under a
 * lock on the store.
 */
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
    // Policies: the policy service (AccessVerificationFlow) lists the member's two policies and switches to the second;
    // an account that holds none gets no memberships (so SessionManager starts access verification), and its member
    // answers the verification page as the web view would show it, through the app's IIdentityManagementApi. The switch
    // changes the member's session: these run last.
    [Collection("app, session changing")]
    public class PolicyTests
    {
        private readonly AppFixture app;

        /// <summary>
        /// No Reset here; each test restores what it changed in its own finally.
        /// </summary>
        public PolicyTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task MembersSecondPolicyIsListedAndBecomesTheCurrentOne()
        {
            app.SignIn();
            var policies = ContainerBootstrap.Container.Resolve<IPolicyService>();
            // One 60-second token bounds the policy service calls that take it.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            // The current policy is kept first so finally can switch back to it.
            var original = await policies.GetCurrentPolicyAsync(timeout.Token);
            try
            {
                // Single fails if the second membership is missing from the linked list or listed
                // twice.
                var second = (await policies.GetAllLinkedPoliciesAsync(true, timeout.Token)).Single(p => p.MembershipNumber == MemoryStore.SecondMembershipNumber);

                await policies.SetCurrentPolicyAsync(second);
                Assert.Equal(MemoryStore.SecondMembershipNumber, (await policies.GetCurrentPolicyAsync(timeout.Token)).MembershipNumber);
                // Switching makes a server session for the second membership.
                Assert.Contains(app.Server.Store.Sessions.Values, s => s.MembershipNumber == MemoryStore.SecondMembershipNumber);
            }
            finally
            {
                await policies.SetCurrentPolicyAsync(original);
                // Sessions for the second membership are removed under the store's lock. ToList
                // copies the ids first, since removing entries while enumerating the dictionary's
                // values would throw.
                lock (app.Server.Store)
                {
                    foreach (var id in app.Server.Store.Sessions.Values.Where(s => s.MembershipNumber == MemoryStore.SecondMembershipNumber).Select(s => s.Id).ToList())
                    {
                        app.Server.Store.Sessions.Remove(id);
                    }
                }
            }
        }

        [Fact]
        public async Task AccountWithNoPolicyLinksTheOneItsMemberProvesOnTheVerificationPage()
        {
            // ServerApi is given the unlinked account found by username and password, so its calls
            // are made as that account.
            var identity = ServerApi.For<IIdentityManagementApi>(app, app.Server.Store.FindAccount(MemoryStore.UnlinkedUsername, MemoryStore.UnlinkedPassword));
            try
            {
                // An account that holds no policy gets null, not an empty list.
                Assert.Null(await identity.GetMembershipsAsync(default));

                var session = await identity.InitiateAccessVerificationAsync("healthmember://app/verification", default);
                // With redirects off, the post ends at the page's own reply instead of going on to
                // a redirect target such as the app's return address.
                using (var page = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    // The form carries the membership number and a date of birth, the same date
                    // Unlink puts back on the linkable policy.
                    await page.PostAsync(session.AccessVerificationURL, new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        ["membershipNumber"] = MemoryStore.LinkableMembershipNumber.ToString(),
                        ["dateOfBirth"] = "1991-09-04",
                    }));
                }

                Assert.Equal(AccessVerificationStatus.Completed, await identity.CompleteAccessVerificationAsync(session.SessionId, default));
                // After completion the account holds exactly the one policy it proved.
                Assert.Equal(MemoryStore.LinkableMembershipNumber, (await identity.GetMembershipsAsync(default)).Single().MembershipNumber);
            }
            finally
            {
                // Unlink runs even when an assertion fails, so the test can be run again.
                Unlink(app.Server.Store);
            }
        }

        // The server as it was: the policy linkable again, its account holding none.
        private static void Unlink(MemoryStore store)
        {
            lock (store)
            {
                // Remove hands back the membership the link created; when there is none, the store
                // is left as it is.
                if (store.Memberships.Remove(MemoryStore.LinkableMembershipNumber, out var membership))
                {
                    // Every account row linked to that membership goes back to membership 0 and
                    // suffix 0.
                    foreach (var row in store.Accounts.Where(a => a.MembershipNumber == MemoryStore.LinkableMembershipNumber))
                    {
                        (row.MembershipNumber, row.Suffix) = (0, 0);
                    }

                    // The policy returns to the linkable list with its logged-in person and the
                    // posted date of birth.
                    store.LinkablePolicies.Add(new LinkablePolicy { Membership = membership, PersonId = membership.LoggedInPersonId.Value, DateOfBirth = new DateTime(1991, 9, 4) });
                }
            }
        }

        [Fact]
        public async Task CurrentPolicyNoLongerLinkedIsSwitchedAwayFromAtTheNextRefresh()
        {
            app.SignIn();
            var policies = ContainerBootstrap.Container.Resolve<IPolicyService>();
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            var original = await policies.GetCurrentPolicyAsync(timeout.Token);
            var second = (await policies.GetAllLinkedPoliciesAsync(true, timeout.Token)).Single(p => p.MembershipNumber == MemoryStore.SecondMembershipNumber);
            await policies.SetCurrentPolicyAsync(second);
            // The account row linking the test user to the second membership is kept so finally
            // can put it back.
            var link = app.Server.Store.Accounts.Single(a => a.Username == MemoryStore.TestUsername && a.MembershipNumber == MemoryStore.SecondMembershipNumber);
            try
            {
                // The second policy's link ends on the server.
                lock (app.Server.Store)
                {
                    // Removing the row ends the link on the server while the app still has the
                    // second policy as current.
                    app.Server.Store.Accounts.Remove(link);
                }

                // The refresh lets the service see the missing link. The switch back may come
                // later, so the current policy is polled for up to 30 seconds, and a null current
                // policy counts as not yet switched.
                await policies.GetAllLinkedPoliciesAsync(true, timeout.Token);

                Assert.True(SpinWait.SpinUntil(() => policies.GetCurrentPolicyAsync(timeout.Token).Result?.MembershipNumber == original.MembershipNumber, TimeSpan.FromSeconds(30)));
            }
            finally
            {
                // The link comes back; the second policy's session stays on the server, as the app keeps it.
                lock (app.Server.Store)
                {
                    // The Contains check keeps the row from being added twice when the removal
                    // never ran.
                    if (!app.Server.Store.Accounts.Contains(link))
                    {
                        app.Server.Store.Accounts.Add(link);
                    }
                }

                // The refresh runs after the row is restored, so the service sees the link again
                // before switching back to the original policy.
                await policies.GetAllLinkedPoliciesAsync(true, CancellationToken.None);
                await policies.SetCurrentPolicyAsync(original);
            }
        }
    }
}

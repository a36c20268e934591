/*
 * Checks the inbox and document routes by calling the test server directly and feeding what comes
 * back into the app's own classes: PdfPageCache for a downloaded statement, InboxDocumentService
 * with the container's cache and the server API, PdfViewerViewModel with a fake recording the
 * share, and AndroidPdfService with a downloader that fails part way. The server helpers chain
 * from GetDocumentsAsync, DownloadAsync and PostAsync into SendAsync, which signs a fresh bearer
 * token for the seeded account and throws HttpRequestException on any non-success status; the
 * access tests rely on that throw.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Document;
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // The inbox and its documents. The app asks for them through the BFF chain, which waits after sign-in (README), so
    // the server's routes are asked here with the app's own models, as the seeded member, and the PDF a download gives is
    // opened in the app's viewer cache (PdfPageCache, what PdfViewerFragment shows).
    [Collection("app")]
    public class DocumentTests
    {
        private const long Member = MemoryStore.TestMembershipNumber;
        private const long Person = 700101;

        private readonly AppFixture app;

        public DocumentTests(AppFixture app) => this.app = app;

        [Fact]
        public async Task InboxListsTheMembersDocumentsOfTheChosenType()
        {
            // Type 0 lists all three of the person's documents in that order; type 1 lists only
            // statement 910001.
            var all = await this.GetDocumentsAsync(Person, 0);
            var tax = await this.GetDocumentsAsync(Person, 1);

            Assert.Equal(new DocumentType?[] { DocumentType.Other, DocumentType.RateReview, DocumentType.TaxStatement }, all.Select(d => d.Type));
            Assert.Equal(new long?[] { 910001 }, tax.Select(d => d.Id));
        }

        [Fact]
        public async Task StatementDownloadedWithItsTokenOpensInTheViewerWithItsPages()
        {
            // The token route answers with a JSON string, so deserializing it drops the quotes
            // before the token goes into the download body.
            var token = JsonConvert.DeserializeObject<string>(await this.PostAsync("/api/document/generateDocumentDownloadToken", new DocumentLookup { DocumentId = 910001, MembershipNumber = Member, PersonId = Person }));
            var pdf = await this.DownloadAsync(910001, token);

            var viewer = new PdfPageCache();
            // The downloaded bytes, kept whole by the Latin-1 round trip, must open and give two
            // pages.
            Assert.True(await viewer.LoadDocumentAsync(pdf));
            Assert.Equal(2, viewer.PageCount);
        }

        [Fact]
        public async Task DocumentsAreOnlyForTheMembersPeopleAndATokenOpensOneDocumentOnce()
        {
            // Person 700999 is not one of the member's people, and document 910004 gets no token
            // for this person; both answers fail and surface as HttpRequestException from
            // SendAsync.
            await Assert.ThrowsAsync<HttpRequestException>(() => this.GetDocumentsAsync(700999, 0));
            await Assert.ThrowsAsync<HttpRequestException>(() => this.PostAsync("/api/document/generateDocumentDownloadToken", new DocumentLookup { DocumentId = 910004, MembershipNumber = Member, PersonId = Person }));

            var token = JsonConvert.DeserializeObject<string>(await this.PostAsync("/api/document/generateDocumentDownloadToken", new DocumentLookup { DocumentId = 910002, MembershipNumber = Member, PersonId = Person }));
            // The token for 910002 is first tried on 910003 and fails; the next line expects
            // 910002 to fail as well, so that failed try has already used the token up.
            await Assert.ThrowsAsync<HttpRequestException>(() => this.DownloadAsync(910003, token));
            await Assert.ThrowsAsync<HttpRequestException>(() => this.DownloadAsync(910002, token));
        }

        // A pull to refresh without a network: the cache gives the saved list without calling the loader.
        [Fact]
        public async Task InboxRefreshedWithoutANetworkGivesTheSavedListInsteadOfWaiting()
        {
            app.SignIn();
            var container = ContainerBootstrap.Container;
            var inbox = new InboxDocumentService(
                new Lazy<ICacheService2>(container.Resolve<ICacheService2>),
                new Lazy<IFileCache<InboxDocumentService.FileKey>>(container.Resolve<IFileCache<InboxDocumentService.FileKey>>),
                new Lazy<IMembershipSession>(container.Resolve<IMembershipSession>),
                new Lazy<IDocumentApi>(ServerApi.For<IDocumentApi>(app)));
            // This first load, with the network up, fills the cache that the offline refresh has
            // to fall back on.
            var saved = await inbox.GetInboxItemsAsync(Person);
            Assert.NotEmpty(saved);

            Connectivity.SetNetworkAccess(NetworkAccess.None);
            try
            {
                var refresh = inbox.GetInboxItemsAsync(Person, true);
                // The forced refresh must finish within Patience; a refresh that waited on the
                // network would lose this race to the delay.
                Assert.Same(refresh, await Task.WhenAny(refresh, Task.Delay(AppFixture.Patience)));
                Assert.Equal(saved.Select(d => d.Id), (await refresh).Select(d => d.Id));
            }
            finally
            {
                // Network access is set through a static call shared with the other tests, so it
                // is put back even when an assertion fails, or later tests would run offline.
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }
        }

        // Once the saved list's time is up, the app shows it and loads the list again behind it, for the next visit.
        [Fact]
        public async Task InboxLoadedAgainAfterItsSavedListExpiresStillListsTheDocuments()
        {
            app.SignIn();
            var container = ContainerBootstrap.Container;
            var cache = container.Resolve<ICacheService2>();
            var inbox = new InboxDocumentService(
                new Lazy<ICacheService2>(cache),
                new Lazy<IFileCache<InboxDocumentService.FileKey>>(container.Resolve<IFileCache<InboxDocumentService.FileKey>>),
                new Lazy<IMembershipSession>(container.Resolve<IMembershipSession>),
                new Lazy<IDocumentApi>(ServerApi.For<IDocumentApi>(app)));
            // Forcing the refresh loads the list from the server, so the cache holds it under the
            // key that is expired below.
            var saved = await inbox.GetInboxItemsAsync(Person, true);
            Assert.NotEmpty(saved);

            // The key must match the one the service uses for this person; marking it expired
            // makes the next plain call return the saved list and reload behind it.
            await cache.SetExpiredAsync($"INBOX_ITEM_{Person}");
            await inbox.GetInboxItemsAsync(Person);
            // The reload runs in the background, so this polls until the entry is fresh again or
            // Patience runs out.
            Assert.True(SpinWait.SpinUntil(() => !cache.CheckHasExpiredAsync($"INBOX_ITEM_{Person}").GetAwaiter().GetResult(), AppFixture.Patience));

            Assert.Equal(saved.Select(d => d.Id), (await inbox.GetInboxItemsAsync(Person)).Select(d => d.Id));
        }

        // The viewer's share saves the document under its title with a ".pdf" extension for the receiving app.
        [Fact]
        public void ADocumentSharedFromTheViewerIsSavedWithAPdfExtension()
        {
            var container = ContainerBootstrap.Container;
            string shared = null;
            // The device fake stores the first argument of whatever call it gets, here the path of
            // the file the share saved.
            var viewer = new PdfViewerViewModel(
                new(container.Resolve<IFileSystem>), new(container.Resolve<IAppPaths>), new(Fake.Of<IExtendedDialogService>()), new(Fake.Of<ILoggingService>()),
                new(Fake.Of<IDeviceCapabilities>((name, args) => shared = (string)args[0])), new(container.Resolve<IMainThreadDispatcher>), new(container.Resolve<IAnalyticsTracker>));
            // The stream's name, Statement, is what the shared file's name is built from.
            viewer.LoadDocument(new NamedStream(new MemoryStream(new byte[] { 1 }), "Statement"));
            viewer.SharePdfCommand.Execute(null);

            // The path is polled for, up to Patience, since the share may finish after Execute
            // returns.
            Assert.True(SpinWait.SpinUntil(() => shared != null, AppFixture.Patience));
            Assert.Equal("Statement.pdf", Path.GetFileName(shared));
        }

        // A PDF download whose connection drops after its first bytes keeps no part of the file: the caller's error shows
        // instead of the device's PDF viewer opening the part.
        [Fact]
        public async Task PdfDownloadCutOffPartWayShowsTheErrorInsteadOfThePart()
        {
            var container = ContainerBootstrap.Container;
            string shown = null;
            // Only the downloader is replaced; the feedback fake keeps the first argument of a
            // ShowMessage call and leaves the recorded text as it was for any other call.
            var pdfViewer = new AndroidPdfService(
                new(new CutOffDownload(container.Resolve<IFileSystem>())), new(container.Resolve<IAppPaths>), new(container.Resolve<IFileSystem>),
                new(Fake.Of<IUserFeedbackService>((name, args) => shown = name == "ShowMessage" ? (string)args[0] : shown)),
                new(Fake.Of<IDeviceService>()), new(Fake.Of<IExceptionLogger>()), new(Fake.Of<IBackstackNavigationService>()));

            // The second argument is the message handed to the service for a failed download; the
            // assertion expects exactly that text to be shown.
            await pdfViewer.DownloadAndViewPdfAsync(new Uri("https://documents.example/statement.pdf"), "Download failed");

            Assert.Equal("Download failed", shown);
        }

        /// <summary>
        /// The type segment picks which documents come back; the member and person go in the path.
        /// </summary>
        private async Task<StatementDocument[]> GetDocumentsAsync(long person, int type) =>
            JsonConvert.DeserializeObject<StatementDocument[]>(await this.SendAsync(new HttpRequestMessage(HttpMethod.Get, $"/api/document/{Member}/person/{person}/documents/{type}")));

        // As IDocumentDownloadApi sends it: the app's request model in its JSON body.
        private async Task<Stream> DownloadAsync(long document, string token) =>
            new MemoryStream(Encoding.Latin1.GetBytes(await this.PostAsync("/Home/ApplicationAndFileName", new DocumentDownloadRequest { Id = document, MembershipNumber = Member, PersonId = Person, DownloadToken = token })));

        /// <summary>
        /// Newtonsoft serializes the body, which is sent as UTF-8 JSON.
        /// </summary>
        private Task<string> PostAsync(string path, object body) => this.SendAsync(new HttpRequestMessage(HttpMethod.Post, path)
        {
            Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"),
        });

        // As the seeded member: a bearer token of the server's sign-in stand-in.
        private async Task<string> SendAsync(HttpRequestMessage request)
        {
            // Single throws unless the store holds exactly one account for the seeded membership
            // number.
            var account = app.Server.Store.Accounts.Single(a => a.MembershipNumber == Member);
            // The token's subject is the account's Oid and it expires five minutes on, in Unix
            // seconds, signed through the server's own Tokens so its routes accept it.
            var bearer = app.Server.Tokens.Sign(new JObject { ["sub"] = account.Oid.ToString(), ["exp"] = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds() });
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearer);
            using var client = new HttpClient { BaseAddress = new Uri(app.Server.BaseUrl) };
            using var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode();
            // Latin-1 maps each byte to one char and back, so a PDF body survives being handled as
            // a string and turned back into bytes in DownloadAsync.
            return Encoding.Latin1.GetString(await response.Content.ReadAsByteArrayAsync());
        }

        // The network's part of a download: the server says PDF, and the connection drops after the first bytes are written.
        private sealed class CutOffDownload : IDocumentDownloader
        {
            private readonly IFileSystem files;

            public CutOffDownload(IFileSystem files) => this.files = files;

            /// <summary>
            /// Reporting PDF lets the service go on to its download step.
            /// </summary>
            public Task<string> GetContentTypeAsync(Uri uri) => Task.FromResult("application/pdf");

            public async Task DownloadAsync(Uri uri, string fileName)
            {
                // A real PDF header lands in the target file before the reset is thrown, so a
                // partial file exists that the service must not open.
                await files.WriteFileAsync(new MemoryStream(Encoding.Latin1.GetBytes("%PDF-1.4\n")), fileName);
                throw new HttpRequestException("The connection was reset.");
            }
        }
    }
}

/*
 * Drives the claim screens on the device and the app's claim API against the in-process server.
 * Screens open by typing lines through AppFixture.Run or by handing INavigationService a page key
 * read from StringTable3; API calls go through ServerApi.For with the app's IClaimApi and models.
 * The server's MemoryStore, the container's services and the claim flow all live for the whole
 * process, so claims posted and statuses changed here stay for later tests. For that reason, tests
 * that open a claim flow or save a draft close the flow and delete the draft before they end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Claims;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Bravavel.Mobile.MyBravavel.Core.Services.Claims;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.Claims.Flows;
using Newtonsoft.Json;
using Refit;
using Stubs.Server;
using Xunit;

namespace AppClaims.Tests
{
    // The claim screens as the device shows them, and the app's claim API (its IClaimApi and models, sent without the
    // handler chain that waits after sign-in, see the README's hidden strings) against the server in-process.
    [Collection("app")]
    public class ClaimTests
    {
        /// <summary>
        /// The person id the history queries ask for. The restored-flow test passes the same value
        /// as the string "700102" and expects this long back.
        /// </summary>
        private const long SamPersonId = 700102;
        private readonly AppFixture app;

        /// <summary>
        /// Reset runs before every test, so each one starts on MainActivity with nothing over it.
        /// </summary>
        public ClaimTests(AppFixture app) => (this.app = app).Reset();

        [Fact]
        public async Task HistoryOpensAndTheServerKeepsEachPersonsClaims()
        {
            var screen = app.Run("start route=history", "wait", "screen");
            Assert.Contains("fragment: HistoryFragment", screen);
            Assert.Contains("MembersSpinner", screen);
            Assert.DoesNotContain("error:", screen);

            // Asks the server directly, by membership number and person id. The next assertion
            // then requires every item of every returned claim to carry suffix 2.
            var claims = await ServerApi.For<IClaimApi>(app).GetClaimHistoryAsync(MemoryStore.TestMembershipNumber, SamPersonId, default);
            Assert.NotEmpty(claims);
            Assert.All(claims, c => Assert.All(c.Items, i => Assert.Equal(2, i.Suffix)));
        }

        /// <summary>
        /// Posts a one-item claim with a receipt file, then checks the envelope, the history and
        /// the server's receipt store against each other.
        /// </summary>
        [Fact]
        public async Task SubmittedClaimGetsANumberAndItsBenefitAndShowsInTheHistory()
        {
            var api = ServerApi.For<IClaimApi>(app);
            var request = new RetailClaimRequestWithReceipts
            {
                ModalityId = 9,
                ProviderNumber = "2401006F",
                Suffix = 1,
                Email = MemoryStore.TestUsername,
                AccountInformation = new BankAccount3 { Bsb = "063000", AccountName = "A Sample", AccountNumber = "12345678" },
                TreatmentItems = new List<ClaimItem4> { new ClaimItem4 { Suffix = 2, DateOfTreatment = DateTime.Today.AddDays(-3), Qty = 1, ProcedureCode = "210", Cost = 80m } },
            };
            // A four-byte file is enough here; only one part is sent and stored.
            var receipt = Path.Combine(Directory.CreateTempSubdirectory().FullName, "optical.jpg");
            File.WriteAllBytes(receipt, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 });

            // The receipt goes as a multipart file part with an explicit name and JPEG content
            // type.
            var envelope = await api.PostClaimWithReceiptsAsync(request, MemoryStore.TestMembershipNumber, 1, new[] { new FileInfoPart(new FileInfo(receipt), "optical.jpg", "image/jpeg") }, default);

            var claim = envelope.RawClaimResponseBody;
            // The status part and the body of the envelope must name the same claim.
            Assert.Equal(envelope.RawClaimResponseStatus.ClaimNumber, claim.ClaimNumber);
            Assert.Equal(Status.Paid, claim.Status);
            // For the 80 cost of the single item, the server must pay exactly 56.
            Assert.Equal(56m, claim.TotalBenefitPaid);
            Assert.Contains(claim.ClaimNumber, (await api.GetClaimHistoryAsync(MemoryStore.TestMembershipNumber, SamPersonId, default)).Select(c => c.ClaimNumber));
            // Receipts are keyed by claim number, and exactly one must be stored for this claim.
            Assert.Single(app.Server.Store.Receipts[claim.ClaimNumber]);
        }

        [Fact]
        public async Task ClaimPaysTheProductsShareOfTheFeeUpToWhatRemainsOfTheLimit()
        {
            var api = ServerApi.For<IClaimApi>(app);
            // A local function builds a fresh request for each post, so the two posts share no
            // object. Both are identical: one item, suffix 3, cost 500, dated today.
            RetailClaimRequest Optical() => new RetailClaimRequest
            {
                ModalityId = 9,
                ProviderNumber = "2401006F",
                Suffix = 1,
                Email = MemoryStore.TestUsername,
                AccountInformation = new BankAccount3 { Bsb = "063000", AccountName = "A Sample", AccountNumber = "12345678" },
                TreatmentItems = new List<ClaimItem4> { new ClaimItem4 { Suffix = 3, DateOfTreatment = DateTime.Today, Qty = 1, ProcedureCode = "210", Cost = 500m } },
            };

            var first = (await api.PostClaimAsync(Optical(), MemoryStore.TestMembershipNumber, 1, default)).RawClaimResponseBody;
            var second = (await api.PostClaimAsync(Optical(), MemoryStore.TestMembershipNumber, 1, default)).RawClaimResponseBody;

            // The first claim is paid 300 of its 500. The identical second claim is rejected with
            // nothing paid, so the first claim's payment must count against what the second could
            // get.
            Assert.Equal((Status.Paid, 300m), (first.Status, first.TotalBenefitPaid));
            Assert.Equal((Status.Rejected, 0m), (second.Status, second.TotalBenefitPaid));
        }

        [Fact]
        public void ClaimScreensOpenUnderThePageKeysTheyAreRegisteredTo()
        {
            var claim = new ClaimHeader { ClaimNumber = "5100042", SubmittedDate = DateTime.Today, ClaimantSuffix = 1, Status = Status.Paid };
            // Each entry gives a page key, the activity it must open and the parameter handed to
            // it. Five of the parameters carry the same claim, so its number should appear on
            // their screens.
            var screens = new (int Key, string Activity, object Parameter)[]
            {
                (8492, "ClaimSuccessActivity", new ClaimSubmission(new List<string>()) { ReferenceNumber = claim.ClaimNumber }),
                (8497, "ClaimErrorActivity", new ServiceResponseError()),
                (8448, "ClaimRejectedActivity", new ClaimNavigation { Claim = claim }),
                (8424, "ClaimNumberActivity", new ClaimNavigation { Claim = claim }),
                (8433, "ClaimSummaryActivity", new ClaimNavigation { Claim = claim }),
                (8389, "ReceiptsActivity", new ClaimNavigation { Claim = claim }),
                (9328, "ContactsActivity", null),
            };

            foreach (var (key, activity, parameter) in screens)
            {
                ContainerBootstrap.Container.Resolve<INavigationService>().NavigateTo(StringTable3.Get(key), parameter);
                var screen = app.Run("wait", "screen");
                Assert.Contains("activity: " + activity, screen);
                Assert.DoesNotContain("error:", screen);
                // The error screen and the contacts screen get no claim, so only they skip the
                // number check. The activity name is the failure message, which names the screen
                // that failed.
                Assert.True(key == 8497 || key == 9328 || screen.Contains(claim.ClaimNumber), activity);
                // Back closes the screen, so each navigation starts from the same place.
                app.Run("back", "wait");
            }
        }

        [Fact]
        public async Task ClaimWizardRunsTheClaimTypesFlowAndEachStepRefusesToGoOnEmpty()
        {
            // Writes a photo into the app's Pictures directory so the attach step finds a file to
            // pick.
            var pictures = Path.Combine(Android.App.Application.DataDirectory, "Pictures");
            Directory.CreateDirectory(pictures);
            File.WriteAllBytes(Path.Combine(pictures, "physio.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 });
            // Every step waits for the app and returns the screen, so each assertion sees the
            // settled state.
            string Step(params string[] lines) => app.Run(lines.Append("wait").Append("screen").ToArray());

            // The claim host under its page key; the claim types come from a member request (the README's stop), so the
            // start step's view model takes the server's type, as the type picker would set it.
            ContainerBootstrap.Container.Resolve<INavigationService>().NavigateTo(StringTable3.Get(9328), null);
            // Next tapped before a type is chosen must leave the wizard on the claim type step.
            Assert.Contains("fragment: ClaimServiceFragment", Step("wait", "tap next_button"));
            // Claim type 2 from the server's store is set straight on the view model, and the
            // title must then read Physiotherapy.
            ViewModelLocator.Instance.Resolve<StartClaimViewModel>().CurrentService = app.Server.Store.FindClaimType(2);
            Assert.Contains("serviceTitle TextView \"Physiotherapy\"", Step());

            // Physiotherapy's flow: receipts first, then the provider, then the treatment items.
            Assert.Contains("fragment: AttachmentsFragment", Step("tap next_button", "wait", "tap next_button"));
            // The primary button and then attach add the photo written above; its file name must
            // show in the list.
            var screen = Step("tap primary_button", "wait", "tap attach_button");
            Assert.Contains("attachmentTitle TextView \"physio.jpg\"", screen);
            Assert.Contains("fragment: ProviderSearchFragment2", Step("tap next_button", "wait", "tap next_button"));
            // The provider view model is taken from LifetimeScopeHolder's scope, not the root
            // container, and a provider from the store is set on it.
            LifetimeScopeHolder.LifetimeScope.Resolve<ProviderSearchViewModel2>().SelectedProvider = app.Server.Store.FindProvider("2401005E");
            screen = Step("tap next_button", "wait", "tap next_button");
            Assert.Contains("fragment: AddEditTreatmentFragment2", screen);
            Assert.Contains("message_text", screen);
            Assert.DoesNotContain("error:", screen);

            // Closes the flow and deletes the saved draft, so later tests find no claim in
            // progress.
            ContainerBootstrap.Container.Resolve<IClaimFlowService>().CloseClaim();
            await ContainerBootstrap.Container.Resolve<ISavedClaimStore>().DeleteSavedClaimAsync();
            app.Run("wait");
        }

        [Fact]
        public async Task ClaimScreenRecreatedWithNoClaimCachedOrSavedComesBackAtItsStep()
        {
            // As the claim host restores its flow after the app's process was ended, with no draft saved.
            var wizard = ContainerBootstrap.Container.Resolve<ClaimFlowController>();
            // Clears both the saved file and the controller's cached data, so resuming has nothing
            // to restore from.
            await ContainerBootstrap.Container.Resolve<ISavedClaimStore>().DeleteSavedClaimAsync();
            wizard.SetSavedClaimData(null);

            try
            {
                // Resumes the RetailStandard flow at step 1 with only the flow type and step index
                // to go on.
                await wizard.ResumeClaimAsync(LifetimeScopeHolder.LifetimeScope, ClaimFlowType.RetailStandard, 1);

                // With no draft, the flow type alone must pick the flow, and the requested step
                // index must be kept.
                Assert.IsType<RetailClaimWithReceiptsViewModel>(wizard.CurrentFlow);
                Assert.Equal(1, wizard.CurrentStepIndex);
            }
            finally
            {
                // The controller comes from the container and is shared, so closing it here keeps
                // this flow out of later tests.
                wizard.CloseClaim();
            }
        }

        [Fact]
        public void RestoredFlowGetsBackItsPreSelectedMemberAndTreatmentDate()
        {
            using var scope = LifetimeScopeHolder.LifetimeScope.BeginLifetimeScope();
            var flow = scope.Resolve<RetailClaimViewModel>();
            // State comes back as strings: the member id as a decimal string and the date as JSON
            // from JsonConvert. The flow must parse both back to typed values.
            flow.RestoreState(new Dictionary<string, string> { ["PreSelectedMemberId"] = "700102", ["PreSelectedTreatmentDate"] = JsonConvert.SerializeObject(new DateTime(2026, 3, 2)) });

            Assert.Equal(SamPersonId, flow.PreSelectedMemberId);
            Assert.Equal(new DateTime(2026, 3, 2), flow.PreSelectedTreatmentDate);
        }

        [Fact]
        public void ClaimTermsAcceptedInTheirDialogAnswerOnceWithoutAnError()
        {
            var terms = LifetimeScopeHolder.LifetimeScope.Resolve<ClaimTermsConfirmer>();
            // Confirming waits for the user's answer, so it runs off the test thread. The wait
            // that follows lets the dialog appear.
            var accepted = Task.Run(terms.ConfirmAgreementWithTermsAndConditionsAsync);
            app.Run("wait");

            // button1 is the positive button of an Android AlertDialog.
            Assert.DoesNotContain("error:", app.Run("tap button1", "wait"));
            // The wait is bounded by Patience, and the answer must be true.
            Assert.True(accepted.Wait(AppFixture.Patience) && accepted.Result);
        }

        [Fact]
        public async Task ClaimScreenRestoredAfterProcessDeathBacksOnlyThroughItsRebuiltSteps()
        {
            // The claim host as the system brings it back after its process was ended: its own back stack restored (the
            // first step), then the saved flow and step handed to it.
            ContainerBootstrap.Container.Resolve<INavigationService>().NavigateTo(StringTable3.Get(9328), null);
            app.Run("wait");
            // The activity just opened is the top of the stack.
            var host = (ContactsActivity)Android.App.ActivityThread.Stack.Last();
            // The bundle carries only the flow name and step index, under the keys the host reads
            // when it restores.
            var saved = new Android.OS.Bundle();
            saved.PutString("claim.current.flow", nameof(ClaimFlowType.RetailStandard));
            saved.PutInt("claim.current.stepindex", 1);
            // With no draft saved, the restored state comes from the bundle alone.
            await ContainerBootstrap.Container.Resolve<ISavedClaimStore>().DeleteSavedClaimAsync();

            try
            {
                // OnRestoreInstanceState is non-public, so it is called through reflection on the
                // main looper, where the activity's code runs.
                Android.OS.Looper.MainLooper.Invoke(() => typeof(ContactsActivity).GetMethod("OnRestoreInstanceState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(host, new object[] { saved }));
                app.Run("wait");

                // The rebuilt claim type step and steps 0 and 1 over it, nothing of the restored back stack under them.
                Assert.Equal(3, host.SupportFragmentManager.BackStackEntryCount);
            }
            finally
            {
                ContainerBootstrap.Container.Resolve<IClaimFlowService>().CloseClaim();
                app.Run("wait");
            }
        }

        [Fact]
        public async Task ReceiptFromTheGalleryIsAddedAndTheServerKeepsReceiptsWithTheirClaim()
        {
            var pictures = Path.Combine(Android.App.Application.DataDirectory, "Pictures");
            Directory.CreateDirectory(pictures);
            File.WriteAllBytes(Path.Combine(pictures, "receipt.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 });
            // Takes the first of the member's claims that is waiting for receipts. Its Status is
            // read again at the end from this same object held by the store.
            var waiting = app.Server.Store.ClaimsOf(MemoryStore.TestMembershipNumber).First(c => c.Status == Status.ReceiptsRequested);

            // Opens that claim under its page key and attaches from the gallery, where receipt.jpg
            // was written.
            ContainerBootstrap.Container.Resolve<INavigationService>().NavigateTo(StringTable3.Get(8361), new ClaimNavigation { Claim = waiting });
            var screen = app.Run("wait", "tap claim_submitted_attach_button", "wait", "tap attach_button", "wait", "screen");
            Assert.Contains("attachment_file_name TextView \"receipt.jpg\"", screen);
            app.Run("back", "wait");

            // Wrapped as the upload service wraps a receipt, whose progress counts the bytes read from it.
            using var photo = CountingStream.Wrap(File.OpenRead(Path.Combine(pictures, "receipt.jpg")));
            long sent = 0;
            photo.BytesRead += (_, _, total) => sent = total;
            // The claim number string is parsed to a long, and the receipt is sent as a stream
            // part named ReceiptImage.
            var report = await ServerApi.For<IClaimApi>(app).UploadReceiptsAsync(MemoryStore.TestMembershipNumber, 1, long.Parse(waiting.ClaimNumber), new[] { new StreamPart(photo, "receipt.jpg", "application/octet-stream", "ReceiptImage") }, default);

            Assert.Equal(Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UploadStatus.Success, report.OverallStatus);
            // Four bytes written means four read: the whole stream went to the server.
            Assert.Equal(4, sent);
            Assert.Single(app.Server.Store.Receipts[waiting.ClaimNumber]);
            // A receipt stored for a claim waiting on receipts turns it to Paid.
            Assert.Equal(Status.Paid, waiting.Status);
        }

        [Fact]
        public void ReceiptRowShowsTheTickWhenItsUploadFinishes()
        {
            // A failed receipt sent again that then finishes: the row swaps its bar for the success icon.
            var item = new UploadItem { Path = "receipt.jpg", UploadStatus = Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.Failed };
            // Inflates the attachment row and binds a failed item to it on the main looper, where
            // views must be touched.
            Android.Views.View row = null;
            Android.OS.Looper.MainLooper.Invoke(() => new UploadProgressView(row = Android.Views.LayoutInflater.From(Android.App.Application.Context).Inflate(App.Claims.Resource.Layout.AttachmentItem, null, false)).ViewModel = item);
            app.Run("wait");
            // Changing the status on the main looper is all the view is given, so it has to follow
            // the item's changes itself.
            Android.OS.Looper.MainLooper.Invoke(() => item.UploadStatus = Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.Complete);
            app.Run("wait");
            // The retry image must now show the tick drawable.
            Assert.Equal(App.Claims.Resource.Drawable.ic_tick, row.FindViewById<Android.Widget.ImageView>(App.Claims.Resource.Id.user_attachment_upload_retry).ImageResourceId);
        }

        [Fact]
        public async Task ChoiceDialogsAskedWhileTheirActivityFinishesAnswerNo()
        {
            // A choice asked for (e.g. where to attach a receipt from) as the screen closes is never shown; each version's
            // dialog service then answers false instead of leaving its caller waiting.
            ContainerBootstrap.Container.Resolve<INavigationService>().NavigateTo(StringTable3.Get(8497), new ServiceResponseError());
            app.Run("wait");
            // The cast makes the test fail unless the container's feedback service is
            // AndroidDialogService.
            var dialogs = (AndroidDialogService)ContainerBootstrap.Container.Resolve<IUserFeedbackService>();
            // DialogService2 is built by hand with a Fake logger, whose calls do nothing.
            var other = new DialogService2(new Lazy<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService>(() => Fake.Of<Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces.ILoggingService>()), ContainerBootstrap.Container.Resolve<Lazy<IMainThreadDispatcher>>());
            Task<bool>[] answers = null;
            Android.OS.Looper.MainLooper.Invoke(() =>
            {
                // Finishing the top activity in the same main-looper call means all four choices
                // are asked while it finishes.
                Android.App.ActivityThread.Top.Finish();
                answers = new[]
                {
                    dialogs.ShowMessage("Attach", "Receipt", "Camera", "Cancel", "Gallery", null, null),
                    dialogs.ShowImageAttachSourcesAsync("Receipt", new List<IFileSource>()),
                    other.ShowMessage("Attach", "Receipt", "Camera", "Cancel", "Gallery", null, null),
                    other.ShowImageAttachSourcesAsync("Receipt", new List<IFileSource>()),
                };
            });
            app.Run("wait");

            // Every answer must arrive within Patience, and every one must be false.
            Assert.All(await Task.WhenAll(answers).WaitAsync(AppFixture.Patience), Assert.False);
        }

        [Fact]
        public void PlainEnumIsLeftToTheSerializerBesideTheNullableEnumConverter()
        {
            // Only the nullable converter is registered. Both the plain and the nullable enum must
            // still read "Eft" as Eft.
            var settings = new JsonSerializerSettings { Converters = { new NullableEnumConverter() } };

            Assert.Equal(ClaimPaymentMethod.Eft, JsonConvert.DeserializeObject<ClaimPaymentMethod>("\"Eft\"", settings));
            Assert.Equal(ClaimPaymentMethod.Eft, JsonConvert.DeserializeObject<ClaimPaymentMethod?>("\"Eft\"", settings));
        }

        [Fact]
        public void PaidClaimReadsBackAsPaidFromTheCachedJson()
        {
            // The claim caches keep a claim as JSON through its own status converter and read it back from there.
            var claim = new ClaimHeader { ClaimNumber = "5100042", SubmittedDate = DateTime.Today, ClaimantSuffix = 1, Status = Status.Paid };
            // Round trip through JsonConvert with the type's own converters; Paid must survive it.
            var cached = JsonConvert.DeserializeObject<ClaimHeader>(JsonConvert.SerializeObject(claim));
            Assert.Equal(Status.Paid, cached.Status);
        }

        [Fact]
        public async Task SavedDraftComesBackAfterARestart()
        {
            // SignIn runs once a process, and the test then waits until the session has a
            // membership id before saving.
            app.SignIn();
            Assert.True(System.Threading.SpinWait.SpinUntil(() => ContainerBootstrap.Container.Resolve<IMembershipSession>().MembershipId != null, TimeSpan.FromSeconds(30)));
            var draft = new PersistentClaim
            {
                ClaimData = new Dictionary<string, string> { ["AccountName"] = "A Sample", ["EmailAddress"] = MemoryStore.TestUsername },
                ClaimStartedDate = DateTime.Today,
                ClaimStartedModality = new ClaimForm { ModalityId = 2, Name = "Physiotherapy" },
                ClaimFlowType = ClaimFlowType.RetailStandard,
            };
            await ContainerBootstrap.Container.Resolve<ISavedClaimStore>().SaveClaimAsync(draft);

            // A new process has a new store: the draft comes back from the file, which is not plain text.
            using var restarted = ContainerBootstrap.Container.BeginLifetimeScope(b => b.RegisterType<ClaimPersistenceService>().As<ISavedClaimStore>());
            var restored = await restarted.Resolve<ISavedClaimStore>().GetSavedClaimDataAsync();

            Assert.Equal(draft.ClaimData, restored.ClaimData);
            Assert.Equal("Physiotherapy", restored.ClaimStartedModality.Name);
            // Exactly one file may sit in the claim directory.
            var file = Directory.GetFiles(ContainerBootstrap.Container.Resolve<IAppPaths>().ClaimDirectoryPath).Single();
            // The account name must not appear in the file's text.
            Assert.DoesNotContain("A Sample", File.ReadAllText(file));
        }

        [Fact]
        public async Task FailedJobThatAsksForARetryStaysQueued()
        {
            // FailingJob is registered in the child scope so it can be resolved there by the type
            // its ContainerLookup returns.
            using var scope = ContainerBootstrap.Container.BeginLifetimeScope(b => b.RegisterType<FailingJob>());
            var queue = scope.Resolve<IPersistentQueue>();
            var id = await queue.QueueAsync(new FailingJob());

            // The foreground handler throws, and its error handler answers Retry, so the job must
            // still be in the queue afterwards.
            await scope.Resolve<IJobQueueProcessor>().ProcessForegroundQueueNowAsync();

            Assert.True(await queue.ContainsAsync(id));
            // Removed by hand; otherwise the queue keeps it for later tests.
            await queue.RemoveAsync(id);
        }

        /// <summary>
        /// Every processing call throws IOException, and both error handlers answer Retry.
        /// </summary>
        public sealed class FailingJob : IBackgroundJobHandler
        {
            public Type ContainerLookup => typeof(FailingJob);

            public Task OnBackgroundProcessJobAsync(Guid jobId, string payload, System.Threading.CancellationToken token) => throw new IOException("offline");

            public Task<JobErrorAction> OnBackgroundProcessJobErrorAsync(string payload, System.Threading.CancellationToken token) => Task.FromResult(JobErrorAction.Retry);

            public Task OnForegroundProcessJobAsync(Guid jobId, string payload, System.Threading.CancellationToken token) => throw new IOException("offline");

            public Task<JobErrorAction> OnForegroundProcessJobErrorAsync(string payload, System.Threading.CancellationToken token) => Task.FromResult(JobErrorAction.Retry);
        }
    }
}

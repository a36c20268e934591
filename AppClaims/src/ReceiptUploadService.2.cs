/*
 * Uploads queued claim receipt files to the claims API as a background Android job. Work is
 * enqueued through Enqueue, and OnHandleWork then drains the retryable queue one record at a time
 * under a process-wide semaphore. For each record, HandleUploadClaimReceiptAsync reads the file
 * list from the record's JSON, opens each file as a progress-reporting stream and sends them as
 * multipart parts. It reports status and progress through the shared messenger. The per-record
 * cancellation source and open streams are kept in two dictionaries keyed by CorrelationId, and
 * every attempt ends by cancelling and disposing them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Core.App;
using Autofac;
using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Messages;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Newtonsoft.Json;
using Refit;
using ClaimUploadStatus = Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim.UploadStatus;
using File = System.IO.File;
using Path = System.IO.Path;
using Stream = System.IO.Stream;
using WebUtility = System.Net.WebUtility;

namespace App.Claims
{
    /// <summary>
    /// The job scheduler binds through BIND_JOB_SERVICE, and Exported = false keeps other apps from
    /// starting the service directly.
    /// </summary>
    [Service(Exported = false, Permission = "android.permission.BIND_JOB_SERVICE")]
    public class ReceiptUploadService : JobIntentService
    {
        private const string HttpHeaderContentType = "application/octet-stream";
        private const string FormPart = "ReceiptImage";

        /// <summary>
        /// Static, so every instance of the service shares it and only one OnHandleWork drains the
        /// queue at a time.
        /// </summary>
        private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Holds the cancellation source for the upload in flight for each CorrelationId.
        /// OnUploadProgress only reports while an entry exists here.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> tokens = new ConcurrentDictionary<Guid, CancellationTokenSource>();
        /// <summary>
        /// Holds the opened streams for each CorrelationId so they can be disposed after the
        /// attempt and used for final status messages.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IList<PayloadStream<Tuple<SyncRecord, AppFileReference>>>> contents = new ConcurrentDictionary<Guid, IList<PayloadStream<Tuple<SyncRecord, AppFileReference>>>>();
        private IClaimApi claimApi;
        private IRetryableQueue<SyncRecord> uploadQueue;
        private FileService fileStorage;
        private ILoggingService loggingService;
        private bool isInitialised;
        private ISharedMessenger messenger;

        public ReceiptUploadService()
        {
        }

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java object.
        /// </summary>
        public ReceiptUploadService(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public static void Enqueue(Context context, Intent work)
        {
            // JobIntentService requires the same job id for every enqueue of a given service.
            JobIntentService.EnqueueWork(context, Java.Lang.Class.FromType(typeof(ReceiptUploadService)), 21133, work);
        }

        /// <summary>
        /// Runs on a background worker thread, so blocking on the async calls with GetResult does
        /// not block the UI thread.
        /// </summary>
        protected override void OnHandleWork(Intent intent)
        {
            try
            {
                semaphore.Wait();
                this.Initialise();

                SyncRecord request;
                // Keeps popping until the queue returns null, so one job can process several
                // records, including ones added while it runs.
                while ((request = this.uploadQueue.PopAsync().ConfigureAwait(false).GetAwaiter().GetResult()) != null)
                {
                    this.HandleUploadClaimReceiptAsync(request).ConfigureAwait(false).GetAwaiter().GetResult();
                }
            }
            finally
            {
                semaphore.Release();
            }

            // Runs after the semaphore is released, even when an exception from the loop escapes.
            this.StopSelf();
        }

        private void Initialise()
        {
            // Dependencies are resolved once per service instance. Later OnHandleWork calls reuse
            // them.
            if (this.isInitialised)
            {
                return;
            }

            this.claimApi = ContainerSetup.Container.Resolve<IClaimApi>();
            this.uploadQueue = ContainerSetup.Container.Resolve<IRetryableQueue<SyncRecord>>();
            this.fileStorage = ContainerSetup.Container.Resolve<FileService>();
            this.loggingService = ContainerSetup.Container.Resolve<ILoggingService>();
            this.messenger = ContainerSetup.Container.Resolve<ISharedMessenger>();
            this.isInitialised = true;
        }

        private async Task HandleUploadClaimReceiptAsync(SyncRecord uploadRequest)
        {
            try
            {
                // Any source already stored for this CorrelationId is cancelled and removed before
                // the new one is added.
                if (this.tokens.TryRemove(uploadRequest.CorrelationId, out CancellationTokenSource previousTokenSource))
                {
                    previousTokenSource.Cancel();
                }

                // Create a new CancellationToken
                var cts = this.tokens.AddOrUpdate(
                    uploadRequest.CorrelationId,
                    (id) => new CancellationTokenSource(),
                    (id, currentToken) =>
                    {
                        // Cancel the ongoing request, using an old CancellationToken
                        currentToken.Cancel();

                        // Create a new CancellationToken
                        return new CancellationTokenSource();
                    });

                // Get the new CancellationToken
                var cancellationToken = cts.Token;

                long contactId;
                // A record whose FileName is not a whole number, such as "abc", ends here without
                // an upload. The finally block still cleans up.
                if (!long.TryParse(uploadRequest.FileName, out contactId))
                {
                    return;
                }

                long claimId;
                // A null CreatedTicks or Version becomes 0 through GetValueOrDefault.
                claimId = uploadRequest.CreatedTicks.GetValueOrDefault();

                int claimRequestId;
                claimRequestId = uploadRequest.Version.GetValueOrDefault();

                // Opens every listed file. If no files deserialize, an empty part array is still
                // sent.
                var parts = this.CreateUploadParts(uploadRequest);

                // Setup and Peform upload
                var response = await this.claimApi.UploadReceiptsAsync(claimId, claimRequestId, contactId, parts, cancellationToken).ConfigureAwait(false);

                // Only a non-null response with overall Success sends Complete and removes the
                // record and its files. Any other response leaves them as they are and sends no
                // message.
                if (response != null && response.OverallStatus == ClaimUploadStatus.Success)
                {
                    this.SendUploadMessage(uploadRequest, UploadStatus.Complete);
                    await this.DeleteTempFilesAsync(uploadRequest).ConfigureAwait(false);
                }
            }
            catch (ApiException exc)
            {
                // An ApiException is reported as Failed and a WebException as ServerDown. An
                // IOException is logged. Other exceptions propagate after the finally block has run.
                this.SendUploadMessage(uploadRequest, UploadStatus.Failed);
                await this.loggingService.LogHandledExceptionAsync(exc).ConfigureAwait(false);
            }
            catch (System.IO.IOException exc)
            {
                await this.loggingService.LogHandledExceptionAsync(exc).ConfigureAwait(false);
            }
            catch (System.Net.WebException exc)
            {
                this.SendUploadMessage(uploadRequest, UploadStatus.ServerDown);
                await this.loggingService.LogHandledExceptionAsync(exc).ConfigureAwait(false);
            }
            finally
            {
                // Runs on every outcome, including the early return, so the token is cancelled and
                // all streams are closed.
                this.CleanupUploadResources(uploadRequest);
            }
        }

        private Refit.StreamPart[] CreateUploadParts(SyncRecord request)
        {
            var parts = new List<Refit.StreamPart>();
            var partContents = new List<PayloadStream<Tuple<SyncRecord, AppFileReference>>>();

            foreach (var uploadFile in this.DeserializeUploadReceipts(request))
            {
                // GetFileName takes only the last path segment, so "dir/r 1.jpg" gives "r 1.jpg".
                // UrlEncode then turns it into "r+1.jpg".
                var fileName = Path.GetFileName(uploadFile.FullPath);
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = string.Empty;
                }

                var escapedFileName = WebUtility.UrlEncode(fileName);

                if (string.IsNullOrEmpty(escapedFileName))
                {
                    escapedFileName = string.Empty;
                }

                // Strips two fixed escaped sequences from the encoded name before it becomes the
                // part's file name.
                var trimmedFileName = escapedFileName.Replace("%E2%80%99", "").Replace("%E2%80%B3", "");

                Stream fileStream;
                try
                {
                    // A failing open, such as a missing file, is an IOException, which the caller
                    // logs.
                    fileStream = File.OpenRead(uploadFile.FullPath);
                }
                catch
                {
                    // Streams opened earlier in this loop are not yet in the contents dictionary,
                    // so they are disposed here before rethrowing. Cleanup would not reach them.
                    this.ReleaseContents(partContents);
                    throw;
                }

                var content = PayloadStream<Tuple<SyncRecord, AppFileReference>>.Create(fileStream, new Tuple<SyncRecord, AppFileReference>(request, uploadFile));
                // Subscribed so progress events become messages. ReleaseContents unsubscribes
                // before disposing.
                content.ProgressReport += this.OnUploadProgress;

                partContents.Add(content);

                parts.Add(new Refit.StreamPart(content, trimmedFileName, HttpHeaderContentType, "form-data"));
            }

            // If streams are already stored for this CorrelationId, the new ones are appended to a
            // copy of that list rather than replacing it.
            this.contents.AddOrUpdate(request.CorrelationId, (id) => partContents, (id, currentValue) =>
            {
                var updatedParts = new List<PayloadStream<Tuple<SyncRecord, AppFileReference>>>();
                updatedParts.AddRange(currentValue);
                updatedParts.AddRange(partContents);

                return updatedParts;
            });

            return parts.ToArray();
        }

        private void OnUploadProgress(Stream stream, long progress, long total)
        {
            // Events from any other stream type are ignored.
            if (stream is not PayloadStream<Tuple<SyncRecord, AppFileReference>> streamContent)
            {
                return;
            }

            var tuple = streamContent.State;
            var fileLength = stream.Length;
            var request = tuple.Item1;
            var uploadFile = tuple.Item2;

            // Once cleanup has removed the token, late progress events are dropped.
            if (this.tokens.TryGetValue(request.CorrelationId, out CancellationTokenSource tokenSource))
            {
                this.messenger.Send(new UploadProgressMessage(this, uploadFile.FileName, progress, total, fileLength, UploadStatus.Uploading, tokenSource, request));
            }
        }

        private void SendUploadMessage(SyncRecord request, UploadStatus uploadStatus)
        {
            // Without stored streams, for example after a failure in CreateUploadParts, no status
            // message is sent.
            if (!this.contents.TryGetValue(request.CorrelationId, out IList<PayloadStream<Tuple<SyncRecord, AppFileReference>>> streamContents))
            {
                return;
            }

            foreach (var content in streamContents)
            {
                var uploadFile = content.State.Item2;
                var fileLength = content.Length;

                long progress;
                // For Complete, the file length is passed as the progress value. Every other
                // status passes 0.
                if (uploadStatus == UploadStatus.Complete)
                {
                    // Ensure progress reports as complete
                    progress = fileLength;
                }
                else
                {
                    progress = 0L;
                }

                this.messenger.Send(new UploadProgressMessage(this, uploadFile.FileName, 0, progress, fileLength, uploadStatus, null, request));
            }
        }

        private void CleanupUploadResources(SyncRecord request)
        {
            // Cancelling here stops any work still using the token after the attempt ends.
            if (this.tokens.TryRemove(request.CorrelationId, out CancellationTokenSource cts))
            {
                cts.Cancel();
            }

            if (this.contents.TryRemove(request.CorrelationId, out IList<PayloadStream<Tuple<SyncRecord, AppFileReference>>> streamContent))
            {
                this.ReleaseContents(streamContent);
            }
        }

        private void ReleaseContents(IEnumerable<PayloadStream<Tuple<SyncRecord, AppFileReference>>> streamContent)
        {
            foreach (var content in streamContent)
            {
                // Unsubscribing before disposal stops a disposed stream from raising events into
                // this service.
                content.ProgressReport -= this.OnUploadProgress;
                content.Dispose();
            }
        }

        private async Task DeleteTempFilesAsync(SyncRecord uploadRequest)
        {
            // The record leaves the queue only on a successful upload.
            await this.uploadQueue.RemoveItemAsync(uploadRequest).ConfigureAwait(false);

            // Re-reads the file list from the record's JSON rather than using the stored streams,
            // which cleanup disposes afterwards.
            foreach (var uploadFile in this.DeserializeUploadReceipts(uploadRequest))
            {
                // Only references with a non-empty RelativePath have their file deleted, and the
                // delete uses FullPath.
                if (!string.IsNullOrEmpty(uploadFile?.RelativePath))
                {
                    this.fileStorage.Delete(uploadFile.FullPath);
                }
            }
        }

        private IList<AppFileReference> DeserializeUploadReceipts(SyncRecord request)
        {
            try
            {
                // Code holds a JSON array of attachments. A null Code or invalid JSON throws and
                // gives an empty list. The JSON text "null" gives null, so Select throws and also
                // ends with an empty list.
                var converted = JsonConvert.DeserializeObject<List<AttachmentItem>>(request.Code);

                return converted
                    .Select(receipt => AppFileReference.Create(receipt.Id, receipt.Path))
                    .ToList();
            }
            catch (Exception)
            {
                return new List<AppFileReference>();
            }
        }
    }
}

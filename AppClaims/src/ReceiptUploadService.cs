/*
 * Runs as an Android background job that drains a retry queue of receipt claim items and uploads
 * each item's files to the claim API as multipart stream parts. OnHandleWork takes a process-wide
 * semaphore and pops items until the queue returns null, uploading each one in turn. Each file is
 * wrapped in a tagged stream whose read events become progress messages. Per-item state lives in
 * two dictionaries keyed by item Id, a cancellation source and the list of open streams, and both
 * are removed and released after every attempt. Per-file status messages go out through the
 * messenger; on success the item leaves the queue and its local files are deleted.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidX.Core.App;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Refit;
using IOPath = System.IO.Path;

namespace App.Claims
{
    /// <summary>
    /// Upload claim service.
    /// </summary>
    [Service(Permission = "android.permission.BIND_JOB_SERVICE", Exported = false)]
    public class ReceiptUploadService : JobIntentService
    {
        private const string OctetStream = "application/octet-stream";
        private const string ReceiptImage = "ReceiptImage";
        /// <summary>
        /// Static with a count of one, so only one OnHandleWork across all instances drains the
        /// queue at a time.
        /// </summary>
        private static readonly SemaphoreSlim Gate = new SemaphoreSlim(1);
        /// <summary>
        /// An entry exists only while an upload for that Id is running; OnUploadProgress sends
        /// progress only when it finds one.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> _cancellationTokens = new ConcurrentDictionary<Guid, CancellationTokenSource>();
        /// <summary>
        /// Holds the open streams of each item so MarkQueueItemAs can read file sizes and
        /// DisposeUploadState can close them.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IList<TaggedStream<Tuple<ClaimItem2, FileSource>>>> _readStreamDictionary = new ConcurrentDictionary<Guid, IList<TaggedStream<Tuple<ClaimItem2, FileSource>>>>();
        private IClaimApi _claimApi;
        private IRetryQueue<ClaimItem2> _queue;
        private IFileSystem _filesService;
        private IExceptionLogger _logger;
        private bool _isInitialized;
        private IMessenger _messenger;

        public ReceiptUploadService()
        {
        }

        public ReceiptUploadService(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Enqueues the work.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="intent">The intent.</param>
        public static void Enqueue(Context context, Intent intent)
        {
            // JobIntentService requires the same job id for every enqueue of this service class.
            EnqueueWork(context, Java.Lang.Class.FromType(typeof(ReceiptUploadService)), 21133, intent);
        }

        /// <inheritdoc />
        protected override void OnHandleWork(Intent intent)
        {
            try
            {
                // Release in the finally block runs even when an upload throws an exception that
                // SendFilesToClaimApi does not catch.
                Gate.Wait();
                InitializeAndroidServices();
                ClaimItem2 queueItem;
                do
                {
                    // OnHandleWork is synchronous and runs off the main thread, so the async queue
                    // and upload calls are blocked on here.
                    queueItem = _queue.PopAsync().ConfigureAwait(false).GetAwaiter().GetResult();

                    if (queueItem != null)
                    {
                        SendFilesToClaimApi(queueItem).ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }
                while (queueItem != null);
            }
            finally
            {
                Gate.Release();
            }

            // Reached only once PopAsync has returned null.
            StopSelf();
        }

        private void InitializeAndroidServices()
        {
            // SendFilesToClaimApi calls this again, so the flag makes repeated calls return at
            // once.
            if (_isInitialized)
            {
                return;
            }

            _claimApi = ContainerBootstrap.Container.Resolve<IClaimApi>();
            _queue = ContainerBootstrap.Container.Resolve<IRetryQueue<ClaimItem2>>();
            _messenger = ContainerBootstrap.Container.Resolve<IMessenger>();
            _filesService = ContainerBootstrap.Container.Resolve<IFileSystem>();
            _logger = ContainerBootstrap.Container.Resolve<IExceptionLogger>();
            _isInitialized = true;
        }

        private async Task SendFilesToClaimApi(ClaimItem2 queueItem)
        {
            InitializeAndroidServices();

            try
            {
                CancellationTokenSource tokenSource;

                // Any source already registered for this Id is cancelled before a new one is
                // added.
                if (_cancellationTokens.TryRemove(queueItem.Id, out tokenSource))
                {
                    tokenSource.Cancel();
                }

                // If another source was added for the Id after the removal, the update branch
                // cancels it and replaces it as well.
                var cancellationToken = _cancellationTokens.AddOrUpdate(queueItem.Id, key => new CancellationTokenSource(), (key, value) => { value.Cancel(); return new CancellationTokenSource(); }).Token;

                // A non-numeric ClaimId ends the attempt with no status message, though the
                // finally block still runs.
                if (!long.TryParse(queueItem.ClaimId, out long claimId))
                {
                    return;
                }

                var uploadStreams = MakeRefitStreamPartsAndReadStreamWrappers(queueItem);

                // A null FamilyId or MemberIndex is sent as 0.
                var result = await _claimApi.UploadReceiptsAsync(queueItem.FamilyId.GetValueOrDefault(), queueItem.MemberIndex.GetValueOrDefault(), claimId, uploadStreams, cancellationToken).ConfigureAwait(false);

                // Any other result sends no message and leaves the item in the queue; its streams
                // are still released in the finally block.
                if (result != null && result.OverallStatus == UploadStatus.Success)
                {
                    // Must run before the finally block, because MarkQueueItemAs reads the stream
                    // list that DisposeUploadState removes.
                    MarkQueueItemAs(queueItem, Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.Complete);
                    await ReleaseUploadResources(queueItem).ConfigureAwait(false);
                }
            }
            catch (ApiException apiException)
            {
                // An API error marks files Failed, a WebException marks them ServerDown, and an
                // IOException is only logged.
                MarkQueueItemAs(queueItem, Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.Failed);
                await _logger.LogHandledExceptionAsync(apiException).ConfigureAwait(false);
            }
            catch (WebException webException)
            {
                MarkQueueItemAs(queueItem, Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.ServerDown);
                await _logger.LogHandledExceptionAsync(webException).ConfigureAwait(false);
            }
            catch (System.IO.IOException ioException)
            {
                await _logger.LogHandledExceptionAsync(ioException).ConfigureAwait(false);
            }
            finally
            {
                DisposeUploadState(queueItem);
            }
        }

        private void DisposeUploadState(ClaimItem2 queueItem)
        {
            // Cancelling the removed source signals any code still holding its token.
            _cancellationTokens.Remove(queueItem.Id, out var tokenSource);

            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

            _readStreamDictionary.Remove(queueItem.Id, out var readStreamList);

            if (readStreamList == null)
            {
                return;
            }

            ReleaseStreams(readStreamList);
        }

        private void ReleaseStreams(IEnumerable<TaggedStream<Tuple<ClaimItem2, FileSource>>> readStreams)
        {
            foreach (var readStream in readStreams)
            {
                // Unsubscribing first keeps a disposed stream from raising progress events.
                readStream.BytesRead -= OnUploadProgress;
                readStream.Dispose();
            }
        }

        private IList<FileSource> DeserializeFilesToUpload(ClaimItem2 queueItem)
        {
            try
            {
                // Null or malformed JSON, including a null result that makes Select throw, yields
                // an empty list, so the item uploads no parts.
                return JsonConvert.DeserializeObject<List<UploadItem>>(queueItem.ClaimFiles).Select(k => FileSource.Create(k.Id, k.Path)).ToList();
            }
            catch (Exception)
            {
            }
            return new List<FileSource>();
        }

        private StreamPart[] MakeRefitStreamPartsAndReadStreamWrappers(ClaimItem2 queueItem)
        {
            var streams = new List<StreamPart>();
            var readStreamList = new List<TaggedStream<Tuple<ClaimItem2, FileSource>>>();
            foreach (var fileSource in DeserializeFilesToUpload(queueItem))
            {
                var filename = IOPath.GetFileName(fileSource.AbsolutePath);

                if (string.IsNullOrEmpty(filename))
                {
                    filename = string.Empty;
                }

                var urlEncodedfileName = System.Net.WebUtility.UrlEncode(filename);

                if (string.IsNullOrEmpty(urlEncodedfileName))
                {
                    urlEncodedfileName = string.Empty;
                }

                // UrlEncode turns spaces into plus signs, so "my scan.pdf.jpg" becomes
                // "my+scan.pdf.jpg" and then "my+scan.jpg".
                var sanitizedFilename = urlEncodedfileName.Replace(".jpg.jpg", ".jpg").Replace(".pdf.jpg", ".jpg");
                // The stream is opened from AbsolutePath, not the bare file name. The tag carries
                // the claim and the file so progress can be reported per file.
                System.IO.Stream fileStream;
                try
                {
                    fileStream = System.IO.File.OpenRead(fileSource.AbsolutePath);
                }
                catch
                {
                    // Streams opened earlier are not yet registered in the dictionary, so they are
                    // closed here before the exception propagates.
                    ReleaseStreams(readStreamList);
                    throw;
                }

                var readStream = TaggedStream<Tuple<ClaimItem2, FileSource>>.Create(fileStream, new Tuple<ClaimItem2, FileSource>(queueItem, fileSource));
                readStream.BytesRead += OnUploadProgress;
                readStreamList.Add(readStream);
                streams.Add(new StreamPart(readStream, sanitizedFilename, OctetStream, ReceiptImage));
            }

            // If the Id already has streams, the new ones are appended to a copy rather than
            // replacing them.
            _readStreamDictionary.AddOrUpdate(queueItem.Id, key => readStreamList, (key, value) =>
            {
                var merged = new List<TaggedStream<Tuple<ClaimItem2, FileSource>>>();
                merged.AddRange(value);
                merged.AddRange(readStreamList);
                return merged;
            });
            return streams.ToArray();
        }

        private void OnUploadProgress(Stream sender, long bytesWritten, long totalBytes)
        {
            // Events from streams that are not tagged this way are ignored.
            if (!(sender is TaggedStream<Tuple<ClaimItem2, FileSource>> readStreamWrapper))
            {
                return;
            }

            var data = readStreamWrapper.Tag;
            var size = sender.Length;
            var item = data.Item1;
            var metadata = data.Item2;

            // Progress is sent only while the item's token source is registered, which is between
            // the start of the upload and DisposeUploadState.
            if (_cancellationTokens.TryGetValue(item.Id, out var cancellationToken))
            {
                _messenger.Send(new UploadJob(this, metadata.FileName, bytesWritten, totalBytes, size, Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.Uploading, cancellationToken, item));
            }
        }

        private void MarkQueueItemAs(ClaimItem2 queueItem, Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus status)
        {
            // No registered streams means no status messages, as when no file could be opened.
            if (!_readStreamDictionary.TryGetValue(queueItem.Id, out var readStreamList))
            {
                return;
            }

            foreach (var readStreamWrapper in readStreamList)
            {
                var fileSource = readStreamWrapper.Tag.Item2;
                var size = readStreamWrapper.Length;

                // Bytes written are reported as 0; only Complete reports the full size, so a
                // 2048-byte file gives total 2048 and size 2048, while Failed gives total 0.
                long total = 0;

                if (status == Bravavel.Mobile.MyBravavel.Core.Messages.UploadStatus.Complete)
                {
                    total = size;
                }

                _messenger.Send(new UploadJob(this, fileSource.FileName, 0, total, size, status, null, queueItem));
            }
        }

        private async Task ReleaseUploadResources(ClaimItem2 queueItem)
        {
            // Only a successful upload removes the item from the queue here.
            await _queue.RemoveItemAsync(queueItem).ConfigureAwait(false);

            foreach (var fileSource in DeserializeFilesToUpload(queueItem))
            {
                // Files with an empty relative path are kept; the rest are deleted by absolute
                // path.
                if (!string.IsNullOrEmpty(fileSource.RelativePath))
                {
                    _filesService.Delete(fileSource.AbsolutePath);
                }
            }
        }
    }
}

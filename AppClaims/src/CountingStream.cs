/*
 * Wraps a stream so that every synchronous read and write adds to a running total and is reported
 * to subscribers, and adds Android pieces for claim attachments. CountingStream passes each Stream
 * member through to the inner stream and only adds counting in Read and Write, while TaggedStream
 * carries one extra value alongside. ClaimSyncReceiver gets a retry queue from the Autofac
 * container and, if it holds items, hands an intent to ReceiptUploadService.Enqueue.
 * LocalFileService, StoragePaths and AttachmentSources supply file operations, app folder paths
 * and the three attachment sources, all built on the MyDocuments special folder or the Android
 * context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using AndroidX.Core.Content;
using Autofac;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using File = System.IO.File;

namespace App.Claims;

/// <summary>
/// Counting stream that also carries one value of type T, readable through Tag. The constructor is
/// private, so instances come from Create, whose own type parameter TT decides the result type:
/// TaggedStream&lt;int&gt;.Create(s, "x") returns a TaggedStream&lt;string&gt;.
/// </summary>
public class TaggedStream<T> : CountingStream
{
    private readonly T streamTag;

    public static TaggedStream<TT> Create<TT>(Stream outputStream, TT streamTag) =>
        new TaggedStream<TT>(outputStream, streamTag);

    private TaggedStream(Stream outputStream, T streamTag) : base(outputStream) => this.streamTag = streamTag;

    public T Tag => streamTag;
}


public partial class CountingStream : Stream
    {
        /// <summary>
        /// The stream argument is the counting wrapper itself, bytesRead is the amount from this
        /// one call and totalRead is the running total including it.
        /// </summary>
        public delegate void ByteCountHandler(Stream stream, long bytesRead, long totalRead);

        /// <summary>
        /// Totals since construction; they are never reset, and Seek, Position or SetLength do not
        /// change them.
        /// </summary>
        private long bytesReadCount;
        private long bytesWrittenCount;
        private ByteCountHandler? bytesReadHandler;
        private ByteCountHandler? bytesWrittenHandler;

        public static CountingStream Wrap(Stream outputStream) => new CountingStream(outputStream);

        public event ByteCountHandler BytesRead
        {
            // Lock-free subscribe: build the combined delegate from the value last seen and store
            // it only if the field still holds that value; otherwise retry with the newer value,
            // so concurrent add or remove calls are not lost.
            add
            {
                ByteCountHandler? comparand;
                ByteCountHandler? bytesReadCopy = bytesReadHandler;
                do
                {
                    comparand = bytesReadCopy;
                    ByteCountHandler? value2 = (ByteCountHandler?)Delegate.Combine(comparand, value);
                    bytesReadCopy = Interlocked.CompareExchange(ref bytesReadHandler, value2, comparand);
                }
                while ((object?)bytesReadCopy != comparand);
            }
            remove
            {
                ByteCountHandler? comparand;
                ByteCountHandler? bytesReadCopy = bytesReadHandler;
                do
                {
                    comparand = bytesReadCopy;
                    ByteCountHandler? value2 = (ByteCountHandler?)Delegate.Remove(comparand, value);
                    bytesReadCopy = Interlocked.CompareExchange(ref bytesReadHandler, value2, comparand);
                }
                while ((object?)bytesReadCopy != comparand);
            }
        }

        /// <summary>
        /// Same compare-exchange loop as BytesRead, applied to the write handler field.
        /// </summary>
        public event ByteCountHandler BytesWritten
        {
            add
            {
                ByteCountHandler? comparand;
                ByteCountHandler? bytesWrittenCopy = bytesWrittenHandler;
                do
                {
                    comparand = bytesWrittenCopy;
                    ByteCountHandler? value2 = (ByteCountHandler?)Delegate.Combine(comparand, value);
                    bytesWrittenCopy = Interlocked.CompareExchange(ref bytesWrittenHandler, value2, comparand);
                }
                while ((object?)bytesWrittenCopy != comparand);
            }
            remove
            {
                ByteCountHandler? comparand;
                ByteCountHandler? bytesWrittenCopy = bytesWrittenHandler;
                do
                {
                    comparand = bytesWrittenCopy;
                    ByteCountHandler? value2 = (ByteCountHandler?)Delegate.Remove(comparand, value);
                    bytesWrittenCopy = Interlocked.CompareExchange(ref bytesWrittenHandler, value2, comparand);
                }
                while ((object?)bytesWrittenCopy != comparand);
            }
        }

        /// <summary>
        /// Protected, so outside code gets instances through Wrap or a subclass; the argument is
        /// stored without a check.
        /// </summary>
        protected CountingStream(Stream outputStream)
        {
            stream = outputStream;
        }

        public override void Flush()
        {
            stream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            stream.SetLength(value);
        }

        public override bool CanRead => stream.CanRead;

        public override bool CanSeek => stream.CanSeek;

        public override bool CanWrite => stream.CanWrite;

        public override long Length => stream.Length;

        public override long Position { get => stream.Position; set => stream.Position = value; }

        private Stream stream { get; }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Counts what the inner stream actually returned, which may be less than count: asking
            // for 4096 and getting 1000 raises the event with 1000. At end of stream the event
            // still fires with 0.
            int bytesRead = stream.Read(buffer, offset, count);
            OnBytesRead(bytesRead);
            return bytesRead;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            // The requested count is reported because Stream.Write either writes all of it or
            // throws; if it throws, this line is not reached and nothing is counted.
            OnBytesWritten(count);
        }

        private void OnBytesRead(long numBytes)
        {
            bytesReadCount += numBytes;
            // Reading the field into a local first means an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            ByteCountHandler? handler = bytesReadHandler;
            if (handler != null)
            {
                handler(this, numBytes, bytesReadCount);
            }
        }

        private void OnBytesWritten(long numBytes)
        {
            bytesWrittenCount += numBytes;
            ByteCountHandler? handler = bytesWrittenHandler;
            if (handler != null)
            {
                handler(this, numBytes, bytesWrittenCount);
            }
        }
    }

    /// <summary>
    /// Both constructors only set up the Lazy, so the container is first touched when a broadcast
    /// arrives, not when Android creates the receiver. The second constructor is the JNI form used
    /// when the runtime wraps an existing Java object.
    /// </summary>
    [BroadcastReceiver]
    public class ClaimSyncReceiver : BroadcastReceiver
    {
        private readonly Lazy<IRetryQueue<ClaimItem2>> retryQueue;

        public ClaimSyncReceiver()
        {
            retryQueue = new Lazy<IRetryQueue<ClaimItem2>>(
                () => ContainerBootstrap.Container.Resolve<IRetryQueue<ClaimItem2>>());
        }

        public ClaimSyncReceiver(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            retryQueue = new Lazy<IRetryQueue<ClaimItem2>>(
                () => ContainerBootstrap.Container.Resolve<IRetryQueue<ClaimItem2>>());
        }

        /// <summary>
        /// Declared async void because the override returns void; Android regains control at the
        /// first await, before the count is known.
        /// </summary>
        public override async void OnReceive(Context context, Intent intent)
        {
            var unsentMessagesCount =
                await retryQueue.Value.AvailableCountAsync().ConfigureAwait(false);
            // The upload service is enqueued only when the queue reports at least one item.
            if (unsentMessagesCount > 0)
            {
                var intentService = new Intent(context, typeof(ReceiptUploadService));
                ReceiptUploadService.Enqueue(context, intentService);
            }
        }
    }

    /// <summary>
    /// Thin wrapper over System.IO.File. Create, Delete, Copy, Move and Rename first check that the
    /// path exists and silently do nothing when it does not.
    /// </summary>
    internal sealed class LocalFileService : IFileSystem
    {
        public bool Exists(string filePath) => File.Exists(filePath);

        public void Create(string filePath)
        {
            if (!Exists(filePath))
            {
                // The new file is closed at once; an existing file is left untouched rather than
                // truncated.
                File.Create(filePath).Dispose();
            }
        }

        public void Delete(string filePath)
        {
            if (Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public void Copy(string source, string destination)
        {
            if (Exists(source))
            {
                // Uses File.Copy without overwrite, so an existing destination makes it throw.
                File.Copy(source, destination);
            }
        }

        public void Move(string source, string destination)
        {
            if (Exists(source))
            {
                File.Move(source, destination);
            }
        }

        public void Rename(string path, string newPath)
        {
            if (Exists(path))
            {
                // Identical to Move: a rename is a move to the new path.
                File.Move(path, newPath);
            }
        }

        public async Task WriteFileAsync(Stream fileContentStream, string destinationFilePath)
        {
            var fileInfo = new FileInfo(destinationFilePath);
            // Creates any missing parent folders; an existing folder is not an error.
            fileInfo.Directory.Create();

            using var fileStream = System.IO.File.Create(destinationFilePath);
            // A seekable source is rewound so content already read by an earlier step is still
            // copied in full; a non-seekable one is copied from its current position. File.Create
            // above has already truncated any existing destination.
            if (fileContentStream.CanSeek)
            {
                fileContentStream.Seek(0, SeekOrigin.Begin);
            }

            await fileContentStream.CopyToAsync(fileStream);
        }

        public long GetFileSize(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            // FileInfo.Length throws if the file does not exist; there is no existence check here.
            return fileInfo.Length;
        }

        public Stream? GetFileContentStream(string filePath)
        {
            try
            {
                // The caller owns and must dispose the returned stream. Only IOException, which
                // includes a missing file or folder, becomes null; other failures such as denied
                // access still propagate.
                return new FileStream(filePath, FileMode.Open, FileAccess.Read);
            }
            catch (IOException)
            {
                return null;
            }
        }

        public string? GetFilesFolderPath()
        {
            string filesFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            return filesFolderPath;
        }
    }

    public class StoragePaths : IAppPaths
    {
        /// <summary>
        /// Names resolved against the MyDocuments folder by the properties below.
        /// </summary>
        private const string firstRunFileName = "_firstRun.txt";
        private const string claimFolderName = "claims";
        private const string tempFolderName = "temp";
        private string? firstRunFilePath;
        private string? downloadsFolder;
        private string? tempFolder;
        private string? claimDirectoryPath;

        public string FirstRunFilePath => firstRunFilePath ??= Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
            firstRunFileName);

        /// <summary>
        /// GetExternalFilesDir can give null; ??= does not keep a null, so the lookup runs again on
        /// the next access.
        /// </summary>
        public string? DownloadFolder => downloadsFolder ??= Android.App.Application.Context
            .GetExternalFilesDir(null)?.AbsolutePath;

        /// <summary>
        /// Returns the relative name "temp", not a full path; callers pass it through MakeAbsolute.
        /// On first access in the process it creates the folder if missing, with an empty .nomedia
        /// file so Android's media scanner skips it. A folder that already exists gets no .nomedia
        /// added.
        /// </summary>
        public string TempFolder
        {
            get
            {
                if (tempFolder is null)
                {
                    tempFolder = tempFolderName;
                    var absoluteTempFolder = MakeAbsolute(tempFolder);

                    if (!Directory.Exists(absoluteTempFolder))
                    {
                        Directory.CreateDirectory(absoluteTempFolder);
                        using var noMediaFile = new Java.IO.File(absoluteTempFolder, ".nomedia");
                        noMediaFile.CreateNewFile();
                    }
                }

                return tempFolder!;
            }
        }

        public string ClaimDirectoryPath => claimDirectoryPath ??= Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), claimFolderName);

        public string MakeAbsolute(string path)
        {
            // Rooted paths are returned unchanged; "temp" becomes MyDocuments joined with "temp".
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                    path);
            }

            return path;
        }

        public string GetFileName(string path) => Path.GetFileName(path);

        /// <summary>
        /// Inverse of MakeAbsolute with forward slashes: MyDocuments/claims/a.jpg gives
        /// "claims/a.jpg", and a path outside that folder yields a result starting with "..".
        /// </summary>
        public string MakeApplicationRelative(string path) =>
            Path.GetRelativePath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), path)
                .Replace(@"\", "/");
    }

    public class AttachmentSources : IFileSourceProvider
    {
        public AttachmentSources(
            Lazy<IFilePicker> photoExtractor,
            Lazy<IFileSystem> fileService,
            Lazy<IImageCache> attachmentHandling,
            Lazy<IAppPaths> platformDirectories,
            Lazy<IUserFeedbackService> documentTypeMapping)
        {
            // Fixed order of sources: gallery, camera, then storage. Each receives a lambda rather
            // than a drawable, so the icon is loaded only when it is asked for.
            Sources = new List<IFileSource>
            {
                new PermissionedFileSource<Drawable>(
                    () => FromResource(Resource.Drawable.ic_photo_library),
                    platformDirectories,
                    fileService,
                    documentTypeMapping,
                    AttachmentSourceType.Gallery),
                new CameraFileProvider<Drawable>(
                    () => FromResource(Resource.Drawable.ic_camera),
                    attachmentHandling,
                    platformDirectories,
                    fileService,
                    documentTypeMapping,
                    AttachmentSourceType.Camera),
                new FileDataProvider<Drawable>(
                    photoExtractor,
                    fileService,
                    platformDirectories,
                    AttachmentSourceType.Storage,
                    () => FromResource(Resource.Drawable.ic_folder),
                    documentTypeMapping)
            };
        }

        public IList<IFileSource> Sources { get; }

        private Drawable? FromResource(int resourceId)
        {
            // Prefers the current activity so the drawable follows its theme, falling back to the
            // application context when none is active; GetDrawable may still return null.
            Context context = global::Microsoft.Maui.ApplicationModel.Platform.CurrentActivity ??
                              global::Android.App.Application.Context;
            return ContextCompat.GetDrawable(context, resourceId);
        }
    }

/*
 * Keeps a disk cache of encrypted files fetched from a remote source, keyed by identifier, with a
 * JSON index that is also encrypted. Construction takes the index lock and loads the index in the
 * background; every public call waits for that load to finish. Requests are served from the cache,
 * or from a single shared download that notifies every waiting caller. A timer-driven flush writes
 * the index when it is dirty, drops expired or over-size entries and deletes queued files, so
 * removals reach the disk only on a flush.
 */
namespace App.Claims
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    /// <inheritdoc/>
    internal sealed class FileCache<T> : IFileCache<T>, IDisposable
    {
        private const string IndexFileName = "_index";
        private readonly Lazy<IRemoteSource<T>> remoteSource;
        private readonly Lazy<IStreamCipher> cipher;
        /// <summary>
        /// Maps each identifier to its entry; the entry's Key is the file name inside cachePath,
        /// and its Value is the identifier again.
        /// </summary>
        private readonly IDictionary<T, CacheEntry2<T>> cacheEntries = new ConcurrentDictionary<T, CacheEntry2<T>>();
        /// <summary>
        /// Callers waiting on a download in progress, per identifier. The dictionary is also the
        /// monitor that makes check-and-add and remove atomic.
        /// </summary>
        private readonly IDictionary<T, ConcurrentBag<WriteHandlers<T>>> pendingRequests = new ConcurrentDictionary<T, ConcurrentBag<WriteHandlers<T>>>();
        /// <summary>
        /// One semaphore per cached file name, so reads and deletes of the same file do not
        /// overlap.
        /// </summary>
        private readonly IDictionary<string, SemaphoreSlim> fileLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
        /// <summary>
        /// File names waiting to be deleted; entries leave cacheEntries at once, but their files go
        /// only when DeleteQueuedFiles drains this queue.
        /// </summary>
        private readonly ConcurrentQueue<string> deletionQueue = new ConcurrentQueue<string>();
        /// <summary>
        /// Held from the constructor until initialization ends, so callers block until the index is
        /// loaded; after that it keeps flushes from running at the same time.
        /// </summary>
        private readonly SemaphoreSlim indexLock = new SemaphoreSlim(1);
        private readonly string cachePath;
        private readonly long? sizeLimit;
        private readonly TimeSpan? expirationLimit;
        /// <summary>
        /// An int rather than a bool so Interlocked can test and set it as one step in
        /// OnFlushTimer.
        /// </summary>
        private int isFlushing;
        private bool isInitialized;
        private CountdownTimer? flushTimer;
        /// <summary>
        /// Set whenever the entries change and cleared by SaveIndexAsync; volatile so the flush
        /// thread sees writes from request threads.
        /// </summary>
        private volatile bool isDirty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileCache{T}"/> class.
        /// </summary>
        /// <param name="resourceDownloader">Resource Downloader for Objects and Files.</param>
        /// <param name="dataEncryptor">Data Encryptor.</param>
        /// <param name="cachePath">Cache Path.</param>
        /// <param name="sizeLimit">Maximum Cache Size.</param>
        public FileCache(Lazy<IRemoteSource<T>> resourceDownloader, Lazy<IStreamCipher> dataEncryptor, string cachePath, long sizeLimit)
            : this(resourceDownloader, dataEncryptor, cachePath, sizeLimit, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileCache{T}"/> class.
        /// </summary>
        /// <param name="resourceDownloader">Resource Downloader for Objects and Files.</param>
        /// <param name="dataEncryptor">Data Encryptor.</param>
        /// <param name="cachePath">Cache Path.</param>
        /// <param name="expirationLimit">Maximum File Cache Time Span.</param>
        public FileCache(Lazy<IRemoteSource<T>> resourceDownloader, Lazy<IStreamCipher> dataEncryptor, string cachePath, TimeSpan expirationLimit)
            : this(resourceDownloader, dataEncryptor, cachePath, null, expirationLimit)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileCache{T}"/> class.
        /// </summary>
        /// <param name="resourceDownloader">Resource Downloader for Objects and Files.</param>
        /// <param name="dataEncryptor">Data Encryptor.</param>
        /// <param name="cachePath">Cache Path.</param>
        /// <param name="sizeLimit">Maximum Cache Size.</param>
        /// <param name="expirationLimit">Maximum File Cache Time Span.</param>
        public FileCache(Lazy<IRemoteSource<T>> resourceDownloader, Lazy<IStreamCipher> dataEncryptor, string cachePath, long? sizeLimit, TimeSpan? expirationLimit)
        {
            // At least one limit is required, or nothing would ever evict entries.
            if (!sizeLimit.HasValue && !expirationLimit.HasValue)
            {
                throw new ApplicationException("FileCache: A size limit or expiration limit must be provided");
            }

            this.remoteSource = resourceDownloader ?? throw new ArgumentNullException(nameof(resourceDownloader));
            this.cipher = dataEncryptor ?? throw new ArgumentNullException(nameof(dataEncryptor));
            this.cachePath = cachePath ?? throw new ArgumentNullException(nameof(cachePath));

            this.sizeLimit = sizeLimit;
            this.expirationLimit = expirationLimit;
            // Taken here and released only by RunInitializationAsync, so requests made before the
            // index load finishes wait on it.
            this.indexLock.Wait();
            this.EnsureCacheDirectory();
            _ = Task.Run(this.RunInitializationAsync);
        }

        /// <inheritdoc/>
        ~FileCache()
        {
            // Passes false, so the finalizer leaves the flush timer alone.
            this.Dispose(false);
        }

        /// <summary>
        /// Same name as IndexFileName; RemoveOrphanedFiles skips this file by that name.
        /// </summary>
        private string IndexFilePath => Path.Combine(this.cachePath, "_index");

        /// <inheritdoc/>
        public async Task<Stream> RequestFileAsync(T identifier)
        {
            // Waiting here without blocking means the blocking wait inside RequestFile returns at
            // once.
            await this.WaitForInitializationAsync();

            // RunContinuationsAsynchronously keeps the awaiting caller from running inline on the
            // thread that invokes the callback, such as the handler loop in CommitEntryAsync.
            TaskCompletionSource<Stream> taskCompletionSource = new TaskCompletionSource<Stream>(TaskCreationOptions.RunContinuationsAsynchronously);
            this.RequestFile(identifier, (_, stream) => taskCompletionSource.TrySetResult(stream), (_, e) => taskCompletionSource.TrySetException(e));
            return await taskCompletionSource.Task;
        }

        /// <inheritdoc/>
        public void RequestFile(T identifier, Action<T, Stream> completedAction, Action<T, Exception> errorAction)
        {
            // Blocks the calling thread until initialization is done.
            this.WaitForInitialization();

            if (this.cacheEntries.TryGetValue(identifier, out CacheEntry2<T>? cacheItem))
            {
                // AcquireFileLock first waits out any current holder, then hands back a new unheld
                // semaphore, which the next line takes.
                SemaphoreSlim syncLock = this.AcquireFileLock(cacheItem.Key);
                this.isDirty = true;
                syncLock.Wait();
                string fileName = Path.Combine(this.cachePath, cacheItem.Key);
                if (File.Exists(fileName))
                {
                    // Refreshes the entry's timestamp on each hit; the hit also marks the index
                    // dirty.
                    cacheItem.Created = DateTime.UtcNow;
                    // The read runs in the background, and ReadCachedFileAsync releases syncLock
                    // when it is done, so the file stays locked for the whole read.
                    _ = Task.Run(() => this.ReadCachedFileAsync(cacheItem, syncLock, completedAction, errorAction));
                    return;
                }

                // The entry points at a file no longer on disk, so it is dropped, and the request
                // falls through to a new download.
                this.cacheEntries.Remove(identifier);
                this.fileLocks.Remove(cacheItem.Key);
                syncLock.Release();
            }

            // Only the first request for an identifier starts a download; later requests join its
            // handler bag and are notified by CommitEntryAsync or NotifyRequestFailed.
            lock (this.pendingRequests)
            {
                if (this.pendingRequests.TryGetValue(identifier, out ConcurrentBag<WriteHandlers<T>>? actionList))
                {
                    actionList.Add(new WriteHandlers<T>(completedAction, errorAction));
                }
                else
                {
                    ConcurrentBag<WriteHandlers<T>> newList = new ConcurrentBag<WriteHandlers<T>>() { new WriteHandlers<T>(completedAction, errorAction) };
                    this.pendingRequests.Add(identifier, newList);
                    _ = Task.Run(() => this.FetchAndStoreAsync(identifier, CancellationToken.None));
                }
            }
        }

        /// <inheritdoc/>
        public async Task RemoveFileAsync(T identifier, bool flushChanges = false)
        {
            await this.WaitForInitializationAsync();

            if (this.cacheEntries.TryGetValue(identifier, out CacheEntry2<T>? cacheItem))
            {
                // The file is only queued; it is deleted on the next flush, either the timer's or
                // the one below when flushChanges is true.
                this.deletionQueue.Enqueue(cacheItem.Key);
                _ = this.cacheEntries.Remove(identifier);
                this.isDirty = true;
                if (flushChanges)
                {
                    await this.FlushAsync();
                }
            }
        }

        /// <inheritdoc/>
        public async Task ClearAsync(bool flushChanges = false)
        {
            await this.WaitForInitializationAsync();

            // Values on a ConcurrentDictionary returns a copy, so this list keeps its items after
            // the Clear below.
            ICollection<CacheEntry2<T>> fileCacheItems = this.cacheEntries.Values;

            this.cacheEntries.Clear();

            foreach (CacheEntry2<T> fileCacheItem in fileCacheItems)
            {
                this.deletionQueue.Enqueue(fileCacheItem.Key);
            }

            this.isDirty = true;
            if (flushChanges)
            {
                await this.FlushAsync();
            }
        }

        /// <inheritdoc/>
        public async Task FlushAsync()
        {
            // Holding indexLock stops two flushes from overlapping, and none can run before
            // initialization.
            await this.indexLock.WaitAsync();

            try
            {
                // Saves first, so entries removed by the expiry and size steps below are still in
                // the file written by this flush.
                await this.SaveIndexAsync();
                this.RemoveExpiredEntries();
                this.TrimToSizeLimit();
                // Deletion comes last, so files of entries removed in the two steps above are
                // deleted in this same flush.
                this.DeleteQueuedFiles();
            }
            finally
            {
                this.indexLock.Release();
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the flush timer is disposed; if disposing is false, nothing is done.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            this.flushTimer?.Dispose();
            this.flushTimer = null;
        }

        private async Task InitializeAsync()
        {
            // The steps run in order: the orphan scan needs the loaded entries, and expired
            // entries are dropped before the timer starts flushing.
            await this.LoadIndexAsync();
            this.RemoveOrphanedFiles();
            this.RemoveExpiredEntries();
            // Loading fills the entries but writes nothing new, so the index is not marked dirty.
            this.isDirty = false;
            this.StartFlushTimer();
        }

        private async Task WaitForInitializationAsync()
        {
            // Fast path once initialization is done; otherwise the code takes and at once releases
            // indexLock, which is held until initialization ends.
            if (this.isInitialized)
            {
                return;
            }

            await this.indexLock.WaitAsync();
            this.indexLock.Release();
        }

        private void WaitForInitialization()
        {
            if (this.isInitialized)
            {
                return;
            }

            this.indexLock.Wait();
            this.indexLock.Release();
        }

        private void EnsureCacheDirectory()
        {
            if (!Directory.Exists(this.cachePath))
            {
                _ = Directory.CreateDirectory(this.cachePath);
            }
        }

        private async Task LoadIndexAsync()
        {
            bool failed = false;
            try
            {
                // With no index file the cache starts empty, and RemoveOrphanedFiles will then
                // queue every file in the directory.
                if (!File.Exists(this.IndexFilePath))
                {
                    return;
                }

                using FileStream fileStream = File.OpenRead(this.IndexFilePath);
                using Stream decryptedStream = await this.cipher.Value.DecryptAsync(fileStream);
                using StreamReader reader = new StreamReader(decryptedStream);
                string response = await reader.ReadToEndAsync();
                // The index is decrypted and then parsed as a JSON list of entries.
                List<CacheEntry2<T>> fileCacheItems = JsonConvert.DeserializeObject<List<CacheEntry2<T>>>(response)!;

                this.cacheEntries.Clear();

                foreach (CacheEntry2<T> fileCacheItem in fileCacheItems)
                {
                    // Add throws on a repeated identifier, which takes the failure path below.
                    this.cacheEntries.Add(fileCacheItem.Value, fileCacheItem);
                }
            }
            catch
            {
                // Any fault in reading, decrypting or parsing lands here, and the index file is
                // then deleted so the next save writes a new one.
                failed = true;
            }

            if (failed)
            {
                await this.DeleteFileAsync("_index");
            }
        }

        private void RemoveOrphanedFiles()
        {
            string[] files = Directory.GetFiles(this.cachePath);

            // Holds the file names that loaded entries point to; any other file in the directory
            // has no entry and is queued for deletion.
            HashSet<string> filesInCache = new HashSet<string>(this.cacheEntries.Select(x => x.Value.Key));

            List<string> expiredFiles = new List<string>();

            for (int i = 0; i < files.Length; i++)
            {
                string fileName = Path.GetFileName(files[i]);
                if (fileName == "_index")
                {
                    continue;
                }

                if (!filesInCache.Contains(fileName))
                {
                    expiredFiles.Add(fileName);
                }
            }

            this.EnqueueForDeletion(expiredFiles);
        }

        private void RemoveExpiredEntries()
        {
            if (!this.expirationLimit.HasValue)
            {
                return;
            }

            // Materialized with ToArray before the removals, so the loop below does not change the
            // collection it is still reading.
            CacheEntry2<T>[] expiredItems = this.cacheEntries.Values
                .Where(this.IsExpired)
                .ToArray();

            for (int i = 0; i < expiredItems.Length; i++)
            {
                CacheEntry2<T> cacheItem = expiredItems[i];
                _ = this.cacheEntries.Remove(cacheItem.Value);
            }

            this.EnqueueForDeletion(expiredItems.Select(i => i.Key));
        }

        private void TrimToSizeLimit()
        {
            if (!this.sizeLimit.HasValue)
            {
                return;
            }

            // Entries are kept in ascending Age order until the limit is reached. For a limit of
            // 100 and sizes 40, 50, 30, 10 in that order: 40 and 50 give 90, 30 would make 120 and
            // is removed, and 10 makes 100 and is kept.
            IOrderedEnumerable<CacheEntry2<T>> orderedFileCacheItems = this.cacheEntries.Values.OrderBy(i => i.Age);

            long totalSize = 0;
            List<CacheEntry2<T>> itemsToRemove = new List<CacheEntry2<T>>();

            foreach (CacheEntry2<T> cacheItem in orderedFileCacheItems)
            {
                long newSize = totalSize + cacheItem.Size;

                if (newSize <= this.sizeLimit)
                {
                    totalSize = newSize;
                }
                else
                {
                    itemsToRemove.Add(cacheItem);
                    _ = this.cacheEntries.Remove(cacheItem.Value);
                }
            }

            this.EnqueueForDeletion(itemsToRemove.Select(i => i.Key));
        }

        private void EnqueueForDeletion(IEnumerable<string> fileNames)
        {
            foreach (string fileName in fileNames)
            {
                this.deletionQueue.Enqueue(fileName);
            }
        }

        private async Task FetchAndStoreAsync(T identifier, CancellationToken cancellationToken)
        {
            try
            {
                // The "N" format gives 32 hex digits with no dashes, a new file name for each
                // download.
                string downloadedTempFileName = Guid.NewGuid().ToString("N");
                string fileName = Path.Combine(this.cachePath, downloadedTempFileName);

                // The download is encrypted as a stream and written straight to disk, so only
                // encrypted bytes are ever stored.
                using (Stream responseStream = await this.remoteSource.Value.DownloadAsync(identifier, cancellationToken))
                {
                    using (Stream encryptedStream = await this.cipher.Value.EncryptAsync(responseStream))
                    {
                        using (FileStream fileStream = File.Create(fileName))
                        {
                            await encryptedStream.CopyToAsync(fileStream);
                        }
                    }
                }

                // Only after the file is fully written is the entry recorded and the waiting
                // callers notified.
                await this.CommitEntryAsync(identifier, downloadedTempFileName);
            }
            catch (Exception e)
            {
                // A failure in downloading, encrypting or writing goes to every waiting caller's
                // error handler.
                this.NotifyRequestFailed(identifier, e);
            }
        }

        private async Task CommitEntryAsync(T identifier, string fileName)
        {
            DateTime now = DateTime.UtcNow;

            CacheEntry2<T> newFileDetails = new CacheEntry2<T>
            {
                Value = identifier,
                Key = fileName,
                LastAccessed = now,
                Created = now,
                Size = new FileInfo(Path.Combine(this.cachePath, fileName)).Length,
            };

            this.cacheEntries[identifier] = newFileDetails;

            this.isDirty = true;

            // The bag is taken out of pendingRequests under the lock, so callers arriving after
            // this point start a new request.
            if (this.pendingRequests.TryGetValue(identifier, out ConcurrentBag<WriteHandlers<T>>? actionList))
            {
                lock (this.pendingRequests)
                {
                    _ = this.pendingRequests.Remove(identifier);
                }

                await Task.WhenAll(actionList
                    .Select(async action =>
                    {
                        Action<T, Stream> writeAction = action.WriteAction;
                        try
                        {
                            // Each caller gets its own decrypting stream over the file. A failure
                            // opening it goes only to that caller's error handler.
                            Stream cachedStream = await this.OpenCachedFileAsync(fileName);
                            writeAction(identifier, cachedStream);
                        }
                        catch (Exception e)
                        {
                            action.ErrorAction(identifier, e);
                        }
                    }));
            }
        }

        private void NotifyRequestFailed(T identifier, Exception exception)
        {
            ConcurrentBag<WriteHandlers<T>>? actionList;
            lock (this.pendingRequests)
            {
                if (!this.pendingRequests.TryGetValue(identifier, out actionList))
                {
                    return;
                }

                _ = this.pendingRequests.Remove(identifier);
            }

            // Handlers are called outside the lock, after the bag has been detached.
            foreach (WriteHandlers<T> action in actionList)
            {
                action.ErrorAction(identifier, exception);
            }
        }

        private async Task ReadCachedFileAsync(CacheEntry2<T> cacheItem, SemaphoreSlim syncLock, Action<T, Stream> completedAction, Action<T, Exception> errorAction)
        {
            try
            {
                Stream stream = await this.OpenCachedFileAsync(cacheItem.Key);
                completedAction(cacheItem.Value, stream);
            }
            catch (Exception e)
            {
                errorAction(cacheItem.Value, e);
            }
            finally
            {
                syncLock.Release();
            }
        }

        private SemaphoreSlim AcquireFileLock(string fileName)
        {
            // If a lock already exists for this name, wait until it is free, then replace it with
            // a new semaphore, which is returned unheld.
            if (this.fileLocks.ContainsKey(fileName))
            {
                SemaphoreSlim exisitingSemaphore = this.fileLocks[fileName];
                exisitingSemaphore.Wait();
                exisitingSemaphore.Release();
                _ = this.fileLocks.Remove(fileName);
            }

            SemaphoreSlim syncLock = new SemaphoreSlim(1);
            this.fileLocks[fileName] = syncLock;
            return syncLock;
        }

        private async Task<Stream> OpenCachedFileAsync(string cachedFileName)
        {
            string fileName = Path.Combine(this.cachePath, cachedFileName);

            // The FileStream is disposed when this block exits, after DecryptAsync has returned
            // its stream.
            using (FileStream fileStream = File.OpenRead(fileName))
            {
                return await this.cipher.Value.DecryptAsync(fileStream);
            }
        }

        private void StartFlushTimer()
        {
            TimeSpan period = TimeSpan.FromSeconds(1);
            // Both time arguments are one second, so the flush runs about once a second.
            this.flushTimer = new CountdownTimer(this.OnFlushTimer, null, period, period);
        }

        private async void OnFlushTimer(object? state)
        {
            // If a flush is still running from an earlier tick, this tick is skipped.
            if (Interlocked.CompareExchange(ref this.isFlushing, 1, 0) != 0)
            {
                return;
            }

            try
            {
                await this.FlushAsync();
            }
            finally
            {
                _ = Interlocked.Exchange(ref this.isFlushing, 0);
            }
        }

        private async Task SaveIndexAsync()
        {
            if (!this.isDirty)
            {
                return;
            }

            // The entries are copied and isDirty is cleared before the write, so a change made
            // during the write sets isDirty again and is saved on a later flush.
            List<CacheEntry2<T>> fileCacheItems = this.cacheEntries.Values.ToList();

            this.isDirty = false;

            try
            {
                string response = JsonConvert.SerializeObject(fileCacheItems);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (StreamWriter writer = new StreamWriter(memoryStream))
                    {
                        writer.Write(response);
                        await writer.FlushAsync();

                        // The writer is flushed and the stream rewound so that encryption reads
                        // the whole JSON text from the start.
                        memoryStream.Seek(0, SeekOrigin.Begin);

                        using (Stream encryptedStream = await this.cipher.Value.EncryptAsync(memoryStream))
                        {
                            using (FileStream fileStream = File.Create(this.IndexFilePath))
                            {
                                await encryptedStream.CopyToAsync(fileStream);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Drains the queue before starting deletes, so names queued during the deletes wait for
        /// the next flush.
        /// </summary>
        private void DeleteQueuedFiles()
        {
            List<string> fileNames = new List<string>();
            while (this.deletionQueue.TryDequeue(out string? fileName))
            {
                fileNames.Add(fileName);
            }

            // DeleteQueuedFile is async void, so each delete starts here and is not awaited, and
            // FlushAsync can return before the files are gone.
            Parallel.ForEach(fileNames, this.DeleteQueuedFile);
        }

        private async Task DeleteFileAsync(string fileName)
        {
            // Waits for any current reader of this file before creating the lock that the next
            // line takes.
            SemaphoreSlim syncLock = this.AcquireFileLock(fileName);

            try
            {
                await syncLock.WaitAsync();

                string filePath = Path.Combine(this.cachePath, fileName);
                if (File.Exists(filePath))
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch
                    {
                        // ignored.
                    }
                }
            }
            finally
            {
                // The lock entry is dropped after the delete, so the next AcquireFileLock for this
                // name creates a new one.
                this.fileLocks.Remove(fileName);
                syncLock.Release();
            }
        }

        private async Task RunInitializationAsync()
        {
            try
            {
                await this.InitializeAsync();
            }
            finally
            {
                // Runs even if initialization throws, so waiters are released and the cache starts
                // with whatever was loaded.
                this.isInitialized = true;
                this.indexLock.Release();
            }
        }

        private bool IsExpired(CacheEntry2<T> fi)
        {
            // Only called when expirationLimit has a value, because RemoveExpiredEntries returns
            // early otherwise.
            return fi.Age > this.expirationLimit!.Value;
        }

        private async void DeleteQueuedFile(string fileName)
        {
            await this.DeleteFileAsync(fileName);
        }
    }
}

/*
 * Keeps a local on-disk cache of downloaded files. Each file is stored encrypted under a random
 * name in one directory and tracked by an in-memory index keyed by identifier; the index itself is
 * saved as encrypted JSON. A request either reads a cached file or joins a per-identifier queue,
 * so only one download runs per identifier and every queued callback is served when that download
 * ends or fails. A background startup loads the index and queues orphaned and stale files while
 * indexLock is held, and the public methods wait for it first. FlushAsync, driven by the timer
 * that startup creates, writes the index when it has changed, evicts entries by age and total
 * size, and deletes queued files under per-file semaphores.
 */
namespace App.Claims;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

/// <summary>
/// File store implementation.
/// </summary>
/// <typeparam name="T">File identifier type.</typeparam>
internal sealed class FileCacheStore<T> : IFileCache<T>, IDisposable
{
    /// <summary>
    /// The index filename.
    /// </summary>
    private const string IndexFilename = "_index";

    private readonly Lazy<IFileDownloader<T>> downloader;
    private readonly Lazy<ICipherService> encryptionDecorator;
    private readonly string directory;
    private readonly long? maximumSize;
    private readonly TimeSpan? maximumAge;
    /// <summary>
    /// Maps each identifier to its entry; the entry's Key is the random file name on disk.
    /// </summary>
    private readonly IDictionary<T, CacheEntry2<T>> index = new ConcurrentDictionary<T, CacheEntry2<T>>();
    /// <summary>
    /// Callbacks waiting on a running download, per identifier. A key being present means that
    /// identifier's download has been started. Lookup, add and removal all happen under a lock on
    /// this dictionary.
    /// </summary>
    private readonly IDictionary<T, ConcurrentBag<StreamCallbacks<T>>> requestQueue = new ConcurrentDictionary<T, ConcurrentBag<StreamCallbacks<T>>>();
    /// <summary>
    /// Per-file semaphores keyed by disk file name. AcquireFileLock replaces an entry, and a read
    /// miss or a deletion removes it.
    /// </summary>
    private readonly IDictionary<string, SemaphoreSlim> fileLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
    /// <summary>
    /// Disk file names waiting to be deleted by the next flush.
    /// </summary>
    private readonly ConcurrentQueue<string> deletionQueue = new ConcurrentQueue<string>();
    /// <summary>
    /// Held from construction until startup finishes, so it acts as the initialization gate; after
    /// that it serialises flushes.
    /// </summary>
    private readonly SemaphoreSlim indexLock = new SemaphoreSlim(1);
    /// <summary>
    /// Is 1 while a timer-triggered flush runs and 0 otherwise, so overlapping ticks are skipped.
    /// </summary>
    private int flushCounter;
    private bool initialized;
    private TimeoutCancellationSource? indexWriteTimer;
    /// <summary>
    /// Set whenever the index is modified; volatile because request threads write it and the flush
    /// reads it.
    /// </summary>
    private volatile bool indexChanged;

    /// <summary>
    /// Initializes a new instance of the <see cref="FileCacheStore{T}"/> class.
    /// </summary>
    /// <param name="downloader">The file downloader.</param>
    /// <param name="encryptionDecorator">The encryption decorator.</param>
    /// <param name="directory">The local directory for files.</param>
    /// <param name="maximumSize">Maximum cache size.</param>
    public FileCacheStore(
        Lazy<IFileDownloader<T>> downloader,
        Lazy<ICipherService> encryptionDecorator,
        string directory,
        long maximumSize)
        : this(downloader, encryptionDecorator, directory, maximumSize, default)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FileCacheStore{T}"/> class.
    /// </summary>
    /// <param name="downloader">The file downloader.</param>
    /// <param name="encryptionDecorator">The encryption decorator.</param>
    /// <param name="directory">The local directory for files.</param>
    /// <param name="maximumAge">Maximum cache age.</param>
    public FileCacheStore(
        Lazy<IFileDownloader<T>> downloader,
        Lazy<ICipherService> encryptionDecorator,
        string directory,
        TimeSpan maximumAge)
        : this(downloader, encryptionDecorator, directory, default, maximumAge)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FileCacheStore{T}"/> class.
    /// </summary>
    /// <param name="downloader">The file downloader.</param>
    /// <param name="encryptionDecorator">The encryption decorator.</param>
    /// <param name="directory">The local directory for files.</param>
    /// <param name="maximumSize">Maximum cache size.</param>
    /// <param name="maximumAge">Maximum cache age.</param>
    public FileCacheStore(
        Lazy<IFileDownloader<T>> downloader,
        Lazy<ICipherService> encryptionDecorator,
        string directory,
        long? maximumSize,
        TimeSpan? maximumAge)
    {
        // Without either limit, both eviction passes in FlushAsync would return at once, so at
        // least one limit is required.
        if (maximumSize == null && maximumAge == null)
        {
            throw new ApplicationException("At least maximumSize or maximumAge must be non-null.");
        }

        this.downloader = downloader ?? throw new ArgumentNullException(nameof(downloader));
        this.encryptionDecorator = encryptionDecorator ?? throw new ArgumentNullException(nameof(encryptionDecorator));
        this.directory = directory ?? throw new ArgumentNullException(nameof(directory));
        this.maximumSize = maximumSize;
        this.maximumAge = maximumAge;

        // Taken here, before StartupAsync is started, so any call made right after construction
        // blocks until the index is loaded; StartupAsync releases it.
        this.indexLock.Wait();
        this.EnsureDirectoryExists();

        // Startup runs on the thread pool and is not awaited here.
        _ = Task.Run(this.StartupAsync);
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="FileCacheStore{T}"/> class.
    /// </summary>
    ~FileCacheStore()
    {
        // Dispose(false) returns at once, so finalization touches no managed objects.
        this.Dispose(false);
    }

    /// <summary>
    /// Gets the absolute path of the index file.
    /// </summary>
    private string IndexPath => Path.Combine(this.directory, IndexFilename);

    /// <inheritdoc/>
    public async Task<Stream> RequestFileAsync(T identifier)
    {
        await this.WaitForInitializationAsync();

        // RunContinuationsAsynchronously keeps the awaiting caller's continuation off the thread
        // that invokes the callback, such as a download or read task.
        var taskCompletionSource = new TaskCompletionSource<Stream>(TaskCreationOptions.RunContinuationsAsynchronously);

        // Adapts the callback overload; the identifier passed to each callback is ignored.
        this.RequestFile(
            identifier,
            (_, stream) => taskCompletionSource.TrySetResult(stream),
            (_, ex) => taskCompletionSource.TrySetException(ex!));

        return await taskCompletionSource.Task;
    }

    /// <inheritdoc/>
    public void RequestFile(T identifier, Action<T, Stream> onSuccess, Action<T, Exception> onException)
    {
        // Blocks the calling thread itself, not just a task, until startup completes.
        this.WaitForInitialization();

        if (this.index.TryGetValue(identifier, out var entry))
        {
            // Acquire file lock.
            var locker = this.AcquireFileLock(entry.Key);
            // Marks the index dirty so the refreshed Created value set below is saved at the next
            // index write.
            this.indexChanged = true;

            // Wait for any in-progress file operations to complete.
            locker.Wait();

            // Check file once more.
            if (File.Exists(Path.Combine(this.directory, entry.Key)))
            {
                // In store - read file and release lock.
                entry.Created = DateTime.UtcNow;
                // The file lock stays held until ReadAndNotifyAsync finishes, so a deletion of the
                // same file waits for the read.
                _ = Task.Run(() => this.ReadAndNotifyAsync(entry, locker, onSuccess, onException));
                return;
            }

            // Not in store - remove from index and release lock.
            this.index.Remove(identifier);
            // The file is gone, so its entry and lock are dropped and the request falls through to
            // a fresh download.
            this.fileLocks.Remove(entry.Key);
            locker.Release();
        }

        var queueItem = new StreamCallbacks<T>(onSuccess, onException);

        // Makes the lookup and add atomic with the removal in FulfillQueuedRequestsAsync and
        // FailQueuedRequests, so a callback is never added to a bag that has already been taken.
        lock (this.requestQueue)
        {
            if (this.requestQueue.TryGetValue(identifier, out var queueItems))
            {
                // A download for this identifier is already running; this callback is served when
                // it ends.
                queueItems.Add(queueItem);
            }
            else
            {
                // First request for this identifier: creates the queue and starts the only
                // download for it.
                var queueItemStart = new ConcurrentBag<StreamCallbacks<T>> { queueItem };
                this.requestQueue.Add(identifier, queueItemStart);

                // Not awaited; the caller learns the outcome only through its callbacks.
                _ = Task.Run(async () => await this.DownloadAsync(identifier, CancellationToken.None));
            }
        }
    }

    /// <inheritdoc/>
    public async Task RemoveFileAsync(T identifier, bool removeFile = false)
    {
        await this.WaitForInitializationAsync();

        // Unknown identifiers are ignored.
        if (!this.index.TryGetValue(identifier, out var entry))
        {
            return;
        }

        // Only the deletion is queued; without removeFile the file is deleted at the next
        // FlushAsync.
        this.deletionQueue.Enqueue(entry.Key);
        this.index.Remove(identifier);
        this.indexChanged = true;

        if (removeFile)
        {
            await this.FlushAsync();
        }
    }

    /// <inheritdoc/>
    public async Task ClearAsync(bool clearStorage = false)
    {
        await this.WaitForInitializationAsync();

        // On a ConcurrentDictionary, Values returns a snapshot, so it still holds every entry
        // after the Clear below.
        var entries = this.index.Values;

        this.index.Clear();

        foreach (var entry in entries)
        {
            this.deletionQueue.Enqueue(entry.Key);
        }

        this.indexChanged = true;

        if (clearStorage)
        {
            await this.FlushAsync();
        }
    }

    /// <inheritdoc/>
    public async Task FlushAsync()
    {
        // Serialises flushes with each other and with startup, which holds this lock until loading
        // is done.
        await this.indexLock.WaitAsync();

        try
        {
            await this.WriteIndexAsync();
            this.QueueStaleOfflineFilesForDeletion();
            this.QueueExcessOfflineFilesForDeletion();
            // Runs last, so it also deletes the names queued by the two passes above and by
            // RemoveFileAsync or ClearAsync.
            this.ProcessDeletionQueue();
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

    private void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        // Disposes the flush timer and clears the field, so a second Dispose has nothing left to
        // dispose.
        this.indexWriteTimer?.Dispose();
        this.indexWriteTimer = null;
    }

    private async Task StartupAsync()
    {
        try
        {
            await this.InitializeAsync();
        }
        finally
        {
            // Done in finally, so a failed load still unblocks waiting callers, which then see
            // whatever the index holds.
            this.initialized = true;
            this.indexLock.Release();
        }
    }

    private async Task InitializeAsync()
    {
        await this.LoadIndexAsync();

        // Orphans are found by comparing against the loaded index, so the index must be loaded
        // first.
        this.QueueOrphanedFilesForDeletion();
        this.QueueStaleOfflineFilesForDeletion();

        // Reset before the timer starts, so the first flush writes the index only if a later
        // change sets the flag again.
        this.indexChanged = false;
        this.StartIndexWriteTimer();
    }

    private async Task WaitForInitializationAsync()
    {
        // Fast path once startup has finished; before that, waiting on and releasing indexLock
        // returns as soon as startup releases it.
        if (this.initialized)
        {
            return;
        }

        await this.indexLock.WaitAsync();
        this.indexLock.Release();
    }

    private void WaitForInitialization()
    {
        if (this.initialized)
        {
            return;
        }

        // Blocking variant, used by the synchronous RequestFile.
        this.indexLock.Wait();
        this.indexLock.Release();
    }

    private void EnsureDirectoryExists()
    {
        if (!Directory.Exists(this.directory))
        {
            Directory.CreateDirectory(this.directory);
        }
    }

    private async Task LoadIndexAsync()
    {
        var failed = false;

        try
        {
            // Open existing index.
            if (File.Exists(this.IndexPath))
            {
                using var fileStream = File.OpenRead(this.IndexPath);
                // The index file is decrypted with the same cipher service used to write it.
                using var decryptedStream = await this.encryptionDecorator.Value.DecryptAsync(fileStream);

                // Read the stream content to string and deserialize the index.
                using var streamReader = new StreamReader(decryptedStream);
                var content = await streamReader.ReadToEndAsync();
                // Each entry is keyed by its Value, so a duplicate Value makes Add throw, and the
                // whole load counts as failed.
                var newIndex = JsonConvert.DeserializeObject<List<CacheEntry2<T>>>(content);

                this.index.Clear();

                // A JSON null deserializes to null here, so this loop throws and the catch below
                // handles it.
                foreach (var storeIndexEntry in newIndex!)
                {
                    this.index.Add(storeIndexEntry.Value, storeIndexEntry);
                }
            }
        }
        catch (Exception)
        {
            // The index is corrupt; it is removed below.
            failed = true;
        }

        if (failed)
        {
            // Deletes the file named by StringTable3.Get(61489), using the same locked path as
            // other deletions.
            await this.OffloadFileAsync(StringTable3.Get(61489));
        }
    }

    private void QueueOrphanedFilesForDeletion()
    {
        // Every directory file whose name matches no entry's Key is queued, except the one named
        // StringTable3.Get(61800). This includes files left by downloads whose index entry was
        // never saved.
        var files = Directory.GetFiles(this.directory);
        var knownFiles = new HashSet<string>(this.index.Select(pair => pair.Value.Key));
        var orphans = new List<string>();

        foreach (var file in files)
        {
            var fileName = Path.GetFileName(file);
            if (fileName == StringTable3.Get(61800))
            {
                continue;
            }

            if (!knownFiles.Contains(fileName))
            {
                orphans.Add(fileName);
            }
        }

        this.QueueOfflineFileForDeletion(orphans);
    }

    private bool IsStaleIndexEntry(CacheEntry2<T> entry)
    {
        // Only called when maximumAge has a value, which QueueStaleOfflineFilesForDeletion checks
        // first.
        return entry.Age > this.maximumAge!.Value;
    }

    private async Task WriteIndexAsync()
    {
        if (!this.indexChanged)
        {
            return;
        }

        var entries = this.index.Values.ToList();

        // The flag is cleared before serializing, so a change made while the file is written sets
        // it again and triggers another write.
        this.indexChanged = false;

        // Store index as file.
        try
        {
            // Serialized to JSON and encrypted, then written over any existing index file by
            // File.Create. Errors are swallowed.
            var indexContent = JsonConvert.SerializeObject(entries);

            using MemoryStream ms = new();
            using StreamWriter writer = new(ms);
            await writer.WriteAsync(indexContent);
            await writer.FlushAsync();
            ms.Seek(0, SeekOrigin.Begin);

            using var encryptedStream = await this.encryptionDecorator.Value.EncryptAsync(ms);
            using var fileStream =
                File.Create(this.IndexPath);
            await encryptedStream.CopyToAsync(fileStream);
        }
        catch (Exception)
        {
            // If storing index fails, it just means we'll lose track of what's in the cache.
        }
    }

    private void StartIndexWriteTimer()
    {
        var interval = TimeSpan.FromSeconds(1);
        // OnIndexWriteTimer is the callback, and the one-second interval is passed for both timing
        // arguments.
        this.indexWriteTimer = new TimeoutCancellationSource(this.OnIndexWriteTimer, null, interval, interval);
    }

    private async void OnIndexWriteTimer(object? state)
    {
        // Only one timer flush runs at a time: if the counter is already 1, this tick returns
        // instead of queueing on indexLock.
        if (Interlocked.CompareExchange(ref this.flushCounter, 1, 0) != 0)
        {
            return;
        }

        try
        {
            await this.FlushAsync();
        }
        finally
        {
            // Reset in finally, so a failed flush does not block later ticks.
            Interlocked.Exchange(ref this.flushCounter, 0);
        }
    }

    private void ProcessDeletionQueue()
    {
        var fileNames = new List<string>();
        // Drains everything queued so far; names queued later wait for the next flush.
        while (this.deletionQueue.TryDequeue(out var fileName))
        {
            fileNames.Add(fileName);
        }

        // Deletions of different files run in parallel, each under its own file lock; ForEach
        // returns once each call has started.
        Parallel.ForEach(fileNames, this.OffloadQueuedFile);
    }

    private void QueueStaleOfflineFilesForDeletion()
    {
        if (!this.maximumAge.HasValue)
        {
            return;
        }

        var entries = this.index.Values;
        // ToArray fixes the stale set before any removal, so the index is not changed while Where
        // enumerates it.
        var staleEntries = entries.Where(this.IsStaleIndexEntry).ToArray();

        for (var i = 0; i < staleEntries.Length; i++)
        {
            var entry = staleEntries[i];
            this.index.Remove(entry.Value);
        }

        this.QueueOfflineFileForDeletion(staleEntries.Select(e => e.Key));
    }

    private void QueueExcessOfflineFilesForDeletion()
    {
        if (!this.maximumSize.HasValue)
        {
            return;
        }

        // Entries are kept youngest first until the running total would exceed the limit; with a
        // limit of 100 and sizes 60, 50, 30 in that order, 60 and 30 are kept and 50 is queued
        // and removed from the index.
        var entries = this.index.Values.OrderBy(e => e.Age);
        long totalAllocated = 0;

        var queue = new List<CacheEntry2<T>>();

        foreach (var entry in entries)
        {
            // Entries of size 0 always fit; with a limit of 0, every entry larger than 0 is
            // evicted.
            var newAllocated = totalAllocated + entry.Size;
            if (newAllocated <= this.maximumSize.Value)
            {
                totalAllocated = newAllocated;
            }
            else
            {
                queue.Add(entry);
                // OrderBy buffers all values before yielding the first one, so removing from the
                // index here does not disturb the loop.
                this.index.Remove(entry.Value);
            }
        }

        this.QueueOfflineFileForDeletion(queue.Select(e => e.Key));
    }

    private void QueueOfflineFileForDeletion(IEnumerable<string> queue)
    {
        foreach (var identifier in queue)
        {
            this.deletionQueue.Enqueue(identifier);
        }
    }

    private async Task DownloadAsync(T identifier, CancellationToken cancellationToken)
    {
        try
        {
            // A new random name of 32 hex digits without hyphens, so the disk name carries nothing
            // of the identifier and each download writes a new file.
            var filename = Guid.NewGuid().ToString("N");
            var fullPath = Path.Combine(this.directory, filename);

            // Download file, encrypt it and write it to disk.
            using (var plainStream = await this.downloader.Value.DownloadAsync(identifier, cancellationToken))
            using (var encryptedStream = await this.encryptionDecorator.Value.EncryptAsync(plainStream))
            using (var tmpFile = File.Create(fullPath))
            {
                // The using block closes the file before FulfillQueuedRequestsAsync reads its
                // length and reopens it.
                await encryptedStream.CopyToAsync(tmpFile);
            }

            // Add index entry and fulfill the requests queued for this file.
            await this.FulfillQueuedRequestsAsync(identifier, filename);
        }
        catch (Exception ex)
        {
            // A failure while downloading, encrypting, writing or creating the entry fails every
            // queued callback. A partly written file is not in the index, so it is queued as an
            // orphan at the next startup.
            this.FailQueuedRequests(identifier, ex);
        }
    }

    private async Task FulfillQueuedRequestsAsync(T identifier, string filename)
    {
        // Created and LastAccessed share one timestamp. Size is the encrypted file's length, which
        // is what the size limit counts.
        var dateTime = DateTime.UtcNow;

        var entry = new CacheEntry2<T>
        {
            Value = identifier,
            Key = filename,
            LastAccessed = dateTime,
            Created = dateTime,
            Size = new FileInfo(Path.Combine(this.directory, filename)).Length,
        };

        // Add index entry.
        this.index[identifier] = entry;

        this.indexChanged = true;

        // Determine the requests we need to fulfill.
        ConcurrentBag<StreamCallbacks<T>>? requestQueue;
        lock (this.requestQueue)
        {
            // If no callbacks are waiting, the new entry is still kept in the index.
            if (!this.requestQueue.TryGetValue(identifier, out requestQueue))
            {
                return;
            }

            // Stop queueing requests for this file.
            this.requestQueue.Remove(identifier);
        }

        // Each callback gets its own decrypted stream, opened concurrently without a file lock. If
        // a success handler throws, the error handler of the same pair is also called.
        var tasks = requestQueue.Select(
            async pair =>
            {
                try
                {
                    var decrypted = await this.OpenFileAsync(filename);

                    pair.StreamHandler(identifier, decrypted);
                }
                catch (Exception ex)
                {
                    pair.ErrorHandler(identifier, ex);
                }
            });

        // Execute all tasks.
        await Task.WhenAll(tasks);
    }

    private void FailQueuedRequests(T identifier, Exception exception)
    {
        ConcurrentBag<StreamCallbacks<T>>? requestQueue;
        // Same locking rule as in RequestFile: the bag is taken out under the lock, and its
        // handlers run outside it.
        lock (this.requestQueue)
        {
            if (!this.requestQueue.TryGetValue(identifier, out requestQueue))
            {
                return;
            }

            this.requestQueue.Remove(identifier);
        }

        foreach (var pair in requestQueue)
        {
            pair.ErrorHandler(identifier, exception);
        }
    }

    /// <summary>
    /// Releases the file lock taken in RequestFile whatever the outcome. An exception thrown by
    /// onSuccess also reaches onException.
    /// </summary>
    private async Task ReadAndNotifyAsync(
        CacheEntry2<T> entry,
        SemaphoreSlim locker,
        Action<T, Stream> onSuccess,
        Action<T, Exception> onException)
    {
        try
        {
            var decryptedStream = await this.OpenFileAsync(entry.Key);

            // Report success.
            onSuccess(entry.Value, decryptedStream);
        }
        catch (Exception e)
        {
            onException(entry.Value, e);
        }
        finally
        {
            locker.Release();
        }
    }

    private async Task<Stream> OpenFileAsync(string filename)
    {
        // The raw file stream is disposed when this method returns; the caller owns the stream
        // that DecryptAsync returned.
        using var fileStream = File.OpenRead(Path.Combine(this.directory, filename));
        return await this.encryptionDecorator.Value.DecryptAsync(fileStream);
    }

    /// <summary>
    /// Adapter for Parallel.ForEach, which calls it without awaiting the deletion it starts.
    /// </summary>
    private async void OffloadQueuedFile(string identifier)
    {
        await this.OffloadFileAsync(identifier);
    }

    private async Task OffloadFileAsync(string identifier)
    {
        // Acquire file lock.
        var locker = this.AcquireFileLock(identifier);
        try
        {
            // Waits for any read holding this file's lock to finish before deleting.
            await locker.WaitAsync();

            // Remove file. Failure is ok: it's just a cache.
            var destination = Path.Combine(this.directory, identifier);
            if (File.Exists(destination))
            {
                try
                {
                    // Delete errors, such as the file still being open elsewhere, are swallowed
                    // and the file is left behind.
                    File.Delete(destination);
                }
                catch
                {
                    // Ignored.
                }
            }
        }
        finally
        {
            // Release file lock.
            this.fileLocks.Remove(identifier);
            // The lock entry is dropped first, so the next AcquireFileLock for this name creates a
            // fresh semaphore.
            locker.Release();
        }
    }

    /// <summary>
    /// The caller owns the returned semaphore: it waits on it before touching the file and releases
    /// it afterwards. Any earlier lock for the same name is waited on, released and replaced, and
    /// that wait blocks the thread.
    /// </summary>
    private SemaphoreSlim AcquireFileLock(string identifier)
    {
        // Wait for any operation holding the current lock of the file to finish.
        if (this.fileLocks.ContainsKey(identifier))
        {
            var lockFromQueue = this.fileLocks[identifier];
            lockFromQueue.Wait();
            lockFromQueue.Release();
            this.fileLocks.Remove(identifier);
        }

        // Create new lock for file.
        var locker = new SemaphoreSlim(1);
        this.fileLocks[identifier] = locker;
        return locker;
    }
}

/*
 * Keeps an array of stored items as one encrypted JSON file in the documents folder. Reads decrypt
 * and deserialize the file, writes encrypt already-serialized text and replace the file, and
 * deletes remove it. All three wait on one static semaphore and log failures rather than throw
 * them.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Android file repository.
    /// </summary>
    /// <typeparam name="T">Type to be stored in the file system.</typeparam>
    internal sealed class EncryptedFileStore<T> : FileStore<T>
    {
        /// <summary>
        /// Static, so every instance with the same T shares this gate, even with different file
        /// names; a count of 1 lets only one read, write or delete run at a time.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);

        private readonly Lazy<ICipherService> cipher;

        private readonly string path;

        public EncryptedFileStore(string fileName, Lazy<IExceptionLogger> exceptionLogger, Lazy<ICipherService> cipher)
            : base(exceptionLogger)
        {
            this.cipher = cipher;
            this.path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), fileName);
        }

        protected override async Task<FileStore<T>.StoredItem[]> ReadFileAsync()
        {
            await Semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                // A missing file falls through to the empty array, the same result the catch gives
                // for a decryption or parse failure.
                if (System.IO.File.Exists(this.path))
                {
                    using (var fs = System.IO.File.OpenRead(this.path))
                    {
                        using (var decryptedStream = await this.cipher.Value.DecryptAsync(fs).ConfigureAwait(false))
                        using (var stream = new StreamReader(decryptedStream))
                        {
                            var fileData = await stream.ReadToEndAsync().ConfigureAwait(false);
                            return JsonConvert.DeserializeObject<FileStore<T>.StoredItem[]>(fileData);
                        }
                    }
                }

                return new FileStore<T>.StoredItem[0];
            }
            catch (Exception ex)
            {
                await this.Logger.Value.LogHandledExceptionAsync(ex).ConfigureAwait(false);
                return new FileStore<T>.StoredItem[0];
            }
            finally
            {
                // Releasing in finally keeps an exception from leaving the gate held, which would
                // block every later call.
                Semaphore.Release();
            }
        }

        protected override async Task WriteFileAsync(string data)
        {
            await Semaphore.WaitAsync();

            try
            {
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream, Encoding.UTF8))
                {
                    await writer.WriteAsync(data);
                    // Flushing moves the UTF-8 text into the memory stream; the seek rewinds it,
                    // since writing left the position at the end.
                    await writer.FlushAsync();
                    stream.Seek(0L, SeekOrigin.Begin);
                    // File.Create truncates any existing file, so each write replaces the whole
                    // array.
                    using (var encryptedStream = await this.cipher.Value.EncryptAsync(stream))
                    using (var fileStream = System.IO.File.Create(this.path))
                    {
                        await encryptedStream.CopyToAsync(fileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the returned task completes normally even when
                // nothing was saved.
                await this.Logger.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                Semaphore.Release();
            }
        }

        protected override async Task DeleteFileAsync()
        {
            await Semaphore.WaitAsync();

            try
            {
                // File.Delete does nothing when the file is absent.
                System.IO.File.Delete(this.path);
            }
            catch (Exception ex)
            {
                await this.Logger.Value.LogHandledExceptionAsync(ex);
            }
            finally
            {
                Semaphore.Release();
            }
        }
    }
}

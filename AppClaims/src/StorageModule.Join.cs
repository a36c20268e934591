global using CoreModule = App.Claims.RegistrationModule;

namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.Framework.Shared.Diagnostics.Interfaces;

    /// <summary>
    /// The other version's names in StorageModule: its core module (the cipher and the exception logger) is the running
    /// RegistrationModule, and its queue store ServiceEntry&lt;T&gt; is the running EncryptedFileStore&lt;T&gt;, logging
    /// through the other version's ILoggingService.
    /// </summary>
    internal sealed class ServiceEntry<T> : IQueuePersistence<T>
    {
        private readonly EncryptedFileStore<T> store;

        public ServiceEntry(string fileName, Lazy<ILoggingService> logger, Lazy<IStreamCipher> cipher)
            => this.store = new EncryptedFileStore<T>(fileName, new Lazy<IExceptionLogger>(() => new Logger(logger.Value)), cipher);

        public Task<T[]> GetItemsAsync() => this.store.GetItemsAsync();

        public Task PersistItemsAsync(T[] items) => this.store.PersistItemsAsync(items);

        private sealed class Logger(ILoggingService logger) : IExceptionLogger
        {
            public Task LogHandledExceptionAsync(Exception exception) => logger.LogHandledExceptionAsync(exception);

            public void LogHandledException(Exception exception) => logger.LogHandledException(exception);
        }
    }
}

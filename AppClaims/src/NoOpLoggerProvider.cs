namespace App.Claims
{
    using System;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Provider for loggers that ignore all entries.
    /// </summary>
    internal sealed class NoOpLoggerProvider : ILoggerProvider, IDisposable
    {
        /// <inheritdoc/>
        public ILogger CreateLogger(string categoryName)
        {
            // Every call returns a new logger; nothing is cached, so the provider's Dispose has
            // nothing to release.
            return new NoOpLogger(categoryName);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
        }
    }
}

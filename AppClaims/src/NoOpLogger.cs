namespace App.Claims
{
    using System;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Logger that ignores all entries.
    /// </summary>
    internal sealed class NoOpLogger : ILogger, IDisposable
    {
        /// <summary>
        /// The category name is stored but never read.
        /// </summary>
        private readonly string categoryName;

        /// <summary>
        /// Initializes a new instance of the <see cref="NoOpLogger"/> class.
        /// </summary>
        /// <param name="categoryName">The category name.</param>
        public NoOpLogger(string categoryName)
        {
            this.categoryName = categoryName;
        }

        /// <inheritdoc/>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
        }

        /// <inheritdoc/>
        public bool IsEnabled(LogLevel logLevel)
        {
            // Reporting every level as enabled means callers still build state and messages, which
            // Log then drops.
            return true;
        }

        /// <inheritdoc/>
        public IDisposable BeginScope<TState>(TState state)
        {
            // The logger itself serves as the scope; its Dispose does nothing, so disposing a
            // scope never affects the logger.
            return this;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
        }
    }
}

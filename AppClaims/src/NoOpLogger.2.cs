/*
 * A logger that accepts every call and records nothing; its scopes and its disposal do nothing
 * either.
 */
using System;
using Microsoft.Extensions.Logging;

namespace App.Claims
{
    internal sealed class NoOpLogger : ILogger, IDisposable
    {
        private readonly string name;

        public NoOpLogger(string name)
        {
            this.name = name;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
        }

        /// <summary>
        /// This returns true for every level, yet Log discards each entry it is given.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        /// <summary>
        /// The logger itself serves as the scope object, so disposing the scope runs the empty
        /// Dispose.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state) => this;

        public void Dispose()
        {
        }
    }
}

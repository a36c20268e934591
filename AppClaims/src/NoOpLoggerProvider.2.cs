/*
 * Hands out a new discarding logger for each requested category name; disposing the provider does
 * nothing.
 */
using System;
using Microsoft.Extensions.Logging;

namespace App.Claims
{
    internal sealed class NoOpLoggerProvider : ILoggerProvider, IDisposable
    {
        public ILogger CreateLogger(string name)
        {
            return new NoOpLogger(name);
        }

        public void Dispose()
        {
        }
    }
}

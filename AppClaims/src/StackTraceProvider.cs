using System;

namespace App.Claims
{
    /// <inheritdoc />
    internal sealed class StackTraceProvider : IStackTraceProvider
    {
        /// <inheritdoc />
        public string GetStackTrace() => Environment.StackTrace;
    }
}

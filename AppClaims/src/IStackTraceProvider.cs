namespace App.Claims
{
    /// <summary>
    /// Exception stack trace service.
    /// </summary>
    internal interface IStackTraceProvider
    {
        /// <summary>
        /// Gets the stack trace.
        /// </summary>
        /// <returns>String stacktrace.</returns>
        string GetStackTrace();
    }
}

/*
 * Holds an error report that either wraps an exception or carries text details with a stack trace.
 * The text constructor extends the given trace with the current call stack. That stack comes from
 * an IStackTraceProvider resolved from the application's Autofac container and is filtered line by
 * line before it is added. If anything in that step throws, the trace stays as it was passed.
 */
using System;
using System.Linq;
using Autofac;

namespace App.Claims
{
    internal sealed class ErrorReport
    {
        /// <summary>
        /// Only the exception is kept, so Details and FullStackTrace stay null.
        /// </summary>
        public ErrorReport(object? sender, Exception? innerException)
        {
            InnerException = innerException;
        }

        public ErrorReport(object? sender, string details, string fullStackTrace)
        {
            InnerException = null;
            Details = details;
            FullStackTrace = fullStackTrace;
            AppendCurrentStackTrace();
        }

        public Exception? InnerException { get; }

        public string? Details { get; }

        public string? FullStackTrace { get; private set; }

        private void AppendCurrentStackTrace()
        {
            try
            {
                var stackTrace = AppModule.Container.Resolve<IStackTraceProvider>().GetStackTrace();
                stackTrace = FilterStackTrace(stackTrace);

                // A null or empty trace gets a fixed prefix; an existing trace gets a separator
                // before the new lines.
                if (string.IsNullOrEmpty(FullStackTrace))
                {
                    FullStackTrace = StringTable3.GetString(77453) + stackTrace;
                }
                else
                {
                    FullStackTrace = FullStackTrace + StringTable3.GetString(77988) + stackTrace;
                }
            }
            catch (Exception)
            {
            }
        }

        private static string FilterStackTrace(string stackTrace)
        {
            var lines = stackTrace.Split('\n', StringSplitOptions.None);
            var relevantLines = lines.Where(IsRelevantLine).ToArray();
            // Aggregate with no seed throws when every line was filtered out, and the caller's
            // catch then leaves FullStackTrace unchanged.
            return relevantLines.Aggregate(JoinLines);
        }

        private static bool IsRelevantLine(string line)
        {
            return !line.Contains(StringTable3.GetString(77963))
                   && !line.Contains(StringTable3.GetString(77945))
                   && !line.Contains(StringTable3.GetString(77869))
                   && !line.Contains(StringTable3.GetString(78824));
        }

        private static string JoinLines(string first, string second)
        {
            return first + StringTable3.GetString(78754) + second;
        }
    }
}

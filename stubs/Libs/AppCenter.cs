// Replacement for Microsoft.AppCenter.Crashes: there is no crash service to send to, so the reports stay in memory
// (Crashes.Reports), each with its attachments.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        /// <summary>
        /// The services passed in are ignored, and the only effect is that Configured becomes true,
        /// whereas the App Center SDK starts each service it is given.
        /// </summary>
        public static void Start(params Type[] services)
        {
            Configured = true;
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private set; }

        public string FileName { get; private set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public sealed record ErrorReportSent(Exception Exception, IDictionary<string, string> Properties, ErrorAttachmentLog[] Attachments);

    public static class Crashes
    {
        private static readonly List<ErrorReportSent> Sent = new List<ErrorReportSent>();

        /// <summary>
        /// This stub stores the callback but never invokes it, whereas the SDK calls it to add
        /// attachments to crash reports.
        /// </summary>
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        /// <summary>The handled errors reported so far, oldest first.</summary>
        public static IReadOnlyList<ErrorReportSent> Reports
        {
            get { lock (Sent) return Sent.ToArray(); }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            lock (Sent) Sent.Add(new ErrorReportSent(exception, properties, attachments ?? new ErrorAttachmentLog[0]));
        }
    }
}

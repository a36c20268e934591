/*
 * Message that describes an upload: a file name, byte counts, a status, a cancellation source and
 * the related claim item, all settable after construction.
 */
using System.Threading;
using Bravavel.Mobile.MyBravavel.Core.Messages;

namespace App.Claims
{
    internal sealed class UploadJob : PayloadHolder
    {
        /// <summary>
        /// Takes every field at once and stores the values without checks, so nothing ties
        /// BytesSent or BytesQueued to BytesTotal.
        /// </summary>
        public UploadJob(
            object? payload,
            string fileName,
            long bytesSent,
            long bytesTotal,
            long bytesQueued,
            UploadStatus status,
            CancellationTokenSource cancelSource,
            ClaimItem2 request)
            : base(payload)
        {
            FileName = fileName;
            BytesSent = bytesSent;
            BytesTotal = bytesTotal;
            BytesQueued = bytesQueued;
            Status = status;
            CancelSource = cancelSource;
            Request = request;
        }

        /// <summary>
        /// Status-only form: FileName, CancelSource and Request stay null, and all three byte
        /// counts stay 0.
        /// </summary>
        public UploadJob(object? payload, UploadStatus status) : base(payload)
        {
            Status = status;
        }

        public string? FileName { get; set; }

        public long BytesSent { get; set; }

        public long BytesTotal { get; set; }

        public long BytesQueued { get; set; }

        public UploadStatus Status { get; set; }

        public CancellationTokenSource? CancelSource { get; set; }

        public ClaimItem2? Request { get; set; }
    }
}

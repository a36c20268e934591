/*
 * Holds the state of one file attachment while it uploads: its local and display paths, size,
 * progress, status, a cancellation source and a linked ClaimItem2 entry. Most bound values change
 * through the base class's SetProperty, while the identifier, cancellation source, queue entry and
 * previous progress are assigned directly. GetContentType maps the file's extension to a MIME
 * type.
 */
using Bravavel.Mobile.MyBravavel.Core.Messages;
using Bravavel.Mobile.MyBravavel.Core.Services.FileProvider;
using System;
using System.IO;
using System.Threading;

namespace App.Claims
{
    public sealed class UploadItem : MessengerViewModelBase
    {
        /// <summary>
        /// New items start in the Uploading state until a caller assigns another status.
        /// </summary>
        private UploadStatus uploadStatus = UploadStatus.Uploading;
        private string id;
        private bool isPendingRemoval;

        /// <summary>
        /// Set by plain assignment rather than through SetProperty.
        /// </summary>
        public string Id
        {
            get => id;
            set => id = value;
        }

        public bool IsPendingRemoval
        {
            get => isPendingRemoval;
            set => SetProperty(ref isPendingRemoval, value);
        }

        private string path;

        public string Path
        {
            get => path;
            set => SetProperty(ref path, value);
        }

        private string displayPath;

        public string DisplayPath
        {
            get => displayPath;
            set => SetProperty(ref displayPath, value);
        }

        /// <summary>
        /// Falls back to Path when DisplayPath is null or empty; for example, DisplayPath "" and
        /// Path "/tmp/a.pdf" give "a.pdf".
        /// </summary>
        public string DisplayName =>
            System.IO.Path.GetFileName(string.IsNullOrEmpty(DisplayPath) ? Path : DisplayPath);


        private long fileSize;

        public long FileSize
        {
            get => fileSize;
            set => SetProperty(ref fileSize, value);
        }

        private float progress;

        public float Progress
        {
            get => progress;
            set => SetProperty(ref progress, value);
        }

        public UploadStatus UploadStatus
        {
            get => uploadStatus;
            set => SetProperty(ref uploadStatus, value);
        }

        private CancellationTokenSource cancellationToken;

        public CancellationTokenSource CancellationToken
        {
            get => cancellationToken;
            set => cancellationToken = value;
        }

        private ClaimItem2 uploadQueueItem;

        public ClaimItem2 UploadQueueItem
        {
            get => uploadQueueItem;
            set => uploadQueueItem = value;
        }

        private float oldProgress;

        /// <summary>
        /// Stored without SetProperty, unlike Progress, so setting it goes through no base-class
        /// handling.
        /// </summary>
        public float OldProgress
        {
            get => oldProgress;
            set => oldProgress = value;
        }

        public AttachmentSourceType AttachmentSource { get; set; }

        public string GetContentType()
        {
            // Strips the dot and lowercases the extension before matching, so "scan.JPG" yields
            // "image/jpeg"; an unlisted or missing extension returns string.Empty.
            return System.IO.Path.GetExtension(Path).Replace(".", "").ToLower() switch
            {
                "pdf" => "application/pdf",
                "jpg" or "jpeg" => "image/jpeg",
                "png" => "image/png",
                "gif" => "image/gif",
                "tiff" => "image/tiff",
                "tif" => "image/tiff",
                _ => string.Empty,
            };
        }
    }
}

/*
 * Loads the image for one PDF page into a RecyclerView item view in the background. Assigning a
 * new non-null Position starts a load. The load reads the page stream from the weakly held
 * PdfPageCache by index and decodes it to a bitmap. It then posts the bitmap to the main looper to
 * set on the ImageView. Each new load cancels the previous one through a shared
 * CancellationTokenSource, and Dispose cancels the pending one.
 */
using System.Diagnostics;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace App.Claims
{
    /// <summary>
    /// The ViewHolder for a single Pdf Page.
    /// </summary>
    public class ThumbnailViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Held weakly so this holder does not keep the page cache alive; if the cache has been
        /// collected, loads quietly do nothing.
        /// </summary>
        private readonly WeakReference<PdfPageCache> pdfPageAdapterWeakReference;
        /// <summary>
        /// Belongs to the current load and is replaced on every position change.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private int? position;

        /// <summary>
        /// Initializes a new instance of the <see cref="ThumbnailViewHolder"/> class.
        /// </summary>
        /// <param name="itemView">The view with the pdf image.</param>
        /// <param name="pdfPageAdapterWeakReference">Gives us a reference to access the items on demand.</param>
        public ThumbnailViewHolder(View itemView, WeakReference<PdfPageCache> pdfPageAdapterWeakReference)
            : base(itemView)
        {
            this.pdfPageAdapterWeakReference = pdfPageAdapterWeakReference;
        }

        /// <inheritdoc />
        #pragma warning disable CA1063
        public ThumbnailViewHolder(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
        #pragma warning restore CA1063

        /// <summary>
        /// Gets or sets the position of the page shown by this view holder.
        /// </summary>
        public int? Position
        {
            get => position;
            set
            {
                // Setting the same value again skips the reload. Setting null stores null and
                // leaves the current image as it is.
                if (position == value)
                {
                    return;
                }

                position = value;
                OnPositionChanged(Position);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Cancels a pending load so it stops at its next token check.
            var cts = this.cancellationTokenSource;
            cts?.Cancel();
            this.cancellationTokenSource = null;
            base.Dispose(disposing);
        }

        private async void OnPositionChanged(int? index)
        {
            if (index is null)
            {
                return;
            }

            var image = this.ItemView.FindViewById<ImageView>(Resource.Id.pdf_page_image_view);
            if (image is null)
            {
                return;
            }

            // Cancelling the previous load first keeps a slow earlier page from overwriting the
            // image for the newer position.
            var cts = this.cancellationTokenSource;
            cts?.Cancel();
            this.cancellationTokenSource = new CancellationTokenSource();
            var token = this.cancellationTokenSource.Token;

            try
            {
                await Task.Run(
                    async () =>
                    {
                        if (!this.pdfPageAdapterWeakReference.TryGetTarget(out var adapter))
                        {
                            return;
                        }

                        // The stream comes from the cache and may already have been read, so it is
                        // rewound before decoding when seeking is possible.
                        Stream imageStream = adapter[index.Value];
                        // The token is checked after each slow step, fetching and then decoding,
                        // because the work cannot be interrupted in between.
                        token.ThrowIfCancellationRequested();
                        if (imageStream.CanSeek)
                        {
                            imageStream.Seek(0, SeekOrigin.Begin);
                        }

                        var bitmap = await BitmapFactory.DecodeStreamAsync(imageStream);
                        token.ThrowIfCancellationRequested();

                        // SetImageBitmap must run on the UI thread, while this code runs on a
                        // thread-pool thread.
                        using var handler = new Handler(Looper.MainLooper);
                        handler.Post(() => { image.SetImageBitmap(bitmap); });
                    }, token);
            }
            catch (OperationCanceledException ex)
            {
                // Intentionally blank
                Debug.WriteLine("Operation Canceled " + ex.Message);
            }
        }
    }
}

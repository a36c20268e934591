/*
 * Backs one RecyclerView row that shows a PDF page thumbnail. It decodes the page's cached image
 * stream off the UI thread and then sets the bitmap on the main looper. Assigning PageIndex drives
 * each load, and a new load cancels the token of the previous one, so a recycled row stops work
 * for a page it no longer shows. The page cache is held only weakly, so if it has been collected
 * the load ends without an image, and Dispose cancels any pending load.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;
using System.IO;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;

namespace App.Claims
{
    public class PageThumbnailViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Weak so that rows do not keep the page cache alive.
        /// </summary>
        readonly WeakReference<PdfPageCache> pageCacheReference;
        CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Null means no page is assigned to this row.
        /// </summary>
        int? pageIndex;

        /// <summary>
        /// Runtime constructor for wrapping an existing Java object; it leaves pageCacheReference
        /// unset.
        /// </summary>
        public PageThumbnailViewHolder(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public PageThumbnailViewHolder(Android.Views.View itemView, WeakReference<PdfPageCache> weakPageCache) : base(itemView)
        {
            this.pageCacheReference = weakPageCache;
        }

        public int? PageIndex
        {
            get
            {
                return pageIndex;
            }
            set
            {
                // Setting the same index again, such as 3 and then 3, does nothing, so rebinding
                // to the same page does not reload it. Setting null stores it, but LoadPageImage
                // then returns early and leaves the current image in place.
                if (pageIndex == value)
                {
                    return;
                }

                this.pageIndex = value;
                this.LoadPageImage(PageIndex);
            }
        }

        void LoadPageImage(int? option)
        {
            var imageView = this.ItemView.FindViewById<ImageView>(Resource.Id.backgroundImage);
            if (!option.HasValue || imageView == null)
            {
                return;
            }

            // Cancels the load for whatever page this row showed before.
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
            }

            this.cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = this.cancellationTokenSource.Token;

            try
            {
                Task.Run(async () =>
                {
                    // If the cache has been collected, the row keeps its current image.
                    if (!this.pageCacheReference.TryGetTarget(out PdfPageCache pageCache))
                    {
                        return;
                    }

                    var bitmapImageStream = pageCache[option.Value];

                    cancellationToken.ThrowIfCancellationRequested();

                    // Rewinds so decoding starts at the first byte even if the stream was read
                    // earlier.
                    if (bitmapImageStream.CanSeek)
                    {
                        bitmapImageStream.Seek(0, SeekOrigin.Begin);
                    }

                    var decodedImage = await BitmapFactory.DecodeStreamAsync(bitmapImageStream);

                    // Checked again after the decode, so a load superseded during decoding does
                    // not post its bitmap.
                    cancellationToken.ThrowIfCancellationRequested();

                    // The ImageView may only be touched on the main thread, so the bitmap is
                    // posted to the main looper.
                    using var handler = new Handler(Looper.MainLooper);
                    handler.Post(() =>
                    {
                        imageView.SetImageBitmap(decodedImage);
                    });
                }, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Do nothing when the image loading is cancelled.
            }
        }

        /// <summary>
        /// Cancels any pending load before the base dispose and drops the token source.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
            }

            this.cancellationTokenSource = null;
            base.Dispose(disposing);
        }
    }
}

using AndroidX.RecyclerView.Widget;
using Android.Views;
using System;
using System.Collections.Generic;
using Bravavel.Mobile.GarvaRel.Droid;


namespace App.Claims
{
    /// <summary>
    /// RecyclerView.Adapter showing one thumbnail item per page of a <see cref="PdfPageCache"/>.
    /// </summary>
    public class ItemListAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Held weakly, so the adapter never keeps the cache alive; once it is collected the list
        /// reports zero items.
        /// </summary>
        private readonly WeakReference<PdfPageCache> pageCache;
        /// <summary>
        /// Reference list of all created viewHolders so we can safely clean them when disposing adapter.
        /// Using WeakReference to prevent memory leakage.
        /// </summary>
        private readonly List<WeakReference<IDisposable>> viewHolders = new List<WeakReference<IDisposable>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemListAdapter"/> class.
        /// </summary>
        /// <param name="cache">The page cache. Using WeakReference to prevent memory leakage.</param>
        public ItemListAdapter(PdfPageCache cache)
        {
            pageCache = new WeakReference<PdfPageCache>(cache);
        }

        /// <inheritdoc/>
        public override int ItemCount => pageCache.TryGetTarget(out var cache) ? cache.PageCount : 0;

        /// <inheritdoc/>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is ThumbnailViewHolder thumbnailHolder)
            {
                // Binding only records the page index; the holder reads the page itself through
                // the shared weak cache reference.
                thumbnailHolder.Position = position;
            }
        }

        /// <inheritdoc/>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Falls back to the application context when the parent has none, so inflation still
            // has a context.
            var context = parent.Context ?? global::Android.App.Application.Context;

            var inflater = LayoutInflater.From(context);
            var view = inflater?.Inflate(Resource.Layout.feaflvttlemvw, parent, false);

            var holder = new ThumbnailViewHolder(view, pageCache);
            // Tracked weakly so disposal can reach holders still alive without the adapter keeping
            // collected ones alive.
            viewHolders.Add(new WeakReference<IDisposable>(holder));

            return holder;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Holders already collected are skipped; the list is cleared afterwards so a second
            // dispose finds nothing to dispose.
            foreach (var reference in viewHolders)
            {
                if (reference.TryGetTarget(out var holder))
                {
                    holder.Dispose();
                }
            }

            this.viewHolders.Clear();

            base.Dispose(disposing);
        }
    }
}

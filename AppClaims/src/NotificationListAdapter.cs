/*
 * Shows one list item per page of a PdfPageCache in a RecyclerView. Each item is a
 * PageThumbnailViewHolder that receives the cache and is given its page index when bound. The
 * cache is held only weakly, so the adapter reports zero items once the cache has been collected.
 * Every holder it creates is also tracked weakly, and disposing the adapter disposes the holders
 * still alive.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace App.Claims;

public class NotificationListAdapter : RecyclerView.Adapter
{
    private readonly WeakReference<PdfPageCache> pageCache;
    private readonly List<WeakReference<IDisposable>> viewHolders = new List<WeakReference<IDisposable>>();

    public NotificationListAdapter(PdfPageCache cache)
    {
        pageCache = new WeakReference<PdfPageCache>(cache);
    }

    public override int ItemCount
    {
        get
        {
            if (!pageCache.TryGetTarget(out var target))
            {
                return 0;
            }

            return target.PageCount;
        }
    }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        PageThumbnailViewHolder? thumbnailHolder = holder as PageThumbnailViewHolder;
        // Holders of any other type are left unbound.
        if (thumbnailHolder != null)
        {
            thumbnailHolder.PageIndex = position;
        }
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        Android.Content.Context context = parent.Context;
        if (context == null)
        {
            context = Android.App.Application.Context;
        }

        var layoutInflater = Android.Views.LayoutInflater.From(context);
        PageThumbnailViewHolder viewHolder = new PageThumbnailViewHolder(layoutInflater?.Inflate(2131558782, parent, attachToRoot: false), pageCache);
        viewHolders.Add(new WeakReference<System.IDisposable>(viewHolder));
        return viewHolder;
    }

    protected override void Dispose(bool disposing)
    {
        // Only holders not yet collected are disposed. The list is then emptied, so a second
        // Dispose has nothing to dispose.
        foreach (var item in viewHolders)
        {
            if (item.TryGetTarget(out var target))
            {
                target.Dispose();
            }
        }
        viewHolders.Clear();
        base.Dispose(disposing);
    }
}

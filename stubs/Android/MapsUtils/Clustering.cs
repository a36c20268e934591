// Stand-in for GoogleMapsUtils.Android.Clustering (the C# port of Google's maps-utils clustering): items are
// grouped by the distance-based algorithm at the camera's zoom, and the cluster manager puts one marker per
// cluster or item on the map, as the renderer decides; a marker click reaches the cluster and item listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using GoogleMapsUtils.Android.Clustering.Algo;
using GoogleMapsUtils.Android.Clustering.View;

namespace GoogleMapsUtils.Android.Clustering
{
    public interface IClusterItem
    {
        LatLng Position { get; }

        string Title { get; }

        string Snippet { get; }
    }

    public interface ICluster
    {
        LatLng Position { get; }

        IList<IClusterItem> Items { get; }

        int Count { get; }
    }

    // Calls a delegate without keeping its target alive (unless keepTargetAlive): once the target is
    // collected, Execute does nothing and gives the default result.
    public class WeakReferenceFunc<TResult>
    {
        private readonly WeakDelegate<Func<TResult>> func;

        public WeakReferenceFunc(Func<TResult> func, bool keepTargetAlive = false) => this.func = new WeakDelegate<Func<TResult>>(func, keepTargetAlive);

        public TResult Execute() => this.func.Get() is { } f ? f() : default;
    }

    public class WeakReferenceFunc<T, TResult>
    {
        private readonly WeakDelegate<Func<T, TResult>> func;

        public WeakReferenceFunc(Func<T, TResult> func, bool keepTargetAlive = false) => this.func = new WeakDelegate<Func<T, TResult>>(func, keepTargetAlive);

        public TResult Execute(T arg) => this.func.Get() is { } f ? f(arg) : default;
    }

    public class WeakReferenceAction<T>
    {
        private readonly WeakDelegate<Action<T>> action;

        public WeakReferenceAction(Action<T> action, bool keepTargetAlive = false) => this.action = new WeakDelegate<Action<T>>(action, keepTargetAlive);

        public void Execute(T arg) => this.action.Get()?.Invoke(arg);
    }

    internal sealed class WeakDelegate<TDelegate>
        where TDelegate : Delegate
    {
        private readonly TDelegate strong;
        private readonly WeakReference<object> target;
        private readonly System.Reflection.MethodInfo method;

        public WeakDelegate(TDelegate value, bool keepTargetAlive)
        {
            if (value.Target == null || keepTargetAlive || value.Target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
            {
                this.strong = value;
                return;
            }

            this.target = new WeakReference<object>(value.Target);
            this.method = value.Method;
        }

        public TDelegate Get() =>
            this.strong ?? (this.target.TryGetTarget(out var t) ? (TDelegate)this.method.CreateDelegate(typeof(TDelegate), t) : null);
    }

    public partial class ClusterManager : Java.Lang.Object, GoogleMap.IOnMarkerClickListener, GoogleMap.IOnInfoWindowClickListener
    {
        private readonly GoogleMap map;
        private readonly DefaultClusterRenderer renderer;
        private readonly Dictionary<Marker, object> rendered = new Dictionary<Marker, object>();

        public ClusterManager(Context context, GoogleMap map, DefaultClusterRenderer renderer, IAlgorithm algorithm)
        {
            this.map = map;
            this.renderer = renderer;
            this.Algorithm = algorithm;
        }

        public interface IOnClusterClickListener
        {
            bool OnClusterClick(ICluster cluster, Marker marker);
        }

        public interface IOnClusterItemClickListener
        {
            bool OnClusterItemClick(IClusterItem item, Marker marker);
        }

        public interface IOnClusterItemInfoWindowClickListener
        {
            void OnClusterItemInfoWindowClick(IClusterItem item, Marker marker);
        }

        public IAlgorithm Algorithm { get; }

        public IOnClusterClickListener ClusterClickListener { get; set; }

        public IOnClusterItemClickListener ClusterItemClickListener { get; set; }

        public IOnClusterItemInfoWindowClickListener ClusterItemInfoWindowClickListener { get; set; }

        public void AddItems(IEnumerable<IClusterItem> items) => this.Algorithm.AddItems(items);

        public void ClearItems() => this.Algorithm.ClearItems();

        /// <summary>
        /// This runs at once on the calling thread, removing every marker and adding new ones
        /// without animation. The library's cluster manager instead computes clusters on a
        /// background task and then animates the markers into place.
        /// </summary>
        public void Cluster()
        {
            foreach (var marker in this.rendered.Keys)
            {
                marker.Remove();
            }

            this.rendered.Clear();
            foreach (var cluster in this.Algorithm.GetClusters(this.map.CameraPosition.Zoom))
            {
                if (this.renderer.RendersAsCluster(cluster))
                {
                    var options = new MarkerOptions().SetPosition(cluster.Position);
                    this.renderer.BeforeClusterRendered(cluster, options);
                    this.rendered[this.map.AddMarker(options)] = cluster;
                    continue;
                }

                foreach (var item in cluster.Items.Where(i => !this.renderer.SkipsItem(i)))
                {
                    var options = new MarkerOptions().SetPosition(item.Position).SetTitle(item.Title).SetSnippet(item.Snippet);
                    this.renderer.BeforeClusterItemRendered(item, options);
                    this.rendered[this.map.AddMarker(options)] = item;
                }
            }
        }

        public bool OnMarkerClick(Marker marker) =>
            this.rendered.TryGetValue(marker, out var target) && target switch
            {
                ICluster cluster => this.ClusterClickListener?.OnClusterClick(cluster, marker) ?? false,
                IClusterItem item => this.ClusterItemClickListener?.OnClusterItemClick(item, marker) ?? false,
                _ => false,
            };

        public void OnInfoWindowClick(Marker marker)
        {
            if (this.rendered.TryGetValue(marker, out var target) && target is IClusterItem item)
            {
                this.ClusterItemInfoWindowClickListener?.OnClusterItemInfoWindowClick(item, marker);
            }
        }
    }
}

namespace GoogleMapsUtils.Android.Clustering.Algo
{
    public interface IAlgorithm : IDisposable
    {
        IList<IClusterItem> Items { get; }

        void AddItems(IEnumerable<IClusterItem> items);

        void ClearItems();

        IEnumerable<ICluster> GetClusters(double zoom);
    }

    public class StaticCluster : ICluster
    {
        public StaticCluster(LatLng center) => this.Position = center;

        public LatLng Position { get; }

        public IList<IClusterItem> Items { get; } = new List<IClusterItem>();

        public int Count => this.Items.Count;

        public void Add(IClusterItem item) => this.Items.Add(item);
    }

    // Groups items lying within MaxDistanceAtZoom screen points of an unvisited item, each item in the
    // cluster whose centre item is nearest.
    public class NonHierarchicalDistanceBasedAlgorithm : IAlgorithm
    {
        private readonly List<IClusterItem> items = new List<IClusterItem>();

        public int MaxDistanceAtZoom { get; set; } = 100;

        public IList<IClusterItem> Items
        {
            get
            {
                lock (this.items)
                {
                    return this.items.ToList();
                }
            }
        }

        public void AddItems(IEnumerable<IClusterItem> newItems)
        {
            lock (this.items)
            {
                this.items.AddRange(newItems);
            }
        }

        public void ClearItems()
        {
            lock (this.items)
            {
                this.items.Clear();
            }
        }

        public IEnumerable<ICluster> GetClusters(double zoom)
        {
            var all = this.Items;
            double span = this.MaxDistanceAtZoom / Math.Pow(2, (int)zoom) / 256;
            var points = all.ToDictionary(i => i, i => ToPoint(i.Position));
            var visited = new HashSet<IClusterItem>();
            var distances = new Dictionary<IClusterItem, double>();
            var owners = new Dictionary<IClusterItem, StaticCluster>();
            var clusters = new List<ICluster>();
            foreach (var candidate in all)
            {
                if (visited.Contains(candidate))
                {
                    continue;
                }

                var (cx, cy) = points[candidate];
                var near = all.Where(i => Math.Abs(points[i].X - cx) <= span / 2 && Math.Abs(points[i].Y - cy) <= span / 2).ToList();
                var cluster = new StaticCluster(candidate.Position);
                clusters.Add(cluster);
                foreach (var item in near)
                {
                    double distance = Math.Pow(points[item].X - cx, 2) + Math.Pow(points[item].Y - cy, 2);
                    if (distances.TryGetValue(item, out var existing))
                    {
                        if (existing <= distance)
                        {
                            continue;
                        }

                        owners[item].Items.Remove(item);
                    }

                    distances[item] = distance;
                    cluster.Add(item);
                    owners[item] = cluster;
                }

                visited.UnionWith(near);
            }

            return clusters.Where(c => c.Count > 0).ToList();
        }

        public void Dispose() => this.ClearItems();

        private static (double X, double Y) ToPoint(LatLng position)
        {
            double x = (position.Longitude / 360) + 0.5;
            double siny = Math.Sin(position.Latitude * Math.PI / 180);
            double y = (0.5 * Math.Log((1 + siny) / (1 - siny)) / -(2 * Math.PI)) + 0.5;
            return (x, y);
        }
    }

    public class PreCachingAlgorithmDecorator : IAlgorithm
    {
        private readonly IAlgorithm algorithm;
        private readonly Dictionary<int, IEnumerable<ICluster>> cache = new Dictionary<int, IEnumerable<ICluster>>();

        public PreCachingAlgorithmDecorator(IAlgorithm algorithm) => this.algorithm = algorithm;

        public IList<IClusterItem> Items => this.algorithm.Items;

        public void AddItems(IEnumerable<IClusterItem> items)
        {
            this.algorithm.AddItems(items);
            this.ClearCache();
        }

        public void ClearItems()
        {
            this.algorithm.ClearItems();
            this.ClearCache();
        }

        /// <summary>
        /// Only the requested zoom level is computed and cached here. The library's decorator also
        /// precomputes the zoom levels just above and below it on a background thread.
        /// </summary>
        public IEnumerable<ICluster> GetClusters(double zoom)
        {
            lock (this.cache)
            {
                int key = (int)zoom;
                if (!this.cache.TryGetValue(key, out var clusters))
                {
                    this.cache[key] = clusters = this.algorithm.GetClusters(key);
                }

                return clusters;
            }
        }

        public void Dispose()
        {
            this.ClearCache();
            this.algorithm.Dispose();
        }

        private void ClearCache()
        {
            lock (this.cache)
            {
                this.cache.Clear();
            }
        }
    }
}

namespace GoogleMapsUtils.Android.Clustering.View
{
    using global::Android.Graphics;
    using global::Android.Graphics.Drawables;
    using GoogleMapsUtils.Android.UI;

    // The renderer decides per cluster whether it shows as one marker and how each marker looks.
    public class DefaultClusterRenderer : Java.Lang.Object
    {
        protected static readonly int[] Buckets = { 10, 20, 50, 100, 200, 500, 1000 };

        protected IconGenerator _iconGenerator = new IconGenerator();
        protected ShapeDrawable _colouredCircleBackground = new ShapeDrawable();

        public int MinClusterSize { get; set; } = 4;

        protected virtual WeakReferenceFunc<IClusterItem, bool> NeedsToSkipRenderingAsAnItem => null;

        internal bool RendersAsCluster(ICluster cluster) => this.ShouldRenderAsCluster(cluster);

        internal bool SkipsItem(IClusterItem item) => this.NeedsToSkipRenderingAsAnItem?.Execute(item) ?? false;

        internal void BeforeClusterRendered(ICluster cluster, MarkerOptions options) => this.OnBeforeClusterRendered(cluster, options);

        internal void BeforeClusterItemRendered(IClusterItem item, MarkerOptions options) => this.OnBeforeClusterItemRendered(item, options);

        protected virtual bool ShouldRenderAsCluster(ICluster cluster) => cluster.Count >= this.MinClusterSize;

        protected virtual void OnBeforeClusterItemRendered(IClusterItem item, MarkerOptions markerOptions)
        {
        }

        protected virtual void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions)
        {
            int bucket = this.GetBucket(cluster);
            markerOptions.SetIcon(BitmapDescriptorFactory.FromBitmap(this._iconGenerator.MakeIcon(bucket < Buckets[0] ? bucket.ToString() : bucket + "+")));
        }

        /// <summary>
        /// Always gives the default colour in this stub, and OnBeforeClusterRendered draws no
        /// coloured background. The library's renderer picks a colour whose hue depends on the
        /// cluster's size.
        /// </summary>
        protected virtual Color GetColor(int clusterSize) => default;

        protected virtual int GetBucket(ICluster cluster)
        {
            int size = cluster.Count;
            if (size <= Buckets[0])
            {
                return size;
            }

            return Buckets.Last(b => size >= b);
        }
    }
}

namespace GoogleMapsUtils.Android.UI
{
    // Makes a marker icon from a label; there is nothing to draw it on, so the bitmap is blank.
    public class IconGenerator : Java.Lang.Object
    {
        /// <summary>
        /// Gives null rather than a bitmap, unlike maps-utils, which draws the label into a new
        /// bitmap for the marker icon.
        /// </summary>
        public global::Android.Graphics.Bitmap MakeIcon(string text) => null;
    }
}

/*
 * Renders provider map markers and clusters through the Google Maps Android clustering utilities,
 * and converts LatLng values to and from "lat,lng" JSON strings. ClusterMarkerContext decides
 * whether each cluster is drawn as a cluster, and hides practice items as single markers while an
 * optional filter callback returns true. Callers supply weak-reference callbacks that style single
 * items and pick colours for StaticCluster instances. Cluster icons are cached by colour and
 * label, so each distinct pair builds its bitmap once, and disposal releases the cached
 * descriptors and the default marker. LatLngJsonConverter writes these strings with the invariant
 * culture and parses them back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Android.Gms.Maps.Model;
using Android.Graphics;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using GoogleMapsUtils.Android.Clustering;
using GoogleMapsUtils.Android.Clustering.Algo;
using GoogleMapsUtils.Android.Clustering.View;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents the cluster renderer.
    /// </summary>
    /// <seealso cref="GoogleMapsUtils.Android.Clustering.View.DefaultClusterRenderer" />
    public class ClusterMarkerContext : DefaultClusterRenderer
    {
        /// <summary>
        /// Lazy, so the Color is built on first use; it is the fallback cluster colour and the
        /// value GetColor returns for every size.
        /// </summary>
        private readonly Lazy<Color> defaultClusterColor;
        /// <summary>
        /// Filled on cache misses in OnBeforeClusterRendered and emptied in Dispose after each
        /// descriptor is disposed.
        /// </summary>
        private readonly IDictionary<ClusterStyleKey, BitmapDescriptor> clusterIcons;
        private WeakReferenceAction<ItemRenderArgs> clusterItemRenderedAction;
        private BitmapDescriptor defaultMarkerDescriptor;
        private bool disposed;
        private WeakReferenceFunc<StaticCluster, Color> getClusterColorFromStringHandler;
        /// <summary>
        /// When null or returning false, filtering is off both in needsToSkip and in
        /// ShouldRenderAsCluster.
        /// </summary>
        public WeakReferenceFunc<bool> FilterEnabled;
        private readonly WeakReferenceFunc<IClusterItem, bool> needsToSkip;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterMarkerContext" /> class.
        /// </summary>
        public ClusterMarkerContext()
        {
            this.defaultClusterColor = new Lazy<Color>(() => new Color(0xDB, 0x39, 0x07));
            this.clusterIcons = new Dictionary<ClusterStyleKey, BitmapDescriptor>();

            this.defaultMarkerDescriptor = BitmapDescriptorFactory.FromResource(Resource.Drawable.ic_grey_marker);
            // An item is skipped as a single marker only while the filter is on and the item is a
            // ProviderClusterItem whose Practice.IsPractice is true; any other item type is never
            // skipped.
            this.needsToSkip = new WeakReferenceFunc<IClusterItem, bool>(
                clusterItem =>
                {
                    if (this.FilterEnabled == null || !this.FilterEnabled.Execute())
                    {
                        return false;
                    }

                    var cluster = clusterItem as ProviderClusterItem;
                    return cluster != null && cluster.Practice.IsPractice;
                });

            // Set the minimum cluster size to 1 to allow all clusters to be rendered normally.
            // Whenever we want to stack some markers on top of each other we need to create a new instance
            // of StaticCluster, where its size is equals to the number of markers stacked in the same location.
            this.MinClusterSize = 1;
        }

        public Action<ItemRenderArgs> OnItemRenderedAction
        {
            // Each assignment wraps the delegate in a new WeakReferenceAction and replaces the
            // previous one; there is no getter.
            set => this.clusterItemRenderedAction = new WeakReferenceAction<ItemRenderArgs>(value);
        }
        
        public WeakReferenceFunc<StaticCluster, Color> ClusterColorSelector
        {
            get => this.getClusterColorFromStringHandler;
            set => this.getClusterColorFromStringHandler = value;
        }

        protected override WeakReferenceFunc<IClusterItem, bool> NeedsToSkipRenderingAsAnItem =>
            this.needsToSkip;

        protected override bool ShouldRenderAsCluster(ICluster cluster)
        {
            // With no filter, a cluster is drawn as a cluster only when Count exceeds
            // MinClusterSize (1), so two items form a cluster and one does not.
            if((this.FilterEnabled == null
                || !this.FilterEnabled.Execute()))
            {
                return cluster.Count > this.MinClusterSize;
            }

            // If the filter for virtual care practices is activated then if there's just one marker left (which should be a non virtual-care practice),
            // we don't want to render it as a cluster.
            return cluster.Items.Cast<ProviderClusterItem>().Count(i => !i.Practice.IsPractice) > 1;
        }

        protected override void Dispose(bool disposing)
        {
            // Set first so that OnBeforeClusterRendered stops building icons once releasing has
            // started.
            this.disposed = true;
            if (this.clusterIcons != null)
            {
                foreach (var item in this.clusterIcons)
                {
                    if (item.Value != null)
                    {
                        item.Value.Dispose();
                    }
                }

                // Cleared after disposal so a disposed descriptor is never found by a later
                // lookup.
                this.clusterIcons.Clear();
            }

            if (this.defaultMarkerDescriptor != null)
            {
                this.defaultMarkerDescriptor.Dispose();
                this.defaultMarkerDescriptor = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnBeforeClusterItemRendered(IClusterItem clusterItem, MarkerOptions markerOptions)
        {
            // When a render callback is set, it alone decides the item's marker options; the
            // default descriptor is applied only when no callback is set or the item is another
            // type.
            if (clusterItem is ProviderClusterItem cluster && this.clusterItemRenderedAction != null)
            {
                this.clusterItemRenderedAction.Execute(new ItemRenderArgs(cluster, markerOptions));
                return;
            }

            markerOptions.SetIcon(this.defaultMarkerDescriptor);
        }

        protected override Color GetColor(int clusterSize)
        {
            // The size is ignored, so every cluster starts from the same base colour.
            return this.defaultClusterColor.Value;
        }

        protected override void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions)
        {
            if (this.disposed)
            {
                return;
            }

            // Custom icons need both a colour selector and a StaticCluster; otherwise the base
            // renderer draws the cluster.
            if (this.getClusterColorFromStringHandler == null)
            {
                base.OnBeforeClusterRendered(cluster, markerOptions);
                return;
            }

            if (cluster is not StaticCluster staticCluster)
            {
                base.OnBeforeClusterRendered(cluster, markerOptions);
                return;
            }

            // For example, if GetBucket returns 10 for a cluster of 13, the label is "10" followed
            // by the resource suffix; when bucket equals Count the label is the plain number.
            var bucket = this.GetBucket(cluster);
            string label;
            if (bucket == cluster.Count)
            {
                label = bucket.ToString();
            }
            else
            {
                label = $"{bucket}{ResourceStrings.GetString(23943)}";
            }

            ClusterStyleKey clusterStyleKey = default;
            clusterStyleKey.Color = this.GetColor(bucket);
            clusterStyleKey.Label = label;
            // The final key colour comes from the selector for this StaticCluster, so clusters
            // with the same label but different colours get separate cached icons.
            clusterStyleKey.Color = this.getClusterColorFromStringHandler?.Execute(staticCluster) ??
                                    this.defaultClusterColor.Value;

            if (!this.clusterIcons.TryGetValue(clusterStyleKey, out var icon))
            {
                // The shared circle paint is recoloured before MakeIcon draws the label, so the
                // generated bitmap takes on this key's colour; swapping these steps would reuse
                // the previous colour.
                var circleBackground = this._colouredCircleBackground;
                if (circleBackground?.Paint != null)
                {
                    this._colouredCircleBackground.Paint.Color = clusterStyleKey.Color;
                }

                icon = BitmapDescriptorFactory.FromBitmap(
                    this._iconGenerator.MakeIcon(label));
                this.clusterIcons.Add(clusterStyleKey, icon);
            }

            markerOptions.SetIcon(icon);
        }

        /// <summary>
        /// Sizes up to Buckets[0] are returned exactly; otherwise the loop returns Buckets[index]
        /// for the first next bucket above the size. With example values 10, 20, 50, a size of 35
        /// gives 20, and any size of at least 50 gives 50. The values are assumed to be in
        /// ascending order.
        /// </summary>
        protected override int GetBucket(ICluster cluster)
        {
            var size = cluster.Count;
            if (size <= ClusterMarkerContext.Buckets[0])
            {
                return size;
            }

            for (var index = 0; index < ClusterMarkerContext.Buckets.Length - 1; index++)
            {
                if (size < ClusterMarkerContext.Buckets[index + 1])
                {
                    return ClusterMarkerContext.Buckets[index];
                }
            }

            return ClusterMarkerContext.Buckets.LastOrDefault();
        }

        /// <summary>
        /// Dictionary key for cached icons; two keys match when both colour and label are equal,
        /// and the hash combines both.
        /// </summary>
        private struct ClusterStyleKey
        {
            public Color Color { get; set; }
            public string Label { get; set; }

            public override int GetHashCode() => this.Color.GetHashCode() + this.Label.GetHashCode();

            public override bool Equals(object obj)
            {
                if (!(obj is ClusterStyleKey))
                {
                    return base.Equals(obj);
                }

                var clusterStyle = (ClusterStyleKey)obj;
                return this.Color == clusterStyle.Color && string.Equals(this.Label, clusterStyle.Label);
            }
        }

        /// <summary>
        /// Passed to the item-render callback so that it can set the icon or other options for that
        /// provider's marker.
        /// </summary>
        public struct ItemRenderArgs
        {
            private readonly ProviderClusterItem clusterItem;
            private readonly MarkerOptions markerOptions;

            public ItemRenderArgs(ProviderClusterItem clusterItem, MarkerOptions markerOptions)
            {
                this.clusterItem = clusterItem;
                this.markerOptions = markerOptions;
            }

            public readonly ProviderClusterItem Item => this.clusterItem;

            public readonly MarkerOptions MarkerOptions => this.markerOptions;
        }
    }

    /// <summary>
    ///     The long lat converter.
    /// </summary>
    public class LatLngJsonConverter : JsonConverter
    {
        /// <summary>
        ///     The write json.
        /// </summary>
        /// <param name="writer">
        ///     The writer.
        /// 	</param>
        /// <param name="value">
        ///     The value.
        /// 	</param>
        /// <param name="serializer">
        ///     The serializer.
        /// 	</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Null or non-LatLng values make the method return without calling the writer.
            var v = value as LatLng;

            if (v == null)
            {
                return;
            }

            // The invariant culture keeps '.' as the decimal mark, so the comma only separates the
            // parts, e.g. "40.5,-73.25".
            writer.WriteValue(FormattableString.Invariant($"{v.Latitude},{v.Longitude}"));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
            JsonSerializer serializer)
        {
            var s = reader.Value as string;

            if (s == null)
            {
                return null;
            }

            // The first part is read as latitude and the second as longitude.
            var parts = s.Split(',');

            if (double.TryParse(parts[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var lat)
                && double.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var lng))
            {
                return new LatLng(lat, lng);
            }

            // Returned when either coordinate fails to parse as an invariant-culture number.
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Only exact LatLng types are handled; subclasses do not match this comparison.
            return objectType == typeof(LatLng);
        }
    }
}

/*
 * Customizes how provider clusters and single markers are drawn on the map. A single item gets
 * either the my_location icon or whatever the MarkerAction callback sets. A cluster gets an icon
 * labelled with a bucketed count of distinct practices, coloured by the ClusterColor callback and
 * cached for each colour and label pair. When PracticeFilter returns true, practice items are not
 * drawn as single markers, and a cluster forms only from more than one non-practice item. Dispose
 * releases the cached icons and stops later cluster rendering.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using AndroidX.Core.Content;
using Bravavel.Mobile.MyBravavel.Droid;
using Bravavel.Mobile.MyBravavel.Droid.Common;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.OpenHours;
using Bravavel.Mobile.MyBravavel.Localization;
using Bravavel.Mobile.MyBravavel.PCL.Core.Constants;
using Bravavel.Mobile.MyBravavel.PCL.Core.Extensions;
using GoogleMapsUtils.Android.Clustering;
using GoogleMapsUtils.Android.Clustering.Algo;
using GoogleMapsUtils.Android.Clustering.View;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps.Model;
using Object = Java.Lang.Object;

namespace App.Claims
{
    public class ProviderClusterRenderer : DefaultClusterRenderer
    {
        /// <summary>
        /// Fallback cluster colour. GetColor returns it for every size, and it is used when no
        /// ClusterColor callback is set.
        /// </summary>
        private readonly Lazy<Color> _colorRetriever;

        /// <summary>
        /// Cache of generated cluster icons keyed by colour and label, so each combination is drawn
        /// only once. It is emptied on dispose.
        /// </summary>
        private readonly IDictionary<IconKey, BitmapDescriptor> _drawings;
        private WeakReferenceAction<MarkerContext> _checkForFacilitySpecialUpdate;
        private bool _disposed;
        private WeakReferenceFunc<StaticCluster, Android.Graphics.Color> _colourRetriever;
        private BitmapDescriptor _customMarkerOptions;
        private readonly WeakReferenceFunc<IClusterItem, bool> _needsToSkipRenderingAsAnItem;
        
        /// <summary>
        /// When set and returning true, switches to the mode that hides practices and counts only
        /// non-practice items.
        /// </summary>
        public WeakReferenceFunc<bool> PracticeFilter;

        public ProviderClusterRenderer()
        {
            _colorRetriever = new Lazy<Color>(() => new Color(219, 57, 7));
            _drawings = new Dictionary<IconKey, BitmapDescriptor>();

            _customMarkerOptions = BitmapDescriptorFactory.FromResource(Resource.Drawable.my_location);

            // With PracticeFilter off, ShouldRenderAsCluster needs Count > MinClusterSize, so any
            // group of two or more items becomes a cluster.
            MinClusterSize = 1;

            _needsToSkipRenderingAsAnItem = new WeakReferenceFunc<IClusterItem, bool>(ShouldSkipRenderingAsAnItem, false);
        }
        
        public Action<MarkerContext> MarkerAction
        {
            set => _checkForFacilitySpecialUpdate = new WeakReferenceAction<MarkerContext>(value, false);
        }

        public WeakReferenceFunc<StaticCluster, Android.Graphics.Color> ClusterColor
        {
            get => _colourRetriever;
            set => _colourRetriever = value;
        }

        #region Overrides

        protected override WeakReferenceFunc<IClusterItem, bool> NeedsToSkipRenderingAsAnItem => _needsToSkipRenderingAsAnItem;

        private bool ShouldSkipRenderingAsAnItem(IClusterItem item)
        {
            if (PracticeFilter != null && PracticeFilter.Execute())
            {
                if (item is ProviderClusterItem practiceItem)
                {
                    // In filter mode, items whose Practice is a practice are not drawn as
                    // individual markers.
                    return practiceItem.Practice.IsPractice;
                }
            }

            return false;
        }

        protected override bool ShouldRenderAsCluster(ICluster cluster)
        {                               
            if (PracticeFilter != null && PracticeFilter.Execute()) 
            {
                // Example: a cluster of three items where two are practices has one non-practice
                // item, so it is not drawn as a cluster.
                return cluster.Items.Cast<ProviderClusterItem>().Count(item => !item.Practice.IsPractice) > 1;
            }

            return cluster.Count > MinClusterSize;
        }
              
        /// <summary>
        /// Sets _disposed first so OnBeforeClusterRendered stops touching the cache. It then
        /// disposes every cached descriptor and the default icon before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _disposed = true;
            
            if (_drawings != null)
            {
                foreach (var drawing in _drawings)
                {
                    drawing.Value?.Dispose();
                }

                _drawings.Clear();
            }

            if (_customMarkerOptions != null)
            {
                _customMarkerOptions.Dispose();

                _customMarkerOptions = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnBeforeClusterItemRendered(IClusterItem item, MarkerOptions markerOptions)
        {
            // Items that are not ProviderClusterItem always get the default icon.
            if (!(item is ProviderClusterItem providerItem))
            {
                markerOptions.SetIcon(_customMarkerOptions);
                return;
            }
           
            if (_checkForFacilitySpecialUpdate != null)
            {
                var markerParam = new MarkerContext(providerItem, markerOptions);
                
                // The default icon is not applied afterwards, so the marker shows only what the
                // callback put into Options.
                _checkForFacilitySpecialUpdate.Execute(markerParam);
                
                return;
            }

            markerOptions.SetIcon(_customMarkerOptions);
        }

        protected override Android.Graphics.Color GetColor(int clusterSize) => _colorRetriever.Value;

        protected override void OnBeforeClusterRendered(ICluster cluster, MarkerOptions markerOptions)
        {
            // The icon cache has been cleared, so rendering stops here.
            if (_disposed)
            {
                return;
            }
            
            if (_colourRetriever == null)
            {
                base.OnBeforeClusterRendered(cluster, markerOptions);
                return;
            }
            
            if (!(cluster is StaticCluster staticCluster))
            {
                base.OnBeforeClusterRendered(cluster, markerOptions);
                return;
            }

            // A bucket below the distinct-practice count gets a "+" label. For example, a bucket
            // of 50 for 57 practices gives "50+". A count at or below Buckets[0] is its own bucket
            // and shows the plain number.
            int bucket = GetBucket(cluster);

            int count = ClusterExtensions.CountDistinctPractices(cluster);

            string txt = bucket == count ? bucket.ToString() : $"{bucket}+";

            var member = new IconKey
            {
                Color = GetColor(bucket),
                Label = txt,
            };
            
            // Replaces the GetColor value with the ClusterColor result for this cluster.
            member.Color = _colourRetriever?.Execute(staticCluster) ?? _colorRetriever.Value;

            if (!_drawings.TryGetValue(member, out var descriptor))
            {
                // The shared background paint is recoloured before MakeIcon, so the new bitmap is
                // drawn in this key's colour.
                if (_colouredCircleBackground?.Paint != null)
                {
                    _colouredCircleBackground.Paint.Color = member.Color;
                }

                descriptor = BitmapDescriptorFactory.FromBitmap(_iconGenerator.MakeIcon(txt));
                _drawings.Add(member, descriptor);
            }

            markerOptions.SetIcon(descriptor);
        }

        protected override int GetBucket(ICluster cluster)
        {
            // Counts distinct practices rather than raw items, then rounds down to the largest
            // bucket not above the count. Counts up to Buckets[0] are returned unchanged. With
            // buckets 10, 20 and 50, a count of 35 returns 20 from the loop, and 60 returns 50
            // from the final line.
            int size = ClusterExtensions.CountDistinctPractices(cluster);
            
            if (size <= Buckets[0])
            {
                return size;
            }

            for (int index = 0; index < Buckets.Length - 1; index++)
            {
                if (size < Buckets[index + 1])
                {
                    return Buckets[index];
                }
            }
            
            return Buckets.LastOrDefault();
        }

        #endregion

        #region Private

        private struct IconKey
        {
            public Android.Graphics.Color Color { get; set; }

            public string Label { get; set; }

            public override int GetHashCode()
            {
                // Combines colour and label, so keys that compare equal hash alike and share one
                // cache entry.
                return Color.GetHashCode() + Label.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (obj is IconKey drawingMember)
                {
                    return Color == drawingMember.Color &&
                           string.Equals(Label, drawingMember.Label);
                }

                return ReferenceEquals(this, obj);
            }
        }

        /// <summary>
        /// Pairs a provider item with the MarkerOptions being built, so the MarkerAction callback
        /// can change that marker's options.
        /// </summary>
        public struct MarkerContext
        {
            public MarkerContext(ProviderClusterItem markerItem, MarkerOptions markerOptions)
            {
                Item = markerItem;
                Options = markerOptions;
            }
            
            public ProviderClusterItem Item { get; }
            
            public MarkerOptions Options { get; }
        }
        
        #endregion
    }
}

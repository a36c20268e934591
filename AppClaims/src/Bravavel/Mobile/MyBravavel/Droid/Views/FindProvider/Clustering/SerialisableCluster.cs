using Android.Gms.Maps.Model;
using App.Claims;
using GoogleMapsUtils.Android.Clustering;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering
{
    /// <summary>
    /// Wrapper class that represents a cluster object that is serialisable.
    /// </summary>
    public class SerialisableCluster : ICluster, IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialisableCluster"/> class.
        /// </summary>
        public SerialisableCluster()
        {
            // This starts empty so that Items is never null.
            Items = new List<ProviderClusterItem>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialisableCluster"/> class.
        /// </summary>
        /// <param name="cluster">A cluster that will be converted to <see cref="SerialisableCluster"/>.</param>
        public SerialisableCluster(ICluster cluster)
        {
            if (cluster == null)
            {
                throw new ArgumentNullException(nameof(cluster));
            }

            Items = new List<ProviderClusterItem>();
            // This copies the reference, so disposing this wrapper also releases the source
            // cluster's position object and the item instances added below.
            Position = cluster.Position;
            foreach (var item in cluster.Items)
            {
                // Items that are not ProviderClusterItem are dropped without error, so Count can
                // be lower than the source cluster's count, and an empty list is possible.
                if (item is ProviderClusterItem provider)
                {
                    Items.Add(provider);
                }
            }
        }

        /// <summary>
        /// Gets the position.
        /// </summary>
        [JsonProperty(PropertyName = "pos")]
        [JsonConverter(typeof(LatLngJsonConverter))]
        public LatLng Position { get; private set; }

        /// <summary>
        /// Gets the collection of <see cref="ProviderClusterItem"/>.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public IList<ProviderClusterItem> Items { get; }

        /// <summary>
        /// Gets the collection of <see cref="IClusterItem"/>.
        /// </summary>
        [JsonIgnore]
        IList<IClusterItem> ICluster.Items => Items.Cast<IClusterItem>().ToList();

        /// <summary>
        /// Gets the count of <see cref="IClusterItem"/>.
        /// </summary>
        [JsonIgnore]
        public int Count => Items.Count;

        /// <summary>
        /// Releases allocated resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Items and position are already released here, so the finalizer must not run Dispose
            // again.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destroys an instance of <see cref="SerialisableCluster"/> class.
        /// </summary>
        ~SerialisableCluster()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns a hashcode for the object.
        /// </summary>
        /// <returns>Object's hashcode.</returns>
        public override int GetHashCode()
        {
            return Position.GetHashCode() + Items.Aggregate(17, (hash, item) => (hash * 31) + (item?.GetHashCode() ?? 0));
        }

        /// <summary>
        /// Determines whether the spcecified object equals to the current one.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equals to the currnet one.</returns>
        public override bool Equals(object obj)
        {
            if (!(obj is ICluster other))
            {
                return false;
            }

            // The items must match in the same order, so two clusters holding the same items in a
            // different order are not equal.
            return other.Position.Equals(Position) && other.Items.SequenceEqual(Items);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            if (Items != null)
            {
                foreach (var clusterItem in Items)
                {
                    clusterItem.Dispose();
                }

                // Clearing after disposal means a second Dispose call finds no items and does not
                // dispose them twice.
                Items.Clear();
            }

            if (Position != null)
            {
                Position.Dispose();
            }
        }
    }
}

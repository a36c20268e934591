namespace App.Claims
{
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Droid.Views.FindProvider.Clustering;
    using GoogleMapsUtils.Android.Clustering;

    /// <summary>
    /// Extension methods for cluster class.
    /// </summary>
    public static class ClusterExtensions
    {
        /// <summary>
        /// Counts the distinct practices in the cluster that are not practices themselves.
        /// </summary>
        /// <param name="cluster">Cluster object.</param>
        /// <returns>Indicates number of items in the cluster.</returns>
        public static int CountDistinctPractices(this ICluster cluster)
        {
            // A null cluster or null item set counts as zero.
            if (cluster == null || cluster.Items == null)
            {
                return 0;
            }

            var items = cluster.Items.OfType<ProviderClusterItem>();

            // If no items are ProviderClusterItem, this falls back to the raw cluster count.
            // Otherwise items are deduplicated by PracticeId, and only entries whose IsPractice is
            // false are counted.
            return items == null || !items.Any() ? cluster.Count : items.DistinctBy(x => x.Practice.PracticeId).Count(x => x.Practice.IsPractice == false);
        }
    }
}

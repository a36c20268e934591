namespace App.Claims
{
    /// <summary>
    /// The other version's names of the stored last location and nearest centre: the keys the
    /// running program's <see cref="NearestCentreFinder"/> keeps them under.
    /// </summary>
    internal static class DataStoreKeys
    {
        public const string CurrentLocation = Bravavel.Mobile.MyBravavel.Core.Constants.Storage.PancreaticAwarenessWeekLastLocation;

        public const string NearestCentre = Bravavel.Mobile.MyBravavel.Core.Constants.Storage.PancreaticAwarenessWeekLastNearestCentre;
    }
}

namespace App.Claims
{
    using System;
    using System.Runtime.CompilerServices;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Provides extension methods for a double.
    /// </summary>
    internal static class DistanceExtensions
    {
        /// <summary>
        /// returns a friendly string representation of a distance.
        /// </summary>
        /// <param name="distance">The distance to create a friendly string for.</param>
        /// <returns>A friendly string representation of the distance.</returns>
        public static string ToDistanceText(this double distance)
        {
            // Exactly zero shows nothing, so an unknown distance stays blank.
            if (distance == 0)
            {
                return string.Empty;
            }

            // Input is in kilometres. Under 1 km it shows metres rounded to whole metres, so
            // 0.4567 gives 457 m.
            if (distance < 1)
            {
                var roundedDistance = Math.Round(distance, 3) * 1000;
                return $"{roundedDistance}{AppResources.DistanceMeters}";
            }
            else if (distance > 10)
            {
                // Over 10 km it shows whole kilometres, and from 1 to 10 km two decimals, so 3.456
                // gives 3.46 km.
                var roundedDistance = Math.Round(distance);
                return $"{roundedDistance}{AppResources.DistanceKiloMeters}";
            }
            else
            {
                var roundedDitance = Math.Round(distance, 2);
                return $"{roundedDitance}{AppResources.DistanceKiloMeters}";
            }
        }
    }
}

namespace App.Claims
{
    using System;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Extension methods for distances.
    /// </summary>
    internal static class DistanceExtensions
    {
        /// <summary>
        /// Gets the display text of a distance in kilometers.
        /// </summary>
        /// <param name="distance">Distance in kilometers.</param>
        /// <returns>Distance display text.</returns>
        public static string ToDistanceText(this double distance)
        {
            // Exactly zero shows nothing, so an unknown distance stored as zero shows no text.
            if (distance == 0)
            {
                return string.Empty;
            }

            if (distance < 1)
            {
                // Under 1 km shows whole metres: 0.4567 km rounds to 0.457 and shows as 457
                // metres.
                double meters = Math.Round(distance, 3) * 1000;
                return $"{meters}{AppResources.DistanceMeters}";
            }

            // Over 10 km shows whole kilometres; 1 to 10 km keeps two decimals, for example
            // 3.14159 as 3.14.
            if (distance > 10)
            {
                double roundedKilometers = Math.Round(distance);
                return $"{roundedKilometers}{AppResources.DistanceKiloMeters}";
            }

            double kilometers = Math.Round(distance, 2);
            return $"{kilometers}{AppResources.DistanceKiloMeters}";
        }
    }
}

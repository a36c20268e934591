/*
 * Decides whether a position lies in Australia by treating the country as a union of five circles,
 * each a centre position with a radius in kilometres. The constructor builds the circle list once,
 * and IsLocatedInAustralia then tests the point against each circle in turn. It compares the
 * result of DistanceTo with the circle's RadiusKm and stops at the first circle that contains the
 * point.
 */
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    internal sealed class AustraliaLocationChecker : ILocationService
    {
        /// <summary>
        /// Circles making up the covered area; a point counts as inside if any one circle contains
        /// it, so list order only decides which match ends the loop.
        /// </summary>
        private readonly List<GeoRegion> australianBorders;

        public AustraliaLocationChecker()
        {
            this.australianBorders = new List<GeoRegion>();
            // Four circles share the radius 1196.045 and one uses 1373.071; a point may fall in
            // several circles, and only the first hit is needed.
            this.australianBorders.Add(
                 new GeoRegion
                 {
                     Centre = new Position()
                     {
                         Latitude = -26.650527,
                         Longitude = 122.958943,
                     },
                     RadiusKm = 1196.045,
                 });

            this.australianBorders.Add(
                 new GeoRegion
                 {
                     Centre = new Position()
                     {
                         Latitude = -32.753209,
                         Longitude = 143.701171,
                     },
                     RadiusKm = 1373.071,
                 });

            this.australianBorders.Add(
                 new GeoRegion
                 {
                     Centre = new Position()
                     {
                         Latitude = -20.615433,
                         Longitude = 132.802734,
                     },
                     RadiusKm = 1196.045,
                 });

            this.australianBorders.Add(
                 new GeoRegion
                 {
                     Centre = new Position()
                     {
                         Latitude = -28.828432,
                         Longitude = 136.318359,
                     },
                     RadiusKm = 1196.045,
                 });

            this.australianBorders.Add(
                 new GeoRegion
                 {
                     Centre = new Position()
                     {
                         Latitude = -20.615433,
                         Longitude = 141.591796,
                     },
                     RadiusKm = 1196.045,
                 });
        }

        public bool IsLocatedInAustralia(Position currentLocation)
        {
            // A missing position is reported as outside rather than raising an exception.
            if (currentLocation == null)
            {
                return false;
            }

            foreach (var border in this.australianBorders)
            {
                // The bound is inclusive: a distance exactly equal to RadiusKm counts as inside.
                if (currentLocation.DistanceTo(border.Centre) <= border.RadiusKm)
                {
                    return true;
                }
            }

            // Reached only when no circle contains the point.
            return false;
        }

        /// <summary>
        /// Private circle type pairing a centre with a radius, used only by this checker's list.
        /// </summary>
        private class GeoRegion
        {
            public Position Centre { get; set; }

            public double RadiusKm { get; set; }
        }
    }
}

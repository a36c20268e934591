/*
 * Decides whether a position lies inside any of five fixed circular regions, each a centre plus a
 * radius. The constructor builds the regions once, and IsLocatedInAustralia checks them in turn,
 * returning true at the first match.
 */
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    internal sealed class AustraliaLocationChecker : LocationClassifier
    {
        /// <summary>
        /// The list is filled only in the constructor and only read afterwards, so every call sees
        /// the same five regions.
        /// </summary>
        private readonly List<Region> regions = new List<Region>();

        public AustraliaLocationChecker()
        {
            regions.Add(new Region
            {
                Centre = new Position
                {
                    Latitude = -26.650527,
                    Longitude = 122.958943,
                },
                Radius = 1196.045,
            });
            regions.Add(new Region
                { Centre = new Position { Latitude = -28.828432, Longitude = 136.318359 }, Radius = 1196.045 });
            regions.Add(new Region
                { Centre = new Position { Latitude = -20.615433, Longitude = 132.802734 }, Radius = 1196.045 });
            regions.Add(new Region
                { Centre = new Position { Latitude = -20.615433, Longitude = 141.591796 }, Radius = 1196.045 });
            regions.Add(new Region
                { Centre = new Position { Latitude = -32.753209, Longitude = 143.701171 }, Radius = 1373.071 });
        }

        public bool IsLocatedInAustralia(Position position)
        {
            bool result = false;
            // A null position is reported as outside rather than raising an error.
            if (position == null)
            {
                return false;
            }

            // The region order changes only how soon the loop stops, not the result. Because the
            // test is inclusive, a distance of exactly 1196.045 from the first centre still counts
            // as inside.
            foreach (Region region in regions)
            {
                // Radius is compared directly with the value DistanceTo returns, so both must
                // use the same distance unit.
                if (position.DistanceTo(region.Centre) <= region.Radius)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        private class Region
        {
            public Position Centre { get; set; }

            public double Radius { get; set; }
        }
    }
}

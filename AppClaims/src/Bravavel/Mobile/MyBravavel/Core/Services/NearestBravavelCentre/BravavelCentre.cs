/*
 * Holds one service centre's name, address parts and map position, and derives from DotLiquid's
 * Drop so templates can read its properties. It is built either from a ProviderLocation or from
 * separate field values. FullAddress and AddressDisplayText are built on each read from the
 * current property values, leave out empty parts, and are kept out of JSON output.
 */
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using DotLiquid;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre
{
    using App.Claims;
    using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
    using DotLiquid;
    using Newtonsoft.Json;

    public sealed class BravavelCentre : Drop
    {
        public BravavelCentre()
        {
        }

        /// <summary>
        /// Coordinates[0] becomes Longitude and Coordinates[1] becomes Latitude. A null result, a
        /// null LocationPoint, or fewer than two coordinates throws before the chained constructor
        /// runs.
        /// </summary>
        public BravavelCentre(ProviderLocation result) : this(result.BranchName, result.Address1, result.Address2,
            result.Suburb, result.StateAbbr, result.PostCode, new Position
            {
                Latitude = result.LocationPoint.Coordinates[1],
                Longitude = result.LocationPoint.Coordinates[0]
            })
        {
        }

        public BravavelCentre(string name, string address1, string address2, string suburb, string state,
            string postCode, Position location)
        {
            Name = name;
            Address1 = address1;
            Address2 = address2;
            Suburb = suburb;
            State = state;
            PostCode = postCode;
            Location = location;
        }

        public string Name { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Suburb { get; set; }

        public string State { get; set; }

        public string PostCode { get; set; }

        public Position Location { get; set; }

        /// <summary>
        /// Empty or null parts are filtered out before joining, so a missing Address2 gives four
        /// parts with no doubled separator between them.
        /// </summary>
        [JsonIgnore]
        public string FullAddress =>
            string.Join(StringTable3.GetString(58257),
                new[] { this.Address1, this.Address2, this.Suburb, this.State, this.PostCode }.Where(str =>
                    !string.IsNullOrEmpty(str)));

        [JsonIgnore]
        public string AddressDisplayText
        {
            get
            {
                // Trim strips only spaces, commas and line breaks from the ends, so separators
                // made of those characters are left behind when Suburb or PostCode is empty. If
                // all three are empty the string can trim down to nothing, and the filter below
                // then drops it.
                string suburbStatePostcode = $"{this.Suburb}{StringTable3.GetString(58260)}{this.State}{StringTable3.GetString(58262)}{this.PostCode}".Trim(' ', ',', '\n', '\r');
                return string.Join(StringTable3.GetString(58217),
                    new[] { this.Address1, this.Address2, suburbStatePostcode }.Where(str => !string.IsNullOrEmpty(str)));
            }
        }
    }
}

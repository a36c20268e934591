/*
 * Locality record holding suburb name, postcode, state, id and position. FromLocation builds it
 * from a Locality, and ToString shows the postcode, a resource string and the suburb name passed
 * through StringExtensions2.ToPascalCase.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;

namespace App.Claims
{
    public sealed class PostcodeSuburb
    {
        private string _SuburbName;
        private string _PostCode;
        private string _State;
        private Position _position;
        private string _SuburbId;
        public string SuburbName
        {
            get
            {
                return _SuburbName;
            }
            set
            {
                _SuburbName = value;
            }
        }
        public string PostCode
        {
            get
            {
                return _PostCode;
            }
            set
            {
                _PostCode = value;
            }
        }
        public string State
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
            }
        }
        public Position Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }
        public string SuburbId
        {
            get
            {
                return _SuburbId;
            }
            set
            {
                _SuburbId = value;
            }
        }
        public override string ToString()
        {
            // The joined text itself is used as the format string with no arguments, so a brace in
            // any part is read as format syntax, and a placeholder makes string.Format throw
            // FormatException.
            return string.Format(PostCode + ResourceStrings.GetString(86798) + StringExtensions2.ToPascalCase(SuburbName, false), Array.Empty<object>());
        }
        /// <summary>
        /// A null location or LocationPoint, or fewer than two coordinates, throws instead of
        /// returning; no other field is checked.
        /// </summary>
        public static PostcodeSuburb FromLocation(Locality location)
        {
            PostcodeSuburb suburb = new PostcodeSuburb
            {
                SuburbName = location.LocalityName,
                PostCode = location.Postcode,
                State = location.State,
                SuburbId = location.Id
            };
            // Index 1 is read as latitude and index 0 as longitude, so a point [151.2, -33.9]
            // gives latitude -33.9 and longitude 151.2.
            double latitude = location.LocationPoint.Coordinates[1];
            double longitude = location.LocationPoint.Coordinates[0];
            suburb.Position = new Position
            {
                Latitude = latitude,
                Longitude = longitude
            };
            return suburb;
        }
    }
}

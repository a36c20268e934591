/*
 * Defines two Newtonsoft.Json data shapes with no logic or validation. Location2 is a flat record
 * pairing a person with a location: name and address parts, a coordinate, arrays of codes and
 * labels, yes/no flags, and contact details. GeoJsonObject carries the member names of a GeoJSON
 * geometry object. Each JsonProperty attribute fixes the camel-case key used for both reading and
 * writing, so renaming a C# property keeps the JSON unchanged, but editing an attribute string
 * changes the wire format.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
	/// <summary>
	/// A key missing from the input leaves the default value: null for strings, arrays and nested
	/// objects, false for bools, and 0 for StarRating. A consumer must allow for null arrays and
	/// cannot tell a missing flag from an explicit false.
	/// </summary>
	internal sealed class Location2
	{
        [JsonProperty("iphoneSequence")]
        public string IphoneSequence { get; set; }

        [JsonProperty("personAtLocationKey")]
        public string PersonAtLocationKey { get; set; }

        [JsonProperty("personKey")]
        public string PersonKey { get; set; }

        [JsonProperty("locationKey")]
        public string LocationKey { get; set; }

        [JsonProperty("searchableNames")]
        public string SearchableNames { get; set; }

        [JsonProperty("personName")]
        public string PersonName { get; set; }

        [JsonProperty("personTitle")]
        public string PersonTitle { get; set; }

        [JsonProperty("personFirstname")]
        public string PersonFirstname { get; set; }

        [JsonProperty("personLastname")]
        public string PersonLastname { get; set; }

        [JsonProperty("locationName")]
        public string LocationName { get; set; }

        [JsonProperty("streetAddress")]
        public string StreetAddress { get; set; }

        [JsonProperty("streetAddress1")]
        public string StreetAddress1 { get; set; }

        [JsonProperty("streetAddress2")]
        public string StreetAddress2 { get; set; }

        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        /// <summary>
        /// The Coordinate type's own attributes decide the keys inside this nested object.
        /// </summary>
        [JsonProperty("locationCoordinate")]
        public Coordinate LocationCoordinate { get; set; }

        /// <summary>
        /// Each code array and its label array, such as TypeCodes and Types, are independent
        /// properties. Nothing here keeps their lengths or order in step.
        /// </summary>
        [JsonProperty("typeCodes")]
        public string[] TypeCodes { get; set; }

        [JsonProperty("types")]
        public string[] Types { get; set; }

        [JsonProperty("subTypeCodes")]
        public string[] SubTypeCodes { get; set; }

        [JsonProperty("subTypes")]
        public string[] SubTypes { get; set; }

        [JsonProperty("specialityTagCodes")]
        public string[] SpecialityTagCodes { get; set; }

        [JsonProperty("specialityTags")]
        public string[] SpecialityTags { get; set; }

        [JsonProperty("tagCodes")]
        public string[] TagCodes { get; set; }

        [JsonProperty("tags")]
        public string[] Tags { get; set; }

        [JsonProperty("agreementCodes")]
        public string[] AgreementCodes { get; set; }

        [JsonProperty("agreements")]
        public string[] Agreements { get; set; }

        [JsonProperty("isBravavelBrand")]
        public bool IsBravavelBrand { get; set; }

        [JsonProperty("isBravavelOwned")]
        public bool IsBravavelOwned { get; set; }

        [JsonProperty("facilityTagCodes")]
        public string[] FacilityTagCodes { get; set; }

        [JsonProperty("facilityTags")]
        public string[] FacilityTags { get; set; }

        [JsonProperty("personTagCodes")]
        public string[] PersonTagCodes { get; set; }

        [JsonProperty("personTags")]
        public string[] PersonTags { get; set; }

        [JsonProperty("bookingUrl")]
        public string BookingUrl { get; set; }

        /// <summary>
        /// No range is enforced, and a missing key reads as 0. Whether the rating is shown is held
        /// separately in AllowVisibleRating.
        /// </summary>
        [JsonProperty("starRating")]
        public int StarRating { get; set; }

        [JsonProperty("allowVisibleRating")]
        public bool AllowVisibleRating { get; set; }

        /// <summary>
        /// OpenHourList and OpeningHours are filled independently from their own keys, and nothing
        /// keeps the two consistent.
        /// </summary>
        [JsonProperty("openHourList")]
        public string[] OpenHourList { get; set; }

        [JsonProperty("openingHours")]
        public string OpeningHours { get; set; }

        [JsonProperty("providerNumber")]
        public string ProviderNumber { get; set; }

        [JsonProperty("facilityPhone")]
        public string FacilityPhone { get; set; }

        [JsonProperty("facilityWebsite")]
        public string FacilityWebsite { get; set; }

        [JsonProperty("facilityEmail")]
        public string FacilityEmail { get; set; }

        [JsonProperty("facilityFax")]
        public string FacilityFax { get; set; }

        [JsonProperty("carParking")]
        public bool CarParking { get; set; }

        [JsonProperty("publicTransport")]
        public bool PublicTransport { get; set; }

        [JsonProperty("wheelchairAccessible")]
        public bool WheelchairAccessible { get; set; }

        [JsonProperty("kidsFriendly")]
        public bool KidsFriendly { get; set; }

        /// <summary>
        /// The JSON key spells URL in capitals while the property uses Url. Output always uses the
        /// attribute spelling.
        /// </summary>
        [JsonProperty("facilityPictureURL")]
        public string[] FacilityPictureUrl { get; set; }

        [JsonProperty("gaveAuthority")]
        public bool GaveAuthority { get; set; }

        [JsonProperty("contained")]
        public bool Contained { get; set; }
    }

    /// <summary>
    /// Type is a free string and is never checked against the shape of Coordinates.
    /// </summary>
    internal sealed class GeoJsonObject
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("coordinates")]
        public Position2 Coordinates { get; set; }

        /// <summary>
        /// Under GeoJSON, bbox lists every minimum followed by every maximum. For two dimensions
        /// that gives four numbers, for example [minX, minY, maxX, maxY].
        /// </summary>
        [JsonProperty("bbox")]
        public double[] Bbox { get; set; }

        /// <summary>
        /// Crs is a nested GeometryInfo object whose keys are set by that type.
        /// </summary>
        [JsonProperty("crs")]
        public GeometryInfo Crs { get; set; }
    }
}

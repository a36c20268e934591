/*
 * Holds one facility's listing as a plain data record that Newtonsoft.Json fills from, or writes
 * out to, a JSON object. Each public property wraps a private field with no extra logic. Its
 * JsonProperty attribute fixes the exact JSON key, so renaming a C# property leaves the wire
 * format alone, while editing an attribute string changes it. The record is made of text fields, a
 * nested coordinate, several string arrays and a set of boolean and integer flags. No member
 * checks a value or ties fields together, so any consistency between them comes only from the JSON
 * that arrives.
 */
namespace App.Claims
{
    /// <summary>
    /// Sealed and with no access modifier, so it is internal to its assembly and cannot be
    /// subclassed. The serializer creates it through the implicit parameterless constructor and
    /// then calls the setter for each key present in the JSON.
    /// </summary>
    sealed class FacilityRecord
    {
        /// <summary>
        /// Kept as a string with no parsing, so the text the JSON carries passes through unchanged,
        /// whether or not it looks numeric.
        /// </summary>
        string iphoneSequence; [Newtonsoft.Json.JsonProperty("iphoneSequence")] public string IphoneSequence {
            get { return iphoneSequence; } set { iphoneSequence = value; }
        }

        string hbaPracNo; [Newtonsoft.Json.JsonProperty("hbaPracNo")] public string HbaPracNo {
            get { return hbaPracNo; } set { hbaPracNo = value; }
        }

        /// <summary>
        /// PersonRecord maps the same personKey and locationKey JSON names, so both record types
        /// read these fields the same way. Nothing in this class uses them to look anything up.
        /// </summary>
        string personKey; [Newtonsoft.Json.JsonProperty("personKey")] public string PersonKey {
            get { return personKey; } set { personKey = value; }
        }

        string locationKey; [Newtonsoft.Json.JsonProperty("locationKey")] public string LocationKey {
            get { return locationKey; } set { locationKey = value; }
        }

        string locationName; [Newtonsoft.Json.JsonProperty("locationName")] public string LocationName {
            get { return locationName; } set { locationName = value; }
        }

        /// <summary>
        /// A single string rather than an array, so any splitting into separate names has to happen
        /// outside this class.
        /// </summary>
        string searchableNames; [Newtonsoft.Json.JsonProperty("searchableNames")] public string SearchableNames {
            get { return searchableNames; } set { searchableNames = value; }
        }

        /// <summary>
        /// StreetAddress, StreetAddress1 and StreetAddress2 are three independent strings. Nothing
        /// combines them, so each holds exactly what the JSON supplies and stays null when its key
        /// is absent.
        /// </summary>
        string streetAddress; [Newtonsoft.Json.JsonProperty("streetAddress")] public string StreetAddress {
            get { return streetAddress; } set { streetAddress = value; }
        }

        string streetAddress1; [Newtonsoft.Json.JsonProperty("streetAddress1")] public string StreetAddress1 {
            get { return streetAddress1; } set { streetAddress1 = value; }
        }

        string streetAddress2; [Newtonsoft.Json.JsonProperty("streetAddress2")] public string StreetAddress2 {
            get { return streetAddress2; } set { streetAddress2 = value; }
        }

        string suburb; [Newtonsoft.Json.JsonProperty("suburb")] public string Suburb {
            get { return suburb; } set { suburb = value; }
        }

        string postcode; [Newtonsoft.Json.JsonProperty("postcode")] public string Postcode {
            get { return postcode; } set { postcode = value; }
        }

        string state; [Newtonsoft.Json.JsonProperty("state")] public string State {
            get { return state; } set { state = value; }
        }

        string country; [Newtonsoft.Json.JsonProperty("country")] public string Country {
            get { return country; } set { country = value; }
        }

        /// <summary>
        /// Filled from the nested locationCoordinate value; how that value's own members map is
        /// decided by the Coordinate type, not here.
        /// </summary>
        Coordinate locationCoordinate; [Newtonsoft.Json.JsonProperty("locationCoordinate")] public Coordinate LocationCoordinate {
            get { return locationCoordinate; } set { locationCoordinate = value; }
        }

        /// <summary>
        /// Each code array sits beside a label array (typeCodes with types, subTypeCodes with
        /// subTypes, and so on). Each array is deserialized on its own, so their lengths and order
        /// come only from the incoming JSON. The setter stores the given array reference, so
        /// changing that array later changes what the property returns.
        /// </summary>
        string[] typeCodes; [Newtonsoft.Json.JsonProperty("typeCodes")] public string[] TypeCodes {
            get { return typeCodes; } set { typeCodes = value; }
        }

        string[] types; [Newtonsoft.Json.JsonProperty("types")] public string[] Types {
            get { return types; } set { types = value; }
        }

        string[] subTypeCodes; [Newtonsoft.Json.JsonProperty("subTypeCodes")] public string[] SubTypeCodes {
            get { return subTypeCodes; } set { subTypeCodes = value; }
        }

        string[] subTypes; [Newtonsoft.Json.JsonProperty("subTypes")] public string[] SubTypes {
            get { return subTypes; } set { subTypes = value; }
        }

        string[] specialityTagCodes; [Newtonsoft.Json.JsonProperty("specialityTagCodes")] public string[] SpecialityTagCodes {
            get { return specialityTagCodes; } set { specialityTagCodes = value; }
        }

        string[] specialityTags; [Newtonsoft.Json.JsonProperty("specialityTags")] public string[] SpecialityTags {
            get { return specialityTags; } set { specialityTags = value; }
        }

        string[] agreementCodes; [Newtonsoft.Json.JsonProperty("agreementCodes")] public string[] AgreementCodes {
            get { return agreementCodes; } set { agreementCodes = value; }
        }

        string[] agreements; [Newtonsoft.Json.JsonProperty("agreements")] public string[] Agreements {
            get { return agreements; } set { agreements = value; }
        }

        /// <summary>
        /// Boolean fields default to false when their key is missing, so after deserialization an
        /// absent key looks the same as an explicit false.
        /// </summary>
        bool isBravavelBrand; [Newtonsoft.Json.JsonProperty("isBravavelBrand")] public bool IsBravavelBrand {
            get { return isBravavelBrand; } set { isBravavelBrand = value; }
        }

        bool isBravavelOwned; [Newtonsoft.Json.JsonProperty("isBravavelOwned")] public bool IsBravavelOwned {
            get { return isBravavelOwned; } set { isBravavelOwned = value; }
        }

        string[] facilityTagCodes; [Newtonsoft.Json.JsonProperty("facilityTagCodes")] public string[] FacilityTagCodes {
            get { return facilityTagCodes; } set { facilityTagCodes = value; }
        }

        string[] facilityTags; [Newtonsoft.Json.JsonProperty("facilityTags")] public string[] FacilityTags {
            get { return facilityTags; } set { facilityTags = value; }
        }

        string bookingUrl; [Newtonsoft.Json.JsonProperty("bookingUrl")] public string BookingUrl {
            get { return bookingUrl; } set { bookingUrl = value; }
        }

        /// <summary>
        /// An int with no range check. A missing key yields 0, and any integer in the JSON is kept
        /// as it is. AllowVisibleRating is a separate flag that this class never consults.
        /// </summary>
        int starRating; [Newtonsoft.Json.JsonProperty("starRating")] public int StarRating {
            get { return starRating; } set { starRating = value; }
        }

        bool allowVisibleRating; [Newtonsoft.Json.JsonProperty("allowVisibleRating")] public bool AllowVisibleRating {
            get { return allowVisibleRating; } set { allowVisibleRating = value; }
        }

        string facilityInformation; [Newtonsoft.Json.JsonProperty("facilityInformation")] public string FacilityInformation {
            get { return facilityInformation; } set { facilityInformation = value; }
        }

        /// <summary>
        /// OpenHourList and OpeningHours are stored separately, and setting one never updates the
        /// other.
        /// </summary>
        string[] openHourList; [Newtonsoft.Json.JsonProperty("openHourList")] public string[] OpenHourList {
            get { return openHourList; } set { openHourList = value; }
        }

        string openingHours; [Newtonsoft.Json.JsonProperty("openingHours")] public string OpeningHours {
            get { return openingHours; } set { openingHours = value; }
        }

        /// <summary>
        /// Phone, website, email and fax are kept as raw strings with no format check.
        /// </summary>
        string facilityPhone; [Newtonsoft.Json.JsonProperty("facilityPhone")] public string FacilityPhone {
            get { return facilityPhone; } set { facilityPhone = value; }
        }

        string facilityWebsite; [Newtonsoft.Json.JsonProperty("facilityWebsite")] public string FacilityWebsite {
            get { return facilityWebsite; } set { facilityWebsite = value; }
        }

        string facilityEmail; [Newtonsoft.Json.JsonProperty("facilityEmail")] public string FacilityEmail {
            get { return facilityEmail; } set { facilityEmail = value; }
        }

        string facilityFax; [Newtonsoft.Json.JsonProperty("facilityFax")] public string FacilityFax {
            get { return facilityFax; } set { facilityFax = value; }
        }

        /// <summary>
        /// Each of these amenity flags is independent, and each reads as false when its key is
        /// absent.
        /// </summary>
        bool carParking; [Newtonsoft.Json.JsonProperty("carParking")] public bool CarParking {
            get { return carParking; } set { carParking = value; }
        }

        bool publicTransport; [Newtonsoft.Json.JsonProperty("publicTransport")] public bool PublicTransport {
            get { return publicTransport; } set { publicTransport = value; }
        }

        bool wheelchairAccessible; [Newtonsoft.Json.JsonProperty("wheelchairAccessible")] public bool WheelchairAccessible {
            get { return wheelchairAccessible; } set { wheelchairAccessible = value; }
        }

        bool kidsFriendly; [Newtonsoft.Json.JsonProperty("kidsFriendly")] public bool KidsFriendly {
            get { return kidsFriendly; } set { kidsFriendly = value; }
        }

        /// <summary>
        /// The JSON key is spelled facilityPictureURL with an upper-case URL, unlike the C# name,
        /// and the attribute keeps that spelling when the object is written out. Although the name
        /// is singular, the value is an array.
        /// </summary>
        string[] facilityPictureUrl; [Newtonsoft.Json.JsonProperty("facilityPictureURL")] public string[] FacilityPictureUrl {
            get { return facilityPictureUrl; } set { facilityPictureUrl = value; }
        }

        /// <summary>
        /// Both flags follow the same default-to-false rule as the flags above.
        /// </summary>
        bool gaveAuthority; [Newtonsoft.Json.JsonProperty("gaveAuthority")] public bool GaveAuthority {
            get { return gaveAuthority; } set { gaveAuthority = value; }
        }

        bool contained; [Newtonsoft.Json.JsonProperty("contained")] public bool Contained {
            get { return contained; } set { contained = value; }
        }
    }
}

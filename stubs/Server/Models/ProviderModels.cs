// JSON shapes of the app's find-a-provider models: ProviderCategory2 and ProviderSearchRequest/FacilityResponse/
// FacilityLocation (the backend's provider search), and the search index documents of IAzureFindProviderApi
// (AddressRecord, ProviderLocation, GapCoverProvider, GeometryShape, in a {"value": [...]} collection), by their JSON names.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    public sealed class ProviderTypeCode
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("subTypes")]
        public ProviderTypeCode[] SubTypes { get; set; } = new ProviderTypeCode[0];
    }

    public sealed class GeoPoint
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }
    }

    public sealed class ProviderSearch
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("subType")]
        public string SubType { get; set; }

        [JsonProperty("searchPoint")]
        public GeoPoint SearchPoint { get; set; }

        // Metres.
        [JsonProperty("radius")]
        public double Radius { get; set; }

        [JsonProperty("maxResults")]
        public int MaxResults { get; set; }
    }

    public sealed class FacilityResponse
    {
        [JsonProperty("results")]
        public Provider[] Results { get; set; }
    }

    // A provider at a location: a practitioner (PersonName set) or a facility (no PersonName).
    public sealed class Provider
    {
        // The category code (ExtraProvider, MedicalProvider, Hospital, Practitioner) and sub-type code it is found under.
        [JsonIgnore]
        public string Category { get; set; }

        [JsonIgnore]
        public string SubType { get; set; }

        [JsonProperty("personName")]
        public string PersonName { get; set; }

        [JsonProperty("locationName")]
        public string FacilityName { get; set; }

        [JsonProperty("streetAddress1")]
        public string StreetAddress1 { get; set; }

        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("locationCoordinate")]
        public GeoPoint Location { get; set; }

        // Agreement codes as the backend writes them ("80" members first, "81" platinum, "85" partners, ...).
        [JsonProperty("agreementCodes")]
        public string[] AgreementCodes { get; set; } = new string[0];

        [JsonProperty("isBravavelOwned")]
        public bool? IsBravavelOwned { get; set; }

        [JsonProperty("providerNumber")]
        public string ProviderNumber { get; set; }

        [JsonProperty("facilityPhone")]
        public string FacilityPhone { get; set; }

        [JsonProperty("facilityWebsite")]
        public string FacilityWebsite { get; set; }
    }

    public sealed class SearchIndexResponse<T>
    {
        [JsonProperty("value")]
        public List<T> Results { get; set; }
    }

    public sealed class IndexPoint
    {
        // Longitude, then latitude.
        [JsonProperty("coordinates")]
        public double[] Coordinates { get; set; }
    }

    public sealed class Locality
    {
        public string Id { get; set; }

        public string State { get; set; }

        public string Postcode { get; set; }

        public string LocalityName { get; set; }

        public IndexPoint LocationPoint { get; set; }
    }

    public sealed class Branch
    {
        public string Id { get; set; }

        public string BranchName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Suburb { get; set; }

        public string StateAbbr { get; set; }

        public string PostCode { get; set; }

        public string Phone { get; set; }

        public IndexPoint LocationPoint { get; set; }
    }

    public sealed class OshcDoctor
    {
        public string Id { get; set; }

        public string OrgName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string Suburb { get; set; }

        public string StateAbbr { get; set; }

        public string PostCode { get; set; }

        public string Phone { get; set; }

        public string Web { get; set; }

        public IndexPoint LocationPoint { get; set; }
    }

    public sealed class SuburbBoundary
    {
        // The ids of the localities (Locality.Id) it bounds.
        public string[] PostcodeIds { get; set; }

        // Base64 WKB.
        public string Shape { get; set; }
    }
}

/*
 * Describes a hospital entry read from JSON. It holds string fields for identity, contract and
 * address details, a location stored as a GeoJsonObject, and a last-modified time. Each property
 * takes its key from a JsonProperty attribute, and the class has no methods.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class HospitalRecord
    {
        [JsonProperty("recordType")]
        public string RecordType { get; set; }

        [JsonProperty("contractType")]
        public string ContractType { get; set; }

        [JsonProperty("hospitalGapType")]
        public string HospitalGapType { get; set; }

        [JsonProperty("hospitalType")]
        public string HospitalType { get; set; }

        /// <summary>
        /// Id is a string, so identifiers keep whatever form the JSON provides, with no numeric
        /// conversion.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("orgName")]
        public string OrgName { get; set; }

        [JsonProperty("address1")]
        public string Address1 { get; set; }

        [JsonProperty("address2")]
        public string Address2 { get; set; }

        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        [JsonProperty("stateFull")]
        public string StateFull { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("stateAbbr")]
        public string StateAbbr { get; set; }

        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        [JsonProperty("locationPoint")]
        public GeoJsonObject LocationPoint { get; set; }

        /// <summary>
        /// Not nullable, so an absent key leaves this as DateTime.MinValue.
        /// </summary>
        [JsonProperty("lastModifiedDate")]
        public DateTime LastModifiedDate { get; set; }
    }
}

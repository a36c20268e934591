/*
 * Models provider locations deserialized from a "value" array. Each ProviderLocation carries
 * address and contact strings plus a GeoPoint2 position.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class GeoPoint2
    {
        /// <summary>
        /// Coordinates arrive as a plain JSON number array, and the code sets no order or length on
        /// it.
        /// </summary>
        [JsonProperty("coordinates")]
        public IList<double> Coordinates { get; set; }
    }

    public sealed class ProviderLocation
    {
        /// <summary>
        /// These properties have no JsonProperty, so Newtonsoft matches them to JSON keys by name,
        /// ignoring case.
        /// </summary>
        public string Id { get; set; }

        public string OrgName { get; set; }

        public string ProviderNumber { get; set; }

        public string ProviderName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string PostCode { get; set; }

        public string StateFull { get; set; }

        public string Phone { get; set; }

        public string StateAbbr { get; set; }

        public string Web { get; set; }

        public string Suburb { get; set; }

        public string Email { get; set; }

        public string BranchName { get; set; }

        public GeoPoint2 LocationPoint { get; set; }
    }

    internal sealed class ProviderLocationResponse : CollectionResponse<ProviderLocation>
    {
    }
}

/*
 * Data shape for a provider record with address, contact and location fields; the response type
 * binds a JSON "value" array of these records to Results.
 */
namespace App.Claims
{
    public sealed class GapCoverProvider
    {
        public string Id { get; set; }

        public string OrgName { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string PostCode { get; set; }

        public string StateFull { get; set; }

        public string Phone { get; set; }

        public string StateAbbr { get; set; }

        public string Suburb { get; set; }

        public string GapType { get; set; }

        /// <summary>
        /// Uses the same GeoPoint2 type as ProviderLocation; without JsonProperty attributes,
        /// Newtonsoft binds these properties by name, ignoring case.
        /// </summary>
        public GeoPoint2 LocationPoint { get; set; }

        public string Web { get; set; }
    }

    internal sealed class GapCoverProviderResponse : CollectionResponse<GapCoverProvider>
    {
    }
}

namespace App.Claims {
    using Newtonsoft.Json;

    /// <summary>
    /// Provider record as returned by the provider search service, deserialized with
    /// Newtonsoft.Json. Property names map to the JSON keys given in each attribute, so renaming a
    /// C# property is safe but changing an attribute string breaks deserialization. Value-type
    /// members such as PriorityOrder, IsPractice and LastModifiedDate fall back to 0, false and
    /// DateTime.MinValue when the key is absent, so a missing value cannot be told apart from a
    /// real default.
    /// </summary>
    internal sealed class ProviderSearchDetails {

        /// <summary>
        /// Gets or sets the provider number.
        /// Examples: PR003091$LOC002
        /// </summary>
        [JsonProperty("providerNumber")]
        public string ProviderNumber { get; set; }

        /// <summary>
        /// Gets or sets the provider name.
        /// </summary>
        [JsonProperty("providerName")]
        public string ProviderName { get; set; }

        /// <summary>
        /// Gets or sets the provider type.
        /// Examples: Organisation
        /// </summary>
        [JsonProperty("providerType")]
        public string ProviderType { get; set; }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// Examples: Dr, Ms, Miss, Mr, Mrs, Mx, Prof, Madam, Counsellor, ...
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the specialty type.
        /// Examples: Health Professional, Organisation
        /// </summary>
        [JsonProperty("specialtyType")]
        public string SpecialtyType { get; set; }

        /// <summary>
        /// Gets or sets the web.
        /// </summary>
        [JsonProperty("web")]
        public string Web { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the contract type.
        /// Examples: In, Out, GapsWorks
        /// </summary>
        [JsonProperty("contractType")]
        public string ContractType { get; set; }

        /// <summary>
        /// Gets or sets the provider gap code.
        /// </summary>
        [JsonProperty("providerGapCode")]
        public string ProviderGapCode { get; set; }

        /// <summary>
        /// Gets or sets the specialty codes.
        /// Examples: 099, 302, 303
        /// </summary>
        [JsonProperty("specialityCodes")]
        public string[] SpecialityCodes { get; set; }

        /// <summary>
        /// Gets or sets the practitioner code.
        /// </summary>
        [JsonProperty("practitionerCode")]
        public string PractitionerCode { get; set; }

        /// <summary>
        /// Gets or sets the priority order.
        /// </summary>
        [JsonProperty("priorityOrder")]
        public int PriorityOrder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is practice.
        /// Examples: True, False
        /// </summary>
        [JsonProperty("isPractice")]
        public bool IsPractice { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// Examples: PR003091$LOC002
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the org name.
        /// </summary>
        [JsonProperty("orgName")]
        public string OrgName { get; set; }

        /// <summary>
        /// Gets or sets the address1.
        /// </summary>
        [JsonProperty("address1")]
        public string Address1 { get; set; }

        /// <summary>
        /// Gets or sets the address2.
        /// </summary>
        [JsonProperty("address2")]
        public string Address2 { get; set; }

        /// <summary>
        /// Gets or sets the post code.
        /// Examples: 3051, 3017, 3195, 3785, 6027, 6075, 6152, 5073, 5110, 5160, ...
        /// </summary>
        [JsonProperty("postCode")]
        public string PostCode { get; set; }

        /// <summary>
        /// Gets or sets the state full.
        /// Examples: Vic, NSW, QLD, WA, SA
        /// </summary>
        [JsonProperty("stateFull")]
        public string StateFull { get; set; }

        /// <summary>
        /// Gets or sets the phone.
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the state abbr.
        /// Examples: VIC, NSW, QLD, WA, SA
        /// </summary>
        [JsonProperty("stateAbbr")]
        public string StateAbbr { get; set; }

        /// <summary>
        /// Gets or sets the suburb.
        /// Examples: NORTH MELBOURNE, MOUNT WAVERLEY, CRANBOURNE WEST, MAGILL, ...
        /// </summary>
        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        /// <summary>
        /// Gets or sets the location point.
        /// </summary>
        [JsonProperty("locationPoint")]
        public GeoJsonObject LocationPoint { get; set; }

        /// <summary>
        /// Gets or sets the last modified date.
        /// Examples: 3/09/2022 06:48:08
        /// </summary>
        [JsonProperty("lastModifiedDate")]
        public System.DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// Builds a partial record from a HealthProvider. Only the number, name, address lines,
        /// postcode, state and suburb are copied; every other member stays null or default, so
        /// callers must not expect contact details, codes or a location point. The source must not
        /// be null, since its members are read without a check.
        /// </summary>
        public static ProviderSearchDetails FromProviderSource(HealthProvider source)
        {
            // The field names do not line up one to one: ProviderId becomes ProviderNumber, State
            // is stored in StateFull rather than StateAbbr, and the source's third address line
            // Address3 becomes the Suburb. Keep this mapping if either type changes.
            return new ProviderSearchDetails
            {
                ProviderNumber = source.ProviderId,
                ProviderName = source.ProviderName,
                Address1 = source.Address1,
                Address2 = source.Address2,
                PostCode = source.Postcode,
                StateFull = source.State,
                Suburb = source.Address3
            };
        }
    }
}

namespace App.Claims {
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.FindProvider;
    using Newtonsoft.Json;

    /// <summary>
    /// Facility location as returned by the facility search. The C# name FacilityName reads the
    /// JSON key "locationName", so search by that key when tracing data. AgreementCodes is read
    /// through ProviderAgreementArrayConverter, so its wire format is whatever that converter
    /// accepts, not a plain JSON array of objects. The two brand flags are nullable so that an
    /// absent key stays null instead of becoming false. Contained is not nullable and reads as
    /// false when absent.
    /// </summary>
    internal sealed class FacilityLocation {

        /// <summary>
        /// Gets or sets the person name.
        /// </summary>
        [JsonProperty("personName")]
        public string PersonName { get; set; }

        /// <summary>
        /// Gets or sets the person title.
        /// Examples: Mr, Ms
        /// </summary>
        [JsonProperty("personTitle")]
        public string PersonTitle { get; set; }

        /// <summary>
        /// Gets or sets the person firstname.
        /// </summary>
        [JsonProperty("personFirstname")]
        public string PersonFirstname { get; set; }

        /// <summary>
        /// Gets or sets the person lastname.
        /// </summary>
        [JsonProperty("personLastname")]
        public string PersonLastname { get; set; }

        /// <summary>
        /// Gets or sets the facility name.
        /// </summary>
        [JsonProperty("locationName")]
        public string FacilityName { get; set; }

        /// <summary>
        /// Gets or sets the street address.
        /// </summary>
        [JsonProperty("streetAddress")]
        public string StreetAddress { get; set; }

        /// <summary>
        /// Gets or sets the street address 1.
        /// </summary>
        [JsonProperty("streetAddress1")]
        public string StreetAddress1 { get; set; }

        /// <summary>
        /// Gets or sets the street address 2.
        /// </summary>
        [JsonProperty("streetAddress2")]
        public string StreetAddress2 { get; set; }

        /// <summary>
        /// Gets or sets the suburb.
        /// Examples: ARCHERFIELD, GOONELLABAH, MAGILL, ELIZABETH DOWNS, EPPING, ...
        /// </summary>
        [JsonProperty("suburb")]
        public string Suburb { get; set; }

        /// <summary>
        /// Gets or sets the postcode.
        /// Examples: 4108, 2478, 5073, 5109, 2121, 6010, 6152, 5160, 3304, 2232, ...
        /// </summary>
        [JsonProperty("postcode")]
        public string Postcode { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// Examples: QLD, NSW, WA, SA, VIC
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// Examples: AUSTRALIA
        /// </summary>
        [JsonProperty("country")]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        [JsonProperty("locationCoordinate")]
        public GeoPoint Location { get; set; }

        /// <summary>
        /// Gets or sets the agreement codes.
        /// </summary>
        [JsonProperty("agreementCodes")]
        [JsonConverter(typeof(ProviderAgreementArrayConverter))]
        public ProviderAgreement[] AgreementCodes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is bravavel brand.
        /// Examples: True, False
        /// </summary>
        [JsonProperty("isBravavelBrand")]
        public bool? IsBravavelBrand { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is bravavel owned.
        /// Examples: True, False
        /// </summary>
        [JsonProperty("isBravavelOwned")]
        public bool? IsBravavelOwned { get; set; }

        /// <summary>
        /// Gets or sets the provider number.
        /// Examples: PR000643$LOC002, PR000751$LOC002, PR000856$LOC000, PR000865$LOC002, ...
        /// </summary>
        [JsonProperty("providerNumber")]
        public string ProviderNumber { get; set; }

        /// <summary>
        /// Gets or sets the facility phone.
        /// </summary>
        [JsonProperty("facilityPhone")]
        public string FacilityPhone { get; set; }

        /// <summary>
        /// Gets or sets the facility website.
        /// </summary>
        [JsonProperty("facilityWebsite")]
        public string FacilityWebsite { get; set; }

        /// <summary>
        /// Gets or sets the facility email.
        /// </summary>
        [JsonProperty("facilityEmail")]
        public string FacilityEmail { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether contained.
        /// Examples: True
        /// </summary>
        [JsonProperty("contained")]
        public bool Contained { get; set; }
    }
}

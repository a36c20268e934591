using System;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Country Codes data model.
    /// </summary>
    internal sealed class CountryDialCode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountryDialCode"/> class.
        /// </summary>
        /// <param name="country">The Country.</param>
        /// <param name="phoneCode">The phoneCode.</param>
        /// <param name="regionCode">The regionCode.</param>
        public CountryDialCode(string country, string phoneCode, string regionCode)
        {
            // The constructor stores values as given, without null checks or trimming.
            Country = country;
            PhoneCode = phoneCode;
            RegionCode = regionCode;
        }

        /// <summary>
        /// Gets or sets the Country.
        /// </summary>
        /// <value>Country.</value>
        [JsonProperty(PropertyName = "name")]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the Phone Code.
        /// </summary>
        /// <value>PhoneCode.</value>
        [JsonProperty(PropertyName = "dial_code")]
        public string PhoneCode { get; set; }

        /// <summary>
        /// Gets or sets the Region Code.
        /// </summary>
        /// <value>RegionCode.</value>
        [JsonProperty(PropertyName = "code")]
        public string RegionCode { get; set; }

        /// <summary>
        /// Combines phonecode and regioncode form the appendix text.
        /// </summary>
        /// <returns>Phone code.</returns>
        public string FormatDialCode()
        {
            // Phone code comes first, then the region code between two looked-up separators; a
            // null PhoneCode or RegionCode becomes empty text rather than throwing.
            return $"{this.PhoneCode}{StringTable3.Get(79594)}{this.RegionCode}{StringTable3.Get(79364)}";
        }

        /// <summary>
        /// To the String method.
        /// </summary>
        /// <returns>Value.</returns>
        public override string ToString()
        {
            // Display text is the formatted dial code, a looked-up separator, then the country
            // name, so lists show the code before the country.
            return $"{this.FormatDialCode()}{StringTable3.Get(79386)}{this.Country}";
        }
    }
}

/*
 * JSON model of a postal address, a residential address and a flag saying whether the two are the
 * same. Copy returns a new set typed as object, cloning each address through Clone and leaving a
 * null address null.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class StandardAddressSet
    {
        [JsonProperty("postal")]
        public PostalAddress2 Postal { get; set; }

        [JsonProperty("residential")]
        public PostalAddress2 Residential { get; set; }

        [JsonProperty("isResidentialSameAsPostal")]
        public bool IsResidentialSameAsPostal { get; set; }

        public object Copy()
        {
            return new StandardAddressSet
            {
                Postal = (PostalAddress2)this.Postal?.Clone(),
                Residential = (PostalAddress2)this.Residential?.Clone(),
                IsResidentialSameAsPostal = this.IsResidentialSameAsPostal,
            };
        }
    }
}

/*
 * Reads a validation reply: an entity, result messages under the results key, and a status kept as
 * a plain string.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class ValidationResponse
    {
        [JsonProperty(PropertyName = "entity")]
        public PaymentResponse2 Entity { get; set; }

        [JsonProperty(PropertyName = "results")]
        public ResultMessage[] ResultMessages { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }
}

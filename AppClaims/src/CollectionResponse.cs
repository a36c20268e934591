/*
 * Base for deserialized collection payloads: the JSON "value" array fills Results.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Claims
{
    public abstract class CollectionResponse<T>
        where T : class
    {
        [JsonProperty("value")]
        public List<T> Results { get; set; }
    }
}

using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// ApiException Data Model.
    /// </summary>
    internal sealed class ItemError
    {
        /// <summary>
        /// Gets or sets the response code.
        /// </summary>
        /// <value>The code.</value>
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the message text.
        /// </summary>
        /// <value>The message.</value>
        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the item number.
        /// </summary>
        /// <value>The item number.</value>
        [JsonProperty(PropertyName = "itemNumber")]
        public string ItemNumber { get; set; }
    }
}

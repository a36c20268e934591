/*
 * Job message envelope whose details hold a correlation id, a category tag and an optional handled
 * time. Newtonsoft attributes map them to camel-case JSON names.
 */
namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    internal sealed class JobMessage
    {
        [JsonProperty("details")]
        public JobMessageDetails Details { get; set; }
    }

    internal sealed class JobMessageDetails
    {
        /// <summary>
        /// The properties are get-only, so values arrive only through this constructor; Json.NET
        /// matches constructor parameters to JSON names when deserialising.
        /// </summary>
        public JobMessageDetails(string correlationId, string categoryTag, DateTime? handledTime)
        {
            this.CorrelationId = correlationId;
            this.CategoryTag = categoryTag;
            this.HandledTime = handledTime;
        }

        [JsonProperty("correlationId")]
        public string CorrelationId { get; }

        [JsonProperty("categoryTag")]
        public string CategoryTag { get; }

        [JsonProperty("handledTime")]
        public DateTime? HandledTime { get; }
    }
}

/*
 * Groups the SelectableService entries in Services under an id, name and description, with the
 * last and next selection dates and an update flag.
 */
namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    public sealed class ServiceSelection
    {
        [JsonProperty("lastSelectionDate")]
        public DateTime? LastSelectionDate { get; set; }

        [JsonProperty("nextSelectionDate")]
        public DateTime? NextSelectionDate { get; set; }

        /// <summary>
        /// Nullable, so an absent key reads as null rather than false, keeping unknown apart from
        /// not allowed.
        /// </summary>
        [JsonProperty("updateAllowableAtRequestDate")]
        public bool? UpdateAllowableAtRequestDate { get; set; }

        [JsonProperty("externalReferenceId")]
        public string ExternalReferenceId { get; set; }

        [JsonProperty("services")]
        public SelectableService[] Services { get; set; }

        [JsonProperty("id")]
        public long? Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}

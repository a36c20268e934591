/*
 * One topic's communication setting, serialised by Newtonsoft.Json under the camel-case keys
 * given.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Newtonsoft.Json;

namespace App.Claims;

public sealed class CommunicationPreference
{
    /// <summary>
    /// Nullable, so a null or absent JSON value stays null instead of becoming zero.
    /// </summary>
    [JsonProperty("communicationPrefId")]
    public long? CommunicationPrefId { get; set; }

    [JsonProperty("topicId")]
    public int TopicId { get; set; }

    [JsonProperty("topicName")]
    public string TopicName { get; set; }

    [JsonProperty("contactPreference")]
    public CommPrefContactType? ContactPreference { get; set; }

    [JsonProperty("optIn")]
    public bool OptIn { get; set; }
}

/*
 * Models communication preferences as JSON: CommunicationPreferences holds two lists of
 * CommunicationTopic and one ServiceCommunicationGroup, which in turn lists ServiceSetting entries
 * for a member number. MarketingConsent stands apart as a single opt-out flag. Every property is
 * mapped by an explicit JsonProperty name, so renaming a C# property leaves the wire format
 * unchanged.
 */
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Person;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class CommunicationPreferences
    {
        [JsonProperty("essentialInformation")]
        public List<CommunicationTopic> EssentialInformation { get; set; }

        [JsonProperty("marketingTopics")]
        public List<CommunicationTopic> MarketingTopics { get; set; }

        [JsonProperty("serviceCommunications")]
        public ServiceCommunicationGroup ServiceCommunications { get; set; }
    }

    public sealed class CommunicationTopic
    {
        /// <summary>
        /// Nullable, so a topic without a stored preference id reads as null rather than zero.
        /// </summary>
        [JsonProperty("communicationPrefId")]
        public long? CommunicationPrefId { get; set; }

        [JsonProperty("topicId")]
        public int TopicId { get; set; }

        [JsonProperty("topicName")]
        public string TopicName { get; set; }

        /// <summary>
        /// Nullable enum from the Person models namespace; a null or absent value stays null
        /// instead of defaulting to the enum's first member.
        /// </summary>
        [JsonProperty("contactPreference")]
        public CommPrefContactType? ContactPreference { get; set; }

        /// <summary>
        /// Not nullable, so a missing optIn key leaves this false.
        /// </summary>
        [JsonProperty("optIn")]
        public bool OptIn { get; set; }
    }

    public sealed class MarketingConsent
    {
        [JsonProperty("marketingOptOut")]
        public bool MarketingOptOut { get; set; }
    }

    public sealed class ServiceSetting
    {
        [JsonProperty("settingName")]
        public string SettingName { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("optIn")]
        public bool OptIn { get; set; }

        [JsonProperty("settingType")]
        public string SettingType { get; set; }
    }

    public sealed class ServiceCommunicationGroup
    {
        [JsonProperty("serviceSettings")]
        public List<ServiceSetting> ServiceSettings { get; set; }

        [JsonProperty("memberNumber")]
        public long MemberNumber { get; set; }
    }
}

using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Represents the claim condition information.
    /// </summary>
    public sealed class AccidentDetails
    {
        /// <summary>
        /// Gets or sets a value indicating whether the claim is for an accident.
        /// </summary>
        [JsonProperty(PropertyName = "isAccident")]
        public bool IsAccident { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the claim is for hospital inpatient.
        /// </summary>
        [JsonProperty(PropertyName = "isInPatient")]
        public bool IsInPatient { get; set; }

        /// <summary>
        /// Gets or sets the injury accident type.
        /// </summary>
        [JsonProperty(PropertyName = "accidentType")]
        public string AccidentType { get; set; }

        /// <summary>
        /// Gets or sets the accident claim manager.
        /// </summary>
        [JsonProperty(PropertyName = "accidentClaimManager")]
        public string AccidentClaimManager { get; set; }
    }

    /// <summary>
    /// Represents the answers for a question section.
    /// </summary>
    public sealed class SectionAnswers
    {
        /// <summary>
        /// Gets or sets the section id.
        /// </summary>
        [JsonProperty(PropertyName = "sectionId")]
        public string SectionId { get; set; }

        /// <summary>
        /// Gets or sets a dictionary of answers.
        /// </summary>
        [JsonProperty(PropertyName = "answers")]
        public System.Collections.Generic.Dictionary<string, string> Answers { get; set; }
    }
}

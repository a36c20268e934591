namespace App.Claims
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Model for submitting feedback.
    /// </summary>
    public sealed class Feedback
    {
        /// <summary>
        /// Both codes are sent as raw ints and left unchecked here; a missing key deserializes to
        /// zero.
        /// </summary>
        private int feedbackType;
        private int feedbackFeature;
        /// <summary>
        /// Both dictionaries stay null unless assigned, and are then serialized as JSON null rather
        /// than as an empty object.
        /// </summary>
        private Dictionary<string, string> systemData;
        private Dictionary<string, string> contactData;
        private string description;

        /// <summary>
        /// Gets or sets the type of the feedback.
        /// </summary>
        [JsonProperty(PropertyName = "feedbackType")]
        public int FeedbackType
        {
            get
            {
                return this.feedbackType;
            }

            set
            {
                this.feedbackType = value;
            }
        }

        /// <summary>
        /// Gets or sets the feedback feature.
        /// </summary>
        [JsonProperty(PropertyName = "feedbackFeature")]
        public int FeedbackFeature
        {
            get
            {
                return this.feedbackFeature;
            }

            set
            {
                this.feedbackFeature = value;
            }
        }

        /// <summary>
        /// Gets or sets the system data.
        /// </summary>
        [JsonProperty(PropertyName = "systemData")]
        public Dictionary<string, string> SystemData
        {
            get
            {
                return this.systemData;
            }

            set
            {
                // The caller's dictionary is stored as given, so later changes to it show up in
                // what is serialized.
                this.systemData = value;
            }
        }

        /// <summary>
        /// Gets or sets the contact data.
        /// </summary>
        [JsonProperty(PropertyName = "contactData")]
        public Dictionary<string, string> ContactData
        {
            get
            {
                return this.contactData;
            }

            set
            {
                this.contactData = value;
            }
        }

        /// <summary>
        /// Gets or sets the description to provide feedback.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                // Description is sent exactly as set; no trimming or length limit is applied here.
                this.description = value;
            }
        }
    }
}

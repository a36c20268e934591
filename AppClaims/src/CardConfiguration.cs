namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Used to deserialize configuration attribute values.
    /// </summary>
    public sealed class CardConfiguration
    {
        /// <summary>
        /// Gets or sets the expiry date.
        /// </summary>
        [JsonProperty("expiryDate")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// Gets or sets the metadata.
        /// </summary>
        [JsonProperty("metadata")]
        public MetadataItem[] Metadata { get; set; }

        /// <summary>
        /// Gets or sets the my bravavel web redirect URLs data.
        /// </summary>
        [JsonProperty("myBravavelWebRedirectUrlsDataKey")]
        public RedirectUrlData[] MyBravavelWebRedirectUrlsData { get; set; }

        /// <summary>
        /// Gets or sets the oshc digital card questions and answers.
        /// </summary>
        [JsonProperty("oshcDigitalCardQuestionsAndAnswers")]
        public QuestionAnswer[] OshcDigitalCardQuestionsAndAnswers { get; set; }

        /// <summary>
        /// Gets or sets the digital card help question and answer.
        /// </summary>
        [JsonProperty("digitalCardHelpQuestionAndAnswer")]
        public string DigitalCardHelpQuestionAndAnswer { get; set; }

        /// <summary>
        /// Gets or sets the extras banner.
        /// </summary>
        [JsonProperty("extrasBanner")]
        public string ExtrasBanner { get; set; }

        /// <summary>
        /// Gets or sets the flextras banner.
        /// </summary>
        [JsonProperty("flextrasBanner")]
        public string FlextrasBanner { get; set; }

        /// <summary>
        /// Gets or sets the toggled features.
        /// </summary>
        [JsonProperty("featureToggleBitwiseValue")]
        public CardFlags ToggledFeatures { get; set; }

        /// <summary>
        /// Gets or sets the included features.
        /// </summary>
        [JsonProperty("featureIncludedBitwiseValue")]
        public CardFlags IncludedFeatures { get; set; }
    }
}

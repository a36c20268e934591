/*
 * Holds the redirect settings under the camel-case JSON names that Json.NET binds to each
 * property. From builds a payload from a CardConfiguration, field by field. It returns null for a
 * null configuration, so receivers of the payload must handle null.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class RedirectSettingsPayload
    {
        [JsonProperty("metadata")]
        public MetadataEntry[] Metadata { get; set; }

        /// <summary>
        /// The JSON key and the property both say GarvaRel, while From fills this from the
        /// configuration's MyBravavelWebRedirectUrlsData.
        /// </summary>
        [JsonProperty("garvaRelWebRedirectUrlsData")]
        public WebRedirectUrl[] GarvaRelWebRedirectUrlsData { get; set; }

        [JsonProperty("oshcDigitalCardQuestionsAndAnswers")]
        public QuestionAnswer[] OshcDigitalCardQuestionsAndAnswers { get; set; }

        /// <summary>
        /// This is a single string, unlike the array of question-and-answer entries above it.
        /// </summary>
        [JsonProperty("digitalCardHelpQuestionAndAnswer")]
        public string DigitalCardHelpQuestionAndAnswer { get; set; }

        [JsonProperty("extrasBanner")]
        public string ExtrasBanner { get; set; }

        [JsonProperty("flextrasBanner")]
        public string FlextrasBanner { get; set; }

        /// <summary>
        /// From casts through int, so a value with bits that no CardFeature member names is still
        /// kept, because an enum cast accepts any int.
        /// </summary>
        [JsonProperty("toggledFeatures")]
        public CardFeature ToggledFeatures { get; set; }

        [JsonProperty("includedFeatures")]
        public CardFeature IncludedFeatures { get; set; }

        /// <summary>
        /// The same settings as the configuration API returns them (the other version read them
        /// into this class directly); the feature masks carry the same bits.
        /// </summary>
        public static RedirectSettingsPayload From(CardConfiguration configuration) =>
            configuration == null ? null : new RedirectSettingsPayload
            {
                Metadata = configuration.Metadata,
                GarvaRelWebRedirectUrlsData = configuration.MyBravavelWebRedirectUrlsData,
                OshcDigitalCardQuestionsAndAnswers = configuration.OshcDigitalCardQuestionsAndAnswers,
                DigitalCardHelpQuestionAndAnswer = configuration.DigitalCardHelpQuestionAndAnswer,
                ExtrasBanner = configuration.ExtrasBanner,
                FlextrasBanner = configuration.FlextrasBanner,
                ToggledFeatures = (CardFeature)(int)configuration.ToggledFeatures,
                IncludedFeatures = (CardFeature)(int)configuration.IncludedFeatures,
            };
    }
}

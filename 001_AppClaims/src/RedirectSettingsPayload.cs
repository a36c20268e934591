namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class RedirectSettingsPayload
    {
        [JsonProperty("metadata")]
        public MetadataEntry[] Metadata { get; set; }

        [JsonProperty("garvaRelWebRedirectUrlsData")]
        public WebRedirectUrl[] GarvaRelWebRedirectUrlsData { get; set; }

        [JsonProperty("oshcDigitalCardQuestionsAndAnswers")]
        public QuestionAnswer[] OshcDigitalCardQuestionsAndAnswers { get; set; }

        [JsonProperty("digitalCardHelpQuestionAndAnswer")]
        public string DigitalCardHelpQuestionAndAnswer { get; set; }

        [JsonProperty("extrasBanner")]
        public string ExtrasBanner { get; set; }

        [JsonProperty("flextrasBanner")]
        public string FlextrasBanner { get; set; }

        [JsonProperty("toggledFeatures")]
        public CardFeature ToggledFeatures { get; set; }

        [JsonProperty("includedFeatures")]
        public CardFeature IncludedFeatures { get; set; }
    }
}

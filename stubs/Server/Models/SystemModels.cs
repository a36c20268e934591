// JSON shapes of the app's system models (CardConfiguration, PinningConfiguration and their items), by their JSON names.
using System;
using Newtonsoft.Json;

namespace Stubs.Server.Models
{
    public sealed class KeyValueItem
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    public sealed class CardConfiguration
    {
        [JsonProperty("expiryDate")]
        public DateTime? ExpiryDate { get; set; }

        [JsonProperty("metadata")]
        public KeyValueItem[] Metadata { get; set; }

        [JsonProperty("myBravavelWebRedirectUrlsDataKey")]
        public object[] MyBravavelWebRedirectUrlsData { get; set; }

        [JsonProperty("oshcDigitalCardQuestionsAndAnswers")]
        public object[] OshcDigitalCardQuestionsAndAnswers { get; set; }

        [JsonProperty("digitalCardHelpQuestionAndAnswer")]
        public string DigitalCardHelpQuestionAndAnswer { get; set; }

        [JsonProperty("extrasBanner")]
        public string ExtrasBanner { get; set; }

        [JsonProperty("flextrasBanner")]
        public string FlextrasBanner { get; set; }

        [JsonProperty("featureToggleBitwiseValue")]
        public long ToggledFeatures { get; set; }

        [JsonProperty("featureIncludedBitwiseValue")]
        public long IncludedFeatures { get; set; }
    }

    public sealed class PinningConfiguration
    {
        [JsonProperty("pinningKeys")]
        public KeyValueItem[] PinningKeys { get; set; }
    }
}

/*
 * JSON shape holding mobile, home and alternate phone entries, mapped by Newtonsoft property
 * names; an absent entry stays null.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class PhoneNumberList
    {
        [JsonProperty("mobile")]
        public PhoneDetails Mobile { get; set; }

        [JsonProperty("home")]
        public PhoneDetails Home { get; set; }

        [JsonProperty("alternate")]
        public PhoneDetails Alternate { get; set; }
    }
}

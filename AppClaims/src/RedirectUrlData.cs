namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
    using Newtonsoft.Json;

    /// <summary>
    /// Used to deserialize web redirect attributes.
    /// </summary>
    public sealed class RedirectUrlData
    {
        /// <summary>
        /// Gets or sets the type of the redirect section.
        /// </summary>
        /// <value>The type of the redirect section.</value>
        [JsonProperty("redirectSectionType"), JsonConverter(typeof(RedirectSectionTypeConverter))]
        public RedirectSectionTypes RedirectSectionType { get; set; }

        /// <summary>
        /// Gets or sets the type of the redirect item.
        /// </summary>
        /// <value>The type of the redirect item.</value>
        [JsonProperty("redirectItemType"), JsonConverter(typeof(RedirectItemTypeConverter))]
        public RedirectItemType RedirectItemType { get; set; }

        /// <summary>
        /// Gets or sets the web redirect URL.
        /// </summary>
        /// <value>The web redirect URL.</value>
        [JsonProperty("webRedirectUrl")]
        public string WebRedirectUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is my bravavel URL.
        /// </summary>
        /// <value>A value indicating whether the URL is my bravavel.</value>
        [JsonProperty("isMyBravavelUrl")]
        public bool IsMyBravavelUrl { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the display on manage cover page.
        /// </summary>
        /// <value>A value indicating whether the display on manage cover page.</value>
        [JsonProperty("displayOnManageCoverPage")]
        public bool DisplayOnManageCoverPage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is my bravavel web SSO.
        /// </summary>
        /// <value>A value indicating whether is my bravavel web SSO.</value>
        [JsonProperty("isMyBravavelWebSSO")]
        public bool IsMyBravavelWebSso { get; set; }

        /// <summary>
        /// Gets or sets the access permission.
        /// </summary>
        /// <value>The access permission.</value>
        [JsonProperty("accessPermission"), JsonConverter(typeof(LenientStringEnumConverter))]
        public SecurityPermissions? AccessPermission { get; set; }
    }
}

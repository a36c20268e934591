/*
 * JSON model of a notice: title, message, link text, accessibility hint, an optional end date and
 * a list of entitlement ids, each read from a key spelled exactly like its property.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class NoticeContent
    {
        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("Message")]
        public string Message { get; set; }

        [JsonProperty("LinkText")]
        public string LinkText { get; set; }

        [JsonProperty("AccessibilityHint")]
        public string AccessibilityHint { get; set; }

        [JsonProperty("EndDate")]
        public DateTime? EndDate { get; set; }

        [JsonProperty("EntitlementIds")]
        public List<string> EntitlementIds { get; set; }
    }
}

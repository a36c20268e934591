/*
 * Data holder for a banner that Newtonsoft reads from or writes to JSON; each property maps to a
 * JSON key of the same name and keeps whatever is assigned, with no checks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace App.Claims
{
    internal sealed class BannerMessage2
    {
        private string _accessibilityHint;
        private string _title;
        private string _message;
        private string _linkText;
        /// <summary>
        /// Stays null when the JSON has no EndDate or a null one, so readers must handle a banner
        /// with no end.
        /// </summary>
        private DateTime? _endDate;
        /// <summary>
        /// Null unless the JSON supplies a list; an empty JSON array gives an empty list, not null.
        /// </summary>
        private List<string> _entitlementIds;
        [JsonProperty("Title")]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }
        [JsonProperty("Message")]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }
        [JsonProperty("LinkText")]
        public string LinkText
        {
            get
            {
                return _linkText;
            }
            set
            {
                _linkText = value;
            }
        }
        [JsonProperty("AccessibilityHint")]
        public string AccessibilityHint
        {
            get
            {
                return _accessibilityHint;
            }
            set
            {
                _accessibilityHint = value;
            }
        }
        [JsonProperty("EndDate")]
        public DateTime? EndDate
        {
            get
            {
                return _endDate;
            }
            set
            {
                _endDate = value;
            }
        }
        [JsonProperty("EntitlementIds")]
        public List<string> EntitlementIds
        {
            get
            {
                return _entitlementIds;
            }
            set
            {
                _entitlementIds = value;
            }
        }
        /// <summary>
        /// Newtonsoft builds the object through this parameterless constructor and then sets the
        /// properties one by one, so every field starts null.
        /// </summary>
        public BannerMessage2()
        {
        }
    }
}

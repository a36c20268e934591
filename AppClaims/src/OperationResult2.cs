/*
 * Records an operation's outcome with correlation ids, a timestamp and a free-form string map;
 * with no JsonProperty attributes, Newtonsoft uses the C# property names and matches them
 * case-insensitively when reading.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class OperationResult2
    {
        public string Action { get; set; }

        public string Result { get; set; }

        public string StatusDetail { get; set; }

        public string CorrelationId { get; set; }

        public string MessageCorrelationId { get; set; }

        public string MessageCategoryTag { get; set; }

        public DateTime CreatedDate { get; set; }

        public string Description { get; set; }

        public Dictionary<string, string> Data { get; set; }
    }
}

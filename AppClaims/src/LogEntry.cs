/*
 * Log record of a source, a message and a time, which turns itself into a JSON object with
 * Newtonsoft.Json when converted to a string.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class LogEntry
    {
        public string Source { get; set; }

        public string Message { get; set; }

        public DateTime Timestamp { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}

/*
 * Reads a single systemAvailable flag from JSON. A missing key leaves it false, the default for
 * bool.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class SystemAvailability
    {
        private bool systemAvailable;
        [JsonProperty("systemAvailable")]
        public bool SystemAvailable
        {
            get
            {
                return this.systemAvailable;
            }
            set
            {
                this.systemAvailable = value;
            }
        }
    }
}

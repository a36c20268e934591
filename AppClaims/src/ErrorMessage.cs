/*
 * Models one error as three JSON strings, code, message and type, read and written by
 * Newtonsoft.Json under exactly those keys.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Has no validation or defaults, so any of the three strings stays null when the JSON omits
    /// it.
    /// </summary>
    internal sealed class ErrorMessage
    {
        private string code;
        private string message;
        private string type;
        [JsonProperty("code")]
        public string Code
        {
            get
            {
                return this.code;
            }
            set
            {
                this.code = value;
            }
        }
        [JsonProperty("message")]
        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
            }
        }
        [JsonProperty("type")]
        public string Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
    }
}

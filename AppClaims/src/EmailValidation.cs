/*
 * Holds two flags read from a JSON object: one says whether an email is valid, the other whether
 * an email is present. When a key is missing from the JSON, its flag stays false.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class EmailValidation
    {
        private bool isValid;
        private bool hasEmail;

        [JsonProperty(PropertyName = "isValid")]
        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
            set
            {
                this.isValid = value;
            }
        }

        [JsonProperty(PropertyName = "hasEmail")]
        public bool HasEmail
        {
            get
            {
                return this.hasEmail;
            }
            set
            {
                this.hasEmail = value;
            }
        }
    }
}

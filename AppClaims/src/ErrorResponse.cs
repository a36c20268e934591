/*
 * Maps an error reply onto typed properties for Newtonsoft.Json. The reply's JSON holds an entity
 * object, a results array and a status string.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class ErrorResponse
    {
        private PaymentResponse entity;
        private ResultMessage[] resultMessages;
        private string status;
        [JsonProperty("entity")]
        public PaymentResponse Entity
        {
            get
            {
                return this.entity;
            }
            set
            {
                this.entity = value;
            }
        }
        /// <summary>
        /// The JSON key is results, not resultMessages. An absent key leaves the array null rather
        /// than empty.
        /// </summary>
        [JsonProperty(PropertyName = "results")]
        public ResultMessage[] ResultMessages
        {
            get
            {
                return this.resultMessages;
            }
            set
            {
                this.resultMessages = value;
            }
        }
        [JsonProperty("status")]
        public string Status
        {
            get
            {
                return this.status;
            }
            set
            {
                this.status = value;
            }
        }
    }
}

/*
 * Wraps a PaymentStatusEntity with service messages and a status so the reply can be handled
 * through IServiceResponse. It uses the same three JSON keys as PaymentDetailsResponse.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentStatusResponse : IServiceResponse
    {
        private PaymentStatusEntity entity;
        private ServiceMessage[] result;
        private ServiceResponseStatus status;
        [JsonProperty("entity")]
        public PaymentStatusEntity Entity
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
        /// The results array stays null when the key is absent, so callers cannot assume it is an
        /// empty array.
        /// </summary>
        [JsonProperty("results")]
        public ServiceMessage[] Result
        {
            get
            {
                return this.result;
            }
            set
            {
                this.result = value;
            }
        }
        [JsonProperty("status")]
        public ServiceResponseStatus Status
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

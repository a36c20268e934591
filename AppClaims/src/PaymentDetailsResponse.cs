/*
 * Wraps a PaymentDetails2 entity together with service messages and a status, so the reply can be
 * handled through IApiResponse.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentDetailsResponse : IApiResponse
    {
        private PaymentDetails2 entity;
        private ServiceMessage[] result;
        private ServiceResponseStatus status;
        [JsonProperty("entity")]
        public PaymentDetails2 Entity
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
        /// Mapped from the results key. The property name is singular, but it holds the whole
        /// message array, which stays null if the key is absent.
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

/*
 * Wraps one payment's details with service messages and a status, in the entity, results and
 * status shape of an API response.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentResponse : IApiResponse
    {
        [JsonProperty("entity")]
        public PaymentDetails4 Entity { get; set; }

        [JsonProperty("results")]
        public ServiceMessage[] Result { get; set; }

        [JsonProperty("status")]
        public ServiceResponseStatus Status { get; set; }
    }
}

/*
 * Wraps a payment status entity with service messages and a status, using the same entity, results
 * and status JSON keys as PaymentResponse.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PaymentStatusResponse : IApiResponse
    {
        [JsonProperty("entity")]
        public PaymentStatusEntity Entity { get; set; }

        [JsonProperty("results")]
        public ServiceMessage[] Result { get; set; }

        [JsonProperty("status")]
        public ServiceResponseStatus Status { get; set; }
    }
}

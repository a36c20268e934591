/*
 * JSON request with an optional individual id, an include-children flag and a debit date; under
 * default Newtonsoft settings a null id is written as null.
 */
using System;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public sealed class PaymentWithDigitalOnboardingRequest
    {
        [JsonProperty("individualId")]
        public long? IndividualId { get; set; }

        [JsonProperty("includeChildren")]
        public bool IncludeChildren { get; set; }

        [JsonProperty("desiredPaymentDebitDate")]
        public DateTime DesiredPaymentDebitDate { get; set; }
    }
}

/*
 * Holds bank account, credit card and PayPal payloads under JSON names; nothing here requires
 * exactly one of them to be set.
 */
using App.Claims;
using Newtonsoft.Json;

namespace Bravavel.Mobile.MyBravavel.Core.Networking.Models.Payment
{
    public sealed class PaymentDetails
    {
        [JsonProperty("bankAccount")]
        public BankAccountDetails BankAccount { get; set; }

        [JsonProperty("creditCard")]
        public CreditCard CreditCard { get; set; }

        [JsonProperty("payPal")]
        public PayPalAccount PayPal { get; set; }
    }
}

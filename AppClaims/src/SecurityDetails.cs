/*
 * Pairs a signature string with the MemberIdentity found under secureFields in
 * MemberDetails.Protected.
 */
namespace App.Claims
{
    using Newtonsoft.Json;

    public sealed class SecurityDetails
    {
        [JsonProperty("signature")]
        public string Signature { get; set; }

        [JsonProperty("secureFields")]
        public MemberIdentity SecureFields { get; set; }
    }
}

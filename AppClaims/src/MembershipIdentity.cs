/*
 * Pairs a membership number with a suffix under the keys memberNumber and suffix. Both are
 * non-nullable, so when a key is missing from the JSON its value stays zero.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class MembershipIdentity
    {
        private long membershipNumber;
        private int suffix;

        [JsonProperty("memberNumber")]
        public long MembershipNumber
        {
            get
            {
                return this.membershipNumber;
            }
            set
            {
                this.membershipNumber = value;
            }
        }

        [JsonProperty("suffix")]
        public int Suffix
        {
            get
            {
                return this.suffix;
            }
            set
            {
                this.suffix = value;
            }
        }
    }
}

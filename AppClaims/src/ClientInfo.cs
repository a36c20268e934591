/*
 * Carries an optional member number and suffix together with client version and platform strings,
 * which Newtonsoft.Json writes and reads under camelCase keys. With default serializer settings,
 * unset nullable fields and null strings are written as JSON null rather than left out.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ClientInfo
    {
        private System.Nullable<long> memberNumber;
        private System.Nullable<int> suffix;
        private string version;
        private string platform;

        /// <summary>
        /// Nullable, so a payload with no member number, or an explicit null, leaves this empty
        /// instead of reading as zero.
        /// </summary>
        [JsonProperty(PropertyName = "memberNumber")]
        public System.Nullable<long> MemberNumber
        {
            get
            {
                return this.memberNumber;
            }
            set
            {
                this.memberNumber = value;
            }
        }

        [JsonProperty(PropertyName = "suffix")]
        public System.Nullable<int> Suffix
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

        [JsonProperty(PropertyName = "version")]
        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }

        [JsonProperty(PropertyName = "platform")]
        public string Platform
        {
            get
            {
                return this.platform;
            }
            set
            {
                this.platform = value;
            }
        }
    }
}

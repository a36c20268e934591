/*
 * Member details from a user verification, read from JSON by Newtonsoft.Json. They cover an
 * optional membership number, first and last names, an optional status, a suffix, a default email
 * address, and a flag saying whether that email can serve as a login id.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.User;
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class VerifiedUserDetails
    {
        /// <summary>
        /// Nullable, so a missing or null memberNumber key reads as no value rather than zero.
        /// </summary>
        private System.Nullable<long> membershipNumber;
        private string firstName;
        private string lastName;
        private System.Nullable<VerifiedUserDetailsStatus> status;
        private long suffix;
        private string defaultEmailAddress;
        private bool isEmailValidLoginId;

        [JsonProperty(PropertyName = "memberNumber")]
        public System.Nullable<long> MembershipNumber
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

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName
        {
            get
            {
                return this.firstName;
            }
            set
            {
                this.firstName = value;
            }
        }

        [JsonProperty(PropertyName = "lastName")]
        public string LastName
        {
            get
            {
                return this.lastName;
            }
            set
            {
                this.lastName = value;
            }
        }

        /// <summary>
        /// Status is nullable and parsed through NullableEnumConverter, so code that reads it must
        /// handle the case where it holds no value.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public System.Nullable<VerifiedUserDetailsStatus> Status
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

        /// <summary>
        /// Read as a long, while MembershipIdentity and UserProfile use an int for the same suffix
        /// key. Values moved between them therefore need a narrowing cast.
        /// </summary>
        [JsonProperty(PropertyName = "suffix")]
        public long Suffix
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

        [JsonProperty(PropertyName = "defaultEmailAddress")]
        public string DefaultEmailAddress
        {
            get
            {
                return this.defaultEmailAddress;
            }
            set
            {
                this.defaultEmailAddress = value;
            }
        }

        /// <summary>
        /// Defaults to false when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "isEmailValidLoginId")]
        public bool IsEmailValidLoginId
        {
            get
            {
                return this.isEmailValidLoginId;
            }
            set
            {
                this.isEmailValidLoginId = value;
            }
        }
    }
}

/*
 * Flat user record for JSON mapping: first and last names, birth date, post code, password, email,
 * client platform and version, login id, and an optional member number, suffix and login-disabled
 * flag. The last three are nullable, so each can be absent. With default settings their nulls are
 * still written as JSON null rather than omitted.
 */
using Newtonsoft.Json;

namespace App.Claims
{
    internal sealed class UserProfile
    {
        private string firstName;
        private string lastName;
        private System.DateTime dateOfBirth;
        private string postCode;
        private string password;
        private string emailAddress;
        private string platform;
        private string version;
        private string loginId;
        private System.Nullable<long> memberNumber;
        private System.Nullable<int> suffix;
        private System.Nullable<bool> isLoginDisabled;

        [JsonProperty("firstName")]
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

        [JsonProperty("lastName")]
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
        /// Non-nullable and without a converter attribute, so it uses Newtonsoft's default ISO 8601
        /// format. An unset value is written as DateTime.MinValue, 0001-01-01T00:00:00, not as
        /// null.
        /// </summary>
        [JsonProperty("dateOfBirth")]
        public System.DateTime DateOfBirth
        {
            get
            {
                return this.dateOfBirth;
            }
            set
            {
                this.dateOfBirth = value;
            }
        }

        [JsonProperty("postCode")]
        public string PostCode
        {
            get
            {
                return this.postCode;
            }
            set
            {
                this.postCode = value;
            }
        }

        [JsonProperty("password")]
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.password = value;
            }
        }

        /// <summary>
        /// There is only one email key here, emailAddress, whereas RegistrationRequest3 also
        /// carries a separate email key.
        /// </summary>
        [JsonProperty("emailAddress")]
        public string EmailAddress
        {
            get
            {
                return this.emailAddress;
            }
            set
            {
                this.emailAddress = value;
            }
        }

        [JsonProperty("platform")]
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

        [JsonProperty("version")]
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

        /// <summary>
        /// No NullValueHandling setting here, so a null login id is sent as JSON null, unlike
        /// MemberSummary, which omits it.
        /// </summary>
        [JsonProperty("loginId")]
        public string LoginId
        {
            get
            {
                return this.loginId;
            }
            set
            {
                this.loginId = value;
            }
        }

        /// <summary>
        /// Keyed memberNumber. A null value is written as JSON null, and a number such as 12345 is
        /// written as the bare number 12345.
        /// </summary>
        [JsonProperty("memberNumber")]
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

        /// <summary>
        /// Suffix is a nullable int here, matching ClientInfo, while VerifiedUserDetails reads its
        /// suffix as a long.
        /// </summary>
        [JsonProperty("suffix")]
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

        /// <summary>
        /// Three-state flag: null is written as JSON null, which is distinct from an explicit
        /// false. RegistrationRequest3 uses a plain bool for the same key.
        /// </summary>
        [JsonProperty("isLoginDisabled")]
        public System.Nullable<bool> IsLoginDisabled
        {
            get
            {
                return this.isLoginDisabled;
            }
            set
            {
                this.isLoginDisabled = value;
            }
        }
    }
}

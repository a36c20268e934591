/*
 * Request body for a registration step, serialized by Newtonsoft.Json. It holds a registration
 * token, an optional birth date, login credentials, the client platform and version, a
 * login-disabled flag and two email strings. Several JSON keys differ from the property names, so
 * the attributes, not the names, fix the wire format.
 */
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    internal sealed class RegistrationRequest3
    {
        private string registrationToken;
        private System.Nullable<DateTime> dateOfBirth;
        private string emailAddress;
        private string loginId;
        private string password;
        private string platform;
        private string version;
        private bool isLoginDisabled;
        private string email;

        /// <summary>
        /// The wire key is token, so renaming the property leaves the JSON unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "token")]
        public string RegistrationToken
        {
            get
            {
                return this.registrationToken;
            }
            set
            {
                this.registrationToken = value;
            }
        }

        /// <summary>
        /// Nullable and keyed birthDate. When left unset it is written as JSON null under default
        /// settings; when set, it uses Newtonsoft's default ISO 8601 date format.
        /// </summary>
        [JsonProperty(PropertyName = "birthDate")]
        public System.Nullable<DateTime> DateOfBirth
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

        /// <summary>
        /// EmailAddress and Email are independent fields with separate keys. Setting one does not
        /// fill the other, so a caller must set whichever one the body needs.
        /// </summary>
        [JsonProperty(PropertyName = "emailAddress")]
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

        [JsonProperty(PropertyName = "loginId")]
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

        [JsonProperty(PropertyName = "password")]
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
        /// Platform and Version are free strings with no checks here. ClientInfo and UserProfile
        /// carry the same two keys.
        /// </summary>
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

        /// <summary>
        /// Non-nullable, so a flag that is never set is sent as false.
        /// </summary>
        [JsonProperty(PropertyName = "isLoginDisabled")]
        public bool IsLoginDisabled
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

        [JsonProperty(PropertyName = "email")]
        public string Email
        {
            get
            {
                return this.email;
            }
            set
            {
                this.email = value;
            }
        }
    }
}

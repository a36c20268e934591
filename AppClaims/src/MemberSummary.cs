/*
 * Summarises a member (post code, overseas flag, membership number, name, birth date and an
 * optional login id) for JSON mapping with Newtonsoft.Json. The birth date goes through an ISO
 * 8601 converter, and the login id is dropped from the output when it is null. ToString builds a
 * readable line from most of the fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace App.Claims
{
    internal sealed class MemberSummary
    {
        private string postCode;
        private bool currentAddressIsOverseas;
        private long membershipNumber;
        private string name;
        private DateTime dateOfBirth;
        private string loginId;

        [JsonProperty(PropertyName = "postCode")]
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

        [JsonProperty(PropertyName = "currentAddressIsOverseas")]
        public bool CurrentAddressIsOverseas
        {
            get
            {
                return this.currentAddressIsOverseas;
            }
            set
            {
                this.currentAddressIsOverseas = value;
            }
        }

        /// <summary>
        /// Keyed as membershipNumber, unlike the memberNumber key that the other membership classes
        /// here use.
        /// </summary>
        [JsonProperty(PropertyName = "membershipNumber")]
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

        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// IsoDateTimeConverter writes the date as an ISO 8601 string and parses that form when
        /// reading.
        /// </summary>
        [JsonProperty(PropertyName = "dateOfBirth")]
        [JsonConverter(typeof(IsoDateTimeConverter))]
        public DateTime DateOfBirth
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
        /// With Ignore, a null LoginId is left out of the written JSON, and a null in incoming JSON
        /// leaves the field unchanged.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "loginId")]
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

        public override string ToString()
        {
            // Interleaves fixed text, fetched from StringTable3 by number, with each field value.
            // LoginId does not appear in the result. DateOfBirth is formatted using the current
            // culture.
            return $"{StringTable3.GetString(51518)}{this.PostCode}{StringTable3.GetString(51429)}{this.CurrentAddressIsOverseas}{StringTable3.GetString(52169)}{this.MembershipNumber}{StringTable3.GetString(51947)}{this.Name}{StringTable3.GetString(52218)}{this.DateOfBirth}{StringTable3.GetString(52171)}";
        }
    }
}

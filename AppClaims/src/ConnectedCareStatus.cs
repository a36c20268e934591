/*
 * Holds a member's connected-care state as parsed from JSON: an optional care type, an eligibility
 * flag read from the "eligibility" key, and a URL. Value equality covers exactly those three
 * members. Equals(object) checks the exact runtime type before handing off to the typed Equals,
 * and GetHashCode hashes the same three values.
 */
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed partial class ConnectedCareStatus : IEquatable<ConnectedCareStatus>
    {
        /// <summary>
        /// Nullable, so a null type equals only another null type in Equals and still feeds a value
        /// into the hash.
        /// </summary>
        [JsonProperty("connectedCareType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ConnectedCareType? ConnectedCareType { get; set; }

        [JsonProperty("eligibility")]
        public bool IsConnectedCareEligible{ get; set; }

        [JsonProperty("connectedCareUrl")]
        public string ConnectedCareUrl { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Requires an exact runtime type match instead of an is-test, so a different type
            // yields false before the cast below is attempted.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ConnectedCareStatus)obj);
        }

        public bool Equals(ConnectedCareStatus other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The URL comparison is ordinal and case-sensitive; two null URLs are equal.
            return ConnectedCareType == other.ConnectedCareType && IsConnectedCareEligible == other.IsConnectedCareEligible && ConnectedCareUrl == other.ConnectedCareUrl;
        }

        public override int GetHashCode()
        {
            HashCode hash = default;
            hash.Add(ConnectedCareType);
            hash.Add(IsConnectedCareEligible);
            hash.Add(ConnectedCareUrl);

            return hash.ToHashCode();
        }
    }
}

using Newtonsoft.Json;
using System;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Membership;

namespace App.Claims
{
    /// <summary>
    /// Model for connected care details.
    /// </summary>
    public sealed class ConnectedCare2 : IEquatable<ConnectedCare2>
    {
        /// <summary>
        /// Gets or sets the details of the Connected Care Type.
        /// </summary>
        [JsonProperty("connectedCareType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ConnectedCareType? ConnectedCareType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is ConnectedCare Eligible.
        /// </summary>
        [JsonProperty("eligibility")]
        public bool IsConnectedCareEligible { get; set; }

        /// <summary>
        /// Gets or sets the details of the Connected Care URL.
        /// </summary>
        [JsonProperty("connectedCareUrl")]
        public string ConnectedCareUrl { get; set; }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">object.</param>
        /// <returns>bool indicates equals or not.</returns>
        public override bool Equals(object obj)
        {
            // Null is never equal to an instance.
            if (obj == null)
            {
                return false;
            }

            // No == overload exists on this class, so this is a reference check.
            if (this == obj)
            {
                return true;
            }

            // An exact runtime type match keeps the comparison symmetric.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ConnectedCare2)obj);
        }

        /// <summary>
        /// Equals method to compare connected care details.
        /// </summary>
        /// <param name="other">Other connected care details</param>
        /// <returns>bool indicates equals of not.</returns>
        public bool Equals(ConnectedCare2 other)
        {
            // A null argument is never equal.
            if (other == null)
            {
                return false;
            }

            // This is a reference shortcut for comparing an instance with itself.
            if (this == other)
            {
                return true;
            }

            // A null ConnectedCareType equals only another null, through lifted nullable
            // comparison. The URL uses ordinal, case-sensitive string equality.
            return ConnectedCareType == other.ConnectedCareType
                && IsConnectedCareEligible == other.IsConnectedCareEligible
                && ConnectedCareUrl == other.ConnectedCareUrl;
        }

        /// <summary>
        /// Gets the hash code value.
        /// </summary>
        /// <returns>Returns the hash code value.</returns>
        public override int GetHashCode()
        {
            // This hashes the same three fields as Equals, so equal instances share a hash.
            var hashCode = new HashCode();
            hashCode.Add(ConnectedCareType);
            hashCode.Add(IsConnectedCareEligible);
            hashCode.Add(ConnectedCareUrl);
            return hashCode.ToHashCode();
        }
    }
}

/*
 * Holds PayPal payer data for JSON exchange and gives it value equality. Two accounts are equal
 * when payer id, email, nonce and device data all match. The typed Equals does the comparison.
 * Equals(object), GetHashCode and both operators route through it, so every form of comparison
 * agrees.
 */
using System;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class PayPalAccount : IEquatable<PayPalAccount>
    {
        private long? payerId;
        private string emailAddress;
        private string payPalNonce;
        private string deviceData;
        [JsonProperty("payerId")]
        public long? PayerId
        {
            get
            {
                return this.payerId;
            }
            set
            {
                this.payerId = value;
            }
        }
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
        [JsonProperty("payPalNonce")]
        public string PayPalNonce
        {
            get
            {
                return this.payPalNonce;
            }
            set
            {
                this.payPalNonce = value;
            }
        }
        /// <summary>
        /// Read and written under the JSON key deviceDate, which differs from the property name.
        /// </summary>
        [JsonProperty("deviceDate")]
        public string DeviceData
        {
            get
            {
                return this.deviceData;
            }
            set
            {
                this.deviceData = value;
            }
        }
        public bool Equals(PayPalAccount other)
        {
            if ((object)other == null)
            {
                return false;
            }
            // The cast to object makes this a plain reference check. Without it, the overloaded ==
            // would be used, which calls object.Equals.
            if (this == (object)other)
            {
                return true;
            }
            long? payerId = this.PayerId;
            long? otherPayerId = other.PayerId;
            // Equal only when both values match and both are present or both absent. For example,
            // null and 0 both give 0 from GetValueOrDefault, but the presence test tells them
            // apart.
            if (!((payerId.GetValueOrDefault() == otherPayerId.GetValueOrDefault()) & (payerId != null == (otherPayerId != null))))
            {
                return false;
            }
            // String comparison with != is ordinal and case-sensitive, and two null strings count
            // as equal.
            if (this.EmailAddress != other.EmailAddress)
            {
                return false;
            }
            if (this.PayPalNonce != other.PayPalNonce)
            {
                return false;
            }
            return this.DeviceData == other.DeviceData;
        }
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }
            if ((object)this == other)
            {
                return true;
            }
            // Requires an exact type match; because the class is sealed, this means the object is
            // a PayPalAccount.
            if (other.GetType() != this.GetType())
            {
                return false;
            }
            return this.Equals((PayPalAccount)other);
        }
        public override int GetHashCode()
        {
            // Hashes the same four values that Equals compares, so equal accounts hash alike. All
            // four are settable, so changing one after the object is stored in a hash set or used
            // as a dictionary key changes its hash.
            return HashCode.Combine(this.PayerId, this.EmailAddress, this.PayPalNonce, this.DeviceData);
        }
        public static bool operator ==(PayPalAccount left, PayPalAccount right)
        {
            return object.Equals(left, right);
        }
        public static bool operator !=(PayPalAccount left, PayPalAccount right)
        {
            return !object.Equals(left, right);
        }
    }
}

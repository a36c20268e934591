/*
 * A payment card enriched with membership data for display as a digital card. The five-argument
 * constructor copies the card fields from a PaymentCard2 and the membership number, suffix,
 * product name and suffixed covered persons from a Membership2. It picks the secondary label and
 * value by whether the cover is for an overseas student. Equality and hashing combine the base
 * card's result with every member added here.
 */
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Claims
{
    public sealed class DigitalCard2 : PaymentCard2, IEquatable<DigitalCard2>
    {
        private CoverType _coverType;
        private long? _membershipId;
        private int? _suffix;
        private List<NameWithSuffix> _suffixes;
        private bool _isDefault;
        private string _secondaryLabel;
        private string _secondaryValue;
        private string _productName;
        public CoverType CoverType
        {
            get
            {
                return _coverType;
            }
            set
            {
                _coverType = value;
            }
        }
        public long? MembershipId
        {
            get
            {
                return _membershipId;
            }
            set
            {
                _membershipId = value;
            }
        }
        public int? Suffix
        {
            get
            {
                return _suffix;
            }
            set
            {
                _suffix = value;
            }
        }
        public List<NameWithSuffix> Suffixes
        {
            get
            {
                return _suffixes;
            }
            set
            {
                _suffixes = value;
            }
        }
        public bool IsDefault
        {
            get
            {
                return _isDefault;
            }
            set
            {
                _isDefault = value;
            }
        }
        public string SecondaryLabel
        {
            get
            {
                return _secondaryLabel;
            }
            set
            {
                _secondaryLabel = value;
            }
        }
        public string SecondaryValue
        {
            get
            {
                return _secondaryValue;
            }
            set
            {
                _secondaryValue = value;
            }
        }
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                _productName = value;
            }
        }
        /// <summary>
        /// Derived from MembershipId and excluded from JSON; a missing id gives null, otherwise the
        /// number is padded to ten digits, so 12345 becomes 0000012345.
        /// </summary>
        [JsonIgnore]
        public string StringMembershipId
        {
            get
            {
                if (!MembershipId.HasValue)
                {
                    return null;
                }
                return MembershipId.GetValueOrDefault().ToString("D10");
            }
        }
        /// <summary>
        /// Compares the base card fields first, then each added member in turn, and stops at the
        /// first difference; nullable numbers compare equal when both are null, and strings compare
        /// by value.
        /// </summary>
        public bool Equals(DigitalCard2 other)
        {
            if (other == null)
            {
                return false;
            }
            if ((object)this == other)
            {
                return true;
            }
            if (base.Equals((PaymentCard2)other) && CoverType == other.CoverType)
            {
                long? membershipId = MembershipId;
                long? membershipId2 = other.MembershipId;
                if (membershipId != membershipId2)
                {
                    return false;
                }
                int? suffix = Suffix;
                int? suffix2 = other.Suffix;
                if (suffix != suffix2)
                {
                    return false;
                }
                // List<T> does not override Equals, so this holds only when both lists are null or
                // are the same instance, not when two lists merely have equal entries.
                if (!object.Equals(Suffixes, other.Suffixes))
                {
                    return false;
                }
                if (IsDefault != other.IsDefault)
                {
                    return false;
                }
                if (SecondaryLabel != other.SecondaryLabel)
                {
                    return false;
                }
                if (SecondaryValue != other.SecondaryValue)
                {
                    return false;
                }
                if (ProductName != other.ProductName)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// The exact runtime type must match before the typed overload runs, so a plain
        /// PaymentCard2 with identical card fields is never equal to a DigitalCard2.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this == obj)
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            if (!base.Equals(obj))
            {
                return false;
            }
            return Equals((DigitalCard2)obj);
        }
        /// <summary>
        /// Hashes the eight added members together and adds the base card's hash, covering the same
        /// members that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine((int)CoverType, MembershipId, Suffix, Suffixes, IsDefault, SecondaryLabel, SecondaryValue, ProductName) + base.GetHashCode();
        }
        /// <summary>
        /// Leaves every field at its default, since the chained constructor returns at once on a
        /// null provider.
        /// </summary>
        public DigitalCard2()
            : this(null)
        {
        }
        /// <summary>
        /// Copies only the number, expiry and logo from the provider; a null provider gives an
        /// empty card rather than an exception.
        /// </summary>
        public DigitalCard2(PaymentCard2 provider)
        {
            if (provider == null)
            {
                return;
            }
            CardNumber = provider.CardNumber;
            ExpiryDate = provider.ExpiryDate;
            CustomLogoUrl = provider.CustomLogoUrl;
        }
        /// <summary>
        /// Unlike the one-argument constructor, this throws ArgumentNullException on a null
        /// provider; a null membership is allowed and leaves MembershipId, Suffix, ProductName and
        /// Suffixes null.
        /// </summary>
        public DigitalCard2(PaymentCard2 provider, Membership2 membership, CoverType coverType, int? suffix, string secondaryValue)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            CardNumber = provider.CardNumber;
            ExpiryDate = provider.ExpiryDate;
            CustomLogoUrl = provider.CustomLogoUrl;
            MembershipId = membership?.MembershipId;
            Suffix = membership?.MembershipSuffix;
            ProductName = membership?.Cover?.PackageName;
            // Keeps only covered persons that have a suffix, sorts them by suffix and pairs each
            // suffix with its display name; a null membership or PersonsCovered makes Suffixes
            // null rather than empty.
            Suffixes = membership?.PersonsCovered?.Where((CoveredPerson association) => association.Suffix.HasValue)?.OrderBy((CoveredPerson association) => association.Suffix)?.Select((CoveredPerson association) => new NameWithSuffix
            {
                Suffix = association.Suffix.Value,
                Name = association.DisplayName
            })?.ToList();
            CoverType = coverType;
            // The == true test treats a null membership, cover or flag as not overseas, so those
            // cases fall through to the member-since branch.
            if (membership?.Cover?.IsOverseasStudent == true)
            {
                SecondaryLabel = AppResources.DigitalCardCoveredUntilLabel;
                SecondaryValue = secondaryValue;
            }
            else
            {
                // Here the suffix argument, not the membership's suffix, is shown, padded to two
                // digits, so 3 becomes 03; a null suffix gives an empty string.
                SecondaryLabel = AppResources.DigitalCardMemberSinceLabel;
                string secondaryValue2;
                if (!suffix.HasValue)
                {
                    secondaryValue2 = string.Empty;
                }
                else
                {
                    int valueOrDefault = suffix.GetValueOrDefault();
                    secondaryValue2 = valueOrDefault.ToString("D2");
                }
                SecondaryValue = secondaryValue2;
            }
        }
    }
}

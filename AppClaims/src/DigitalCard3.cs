/*
 * Builds the display model of a membership card from card details plus optional membership data.
 * The full constructor copies the card fields, then derives membership id, suffix, product name, a
 * suffix-ordered list of covered people, and a secondary label and value chosen by whether the
 * cover is for an overseas student. Equality compares every card-specific property after the base
 * comparison, and the hash mixes the same properties with the base hash.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public sealed class DigitalCard3 : CardDetails2, IEquatable<DigitalCard3>
    {
        /// <summary>
        /// Chains to the card constructor with null, so no card fields are copied.
        /// </summary>
        public DigitalCard3()
            : this(null)
        {
        }

        public DigitalCard3(CardDetails2 cardInfo)
        {
            if (cardInfo is not null)
            {
                this.CardNumber = cardInfo.CardNumber;
                this.ExpiryDate = cardInfo.ExpiryDate;
                this.CustomLogoUrl = cardInfo.CustomLogoUrl;
            }
        }

        public DigitalCard3(
            CardDetails2 cardInfo,
            MembershipInfo member,
            CoverType coverType,
            int? memberSince,
            string coveredUntil)
        {
            // Unlike the single-card constructor, this one rejects a null card; a null member is
            // allowed and leaves the member-derived properties null.
            if (cardInfo is null)
            {
                throw new ArgumentNullException(nameof(cardInfo));
            }

            this.CardNumber = cardInfo.CardNumber;
            this.ExpiryDate = cardInfo.ExpiryDate;
            this.CustomLogoUrl = cardInfo.CustomLogoUrl;

            this.MembershipId = member?.MembershipId;
            this.Suffix = member?.MembershipSuffix;
            this.ProductName = member?.Cover?.PackageName;
            // People without a suffix are dropped and the rest sorted ascending, e.g. suffixes 3,
            // null, 1 give entries for 1 then 3.
            this.Suffixes = member?.PersonsCovered?
                .Where(x => x.Suffix.HasValue)
                .OrderBy(y => y.Suffix)
                .Select(z => new NameWithSuffix
                {
                    Suffix = z.Suffix.Value,
                    Name = z.DisplayName,
                })
                .ToList();
            this.CoverType = coverType;

            // A null member, cover or flag counts as false and falls to the member-since branch.
            if ((member?.Cover?.IsOverseasStudent).GetValueOrDefault())
            {
                this.SecondaryLabel = AppResources.DigitalCardCoveredUntilLabel;
                this.SecondaryValue = coveredUntil;
            }
            else
            {
                this.SecondaryLabel = AppResources.DigitalCardMemberSinceLabel;
                // For example 2015 becomes "2015"; a missing year gives an empty string, not null.
                this.SecondaryValue = memberSince is null
                    ? string.Empty
                    : memberSince.Value.ToString();
            }
        }

        public CoverType CoverType { get; set; }

        public long? MembershipId { get; set; }

        public int? Suffix { get; set; }

        public List<NameWithSuffix> Suffixes { get; set; }

        public bool IsDefault { get; set; }

        public string SecondaryLabel { get; set; }

        public string SecondaryValue { get; set; }

        public string ProductName { get; set; }

        /// <summary>
        /// The custom format pads with zeros and groups by four, e.g. 123456789012 gives "1234 5678
        /// 9012" and 42 gives "0000 0000 0042"; null when MembershipId is null.
        /// </summary>
        [JsonIgnore]
        public string StringMembershipId => this.MembershipId?.ToString("0000 0000 0000");

        public bool Equals(DigitalCard3 other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Suffixes match when both are the same reference, which covers both null, or both
            // exist and SequenceEqual holds; one null and one not is unequal.
            return base.Equals(other) &&
                CoverType == other.CoverType &&
                MembershipId == other.MembershipId &&
                Suffix == other.Suffix &&
                (ReferenceEquals(Suffixes, other.Suffixes) ||
                    (Suffixes is not null && other.Suffixes is not null && Suffixes.SequenceEqual(other.Suffixes))) &&
                IsDefault == other.IsDefault &&
                SecondaryLabel == other.SecondaryLabel &&
                SecondaryValue == other.SecondaryValue &&
                ProductName == other.ProductName;
        }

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

            // An object of another runtime type is unequal before the base or typed comparison
            // runs.
            return obj.GetType() == this.GetType() && base.Equals(obj) && this.Equals((DigitalCard3)obj);
        }

        public override int GetHashCode()
        {
            // Only the count of Suffixes enters the hash, so lists of equal length with different
            // entries hash alike, which stays consistent with Equals.
            return HashCode.Combine(
                (int)CoverType,
                MembershipId,
                Suffix,
                Suffixes?.Count,
                IsDefault,
                SecondaryLabel,
                SecondaryValue,
                ProductName) + base.GetHashCode();
        }
    }
}

namespace App.Claims
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Bravavel.Mobile.GarvaRel.Core.Resources;
    using Newtonsoft.Json;

    #endregion

    /// <summary>
    /// Address DTO.
    /// </summary>
    public sealed class Address3 : ContactBase, IEquatable<Address3>, ICloneable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Address3"/> class.
        /// </summary>
        public Address3()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Address3"/> class.
        /// </summary>
        /// <param name="address">Address</param>
        public Address3(Address3 address)
            : base(address)
        {
            // Fields declared on ContactBase are left to the base constructor. IsMembershipLevel
            // is not copied here, so a copy starts with it false. Equals ignores that property.
            AddressLine1 = address.AddressLine1;
            AddressLine2 = address.AddressLine2;
            AddressLine3 = address.AddressLine3;
            Suburb = address.Suburb;
            State = address.State;
            PostCode = address.PostCode;
            CountryCode = address.CountryCode;
            IsOverseasAddress = address.IsOverseasAddress;
        }

        /// <summary>
        /// Gets or sets AddressLine1
        /// </summary>
        [JsonProperty(PropertyName = "addressLine1")]
        public string AddressLine1 { get; set; }

        /// <summary>
        /// Gets or sets AddressLine2
        /// </summary>
        [JsonProperty(PropertyName = "addressLine2")]
        public string AddressLine2 { get; set; }

        /// <summary>
        /// Gets or sets AddressLine3
        /// </summary>
        [JsonProperty(PropertyName = "addressLine3")]
        public string AddressLine3 { get; set; }

        /// <summary>
        /// Gets or sets Suburb
        /// </summary>
        [JsonProperty(PropertyName = "suburb")]
        public string Suburb { get; set; }

        /// <summary>
        /// Gets or sets State
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets PostCode
        /// </summary>
        [JsonProperty(PropertyName = "postCode")]
        public string PostCode { get; set; }

        /// <summary>
        /// Gets or sets CountryCode
        /// </summary>
        [JsonProperty(PropertyName = "countryCode")]
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets IsOverseasAddress
        /// </summary>
        [JsonProperty(PropertyName = "isOverseas")]
        public bool IsOverseasAddress { get; set; }

        /// <summary>
        /// Gets or sets IsMembershipLevel
        /// </summary>
        [JsonProperty(PropertyName = "isMembershipLevel")]
        public bool IsMembershipLevel { get; set; }

        /// <summary>
        /// Gets FormattedAddress
        /// </summary>
        [JsonIgnore]
        public string FormattedAddress => FormatAddress();

        /// <summary>
        /// Gets FormattedSingleLineAddress
        /// </summary>
        [JsonIgnore]
        public string FormattedSingleLineAddress => FormatAddress(false);

        /// <summary>
        /// Overseas and unknown addresses always need verification. Otherwise only a new,
        /// unverified address does, and an existing unverified address returns false.
        /// </summary>
        public bool NeedsVerification(bool isNew)
        {
            return IsOverseasAddress || IsUnknown || (isNew && !IsVerified);
        }

        /// <summary>
        /// Overseas wrapping takes precedence over shouldShowSuffix and isUpdated. A type outside
        /// the three cases leaves the label empty, so the overseas form then holds a doubled space.
        /// </summary>
        public string GetAddressHeader(Availability2 type, bool isUpdated, bool shouldShowSuffix = true)
        {
            var headerPrefixLabel = string.Empty;
            switch (type)
            {
                case Availability2.Available:
                    headerPrefixLabel = AppResources.ContactDetailsPostalAddress;
                    break;
                case Availability2.Limited:
                    headerPrefixLabel = AppResources.ContactDetailsResidentialAddress;
                    break;
                case Availability2.Unavailable:
                    headerPrefixLabel = AppResources.ContactDetailsAlternateAddressLabel;
                    break;
            }

            // if address is overseas - wrap label with overseas prefix and suffix
            if (IsOverseasAddress)
            {
                return $"{AppResources.AddressOverseasHeaderPrefix} {headerPrefixLabel} {AppResources.AddressOverseasHeaderSuffix}";
            }

            // if suffix can't be shown just return prefix
            if (!shouldShowSuffix)
            {
                return headerPrefixLabel;
            }
            // The confirm suffix goes only on an updated address that is still unverified.
            if (!isUpdated || IsVerified)
            {
                return headerPrefixLabel;
            }

            return $"{headerPrefixLabel} {AppResources.AddressConfirmHeaderSuffix}";
        }

        /// <summary>
        /// Returns empty when no action is offered: for Unavailable, and for a domestic address
        /// that is not unknown. The overseas label takes precedence over the bounce-back label.
        /// </summary>
        public string GetActionLabel(Availability2 type)
        {
            var typeLabel = string.Empty;
            switch (type)
            {
                case Availability2.Available:
                    typeLabel = AppResources.ContactDetailsPostalAddress;
                    break;
                case Availability2.Limited:
                    typeLabel = AppResources.ContactDetailsResidentialAddress;
                    break;
                case Availability2.Unavailable:
                    // we dont want to show a label for this type
                    return typeLabel;
            }

            if (IsOverseasAddress)
            {
                return $"{AppResources.AddressOverseasActionLabelPrefix} {typeLabel}";
            }

            return IsUnknown ? $"{AppResources.AddressBouncebackActionLabelPrefix} {typeLabel} {AppResources.AddressBouncebackActionLabelSuffix}" : string.Empty;
        }

        public string GetTypeLabel(Availability2 type, bool hasOnlineAuthority, bool isEditable) => GetAddressHeader(type, false);

        /// <summary>
        /// A membership-level address can be changed only with online authority.
        /// </summary>
        public bool IsValidAddress(bool hasOnlineAuthority) => hasOnlineAuthority || !IsMembershipLevel;

        public override bool Equals(object obj) => Equals(obj as Address3);

        /// <summary>
        /// Compares the address fields plus IsVerified. IsUnknown, IsMembershipLevel and other
        /// ContactBase state are ignored, and strings compare ordinally and case-sensitively.
        /// </summary>
        public bool Equals(Address3 obj)
        {
            // If parameter is not an address enity, return false.
            if (obj == null)
            {
                return false;
            }

            // Optimization for a common success case.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            // Return true if the fields match.
            return AddressLine1 == obj.AddressLine1 &&
                   AddressLine2 == obj.AddressLine2 &&
                   AddressLine3 == obj.AddressLine3 &&
                   Suburb == obj.Suburb &&
                   State == obj.State &&
                   PostCode == obj.PostCode &&
                   CountryCode == obj.CountryCode &&
                   IsOverseasAddress == obj.IsOverseasAddress &&
                   IsVerified == obj.IsVerified;
        }

        /// <summary>
        /// HashCode.Combine takes at most eight values, so IsVerified is added separately. It
        /// covers the same fields as Equals, so equal addresses hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(AddressLine1, AddressLine2, AddressLine3, Suburb, State, PostCode, CountryCode, IsOverseasAddress) + IsVerified.GetHashCode();

        public object Clone() => new Address3(this);

        /// <summary>
        /// isNotCopying true joins the parts with newlines for display, and false joins them with
        /// spaces. For example, "1 Main St", Suburb "Town", State "ST", PostCode "1234" gives "1
        /// Main St" newline "Town ST 1234", or "1 Main St Town ST 1234".
        /// </summary>
        private string FormatAddress(bool isNotCopying = true)
        {
            // AddressLine2, AddressLine3 and CountryCode are not checked, so an address holding
            // only those formats as empty. CountryCode never appears in the output.
            if (string.IsNullOrEmpty(AddressLine1) &&
                string.IsNullOrEmpty(Suburb) &&
                string.IsNullOrEmpty(State) &&
                string.IsNullOrEmpty(PostCode))
            {
                return string.Empty;
            }

            // Empty parts are dropped before joining, so no doubled or trailing spaces appear.
            // When all three are empty, the whole group is skipped by the filter below.
            var suburbStatePostCode = string.Join(
                " ",
                new List<string> { Suburb, State, PostCode }.Where(s => !string.IsNullOrEmpty(s)));
            var addressesToJoin = new List<string> { AddressLine1, AddressLine2, AddressLine3, suburbStatePostCode };
            return string.Join(isNotCopying ? Environment.NewLine : " ", addressesToJoin.Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}

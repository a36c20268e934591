namespace App.Claims
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Bravavel.Mobile.MyBravavel.Core.Resources;
    using Newtonsoft.Json;

    /// <summary>
    /// A member's postal address.
    /// </summary>
    public sealed class PostalAddress2 : ContactDetailsBase, IEquatable<PostalAddress2>, ICloneable
    {
        private string addressLine1;
        private string addressLine2;
        private string addressLine3;
        private string suburb;
        private string state;
        private string postCode;
        private string countryCode;
        private bool isOverseasAddress;
        private bool isMembershipLevel;

        /// <summary>
        /// Initializes a new instance of the <see cref="PostalAddress2"/> class.
        /// </summary>
        public PostalAddress2()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PostalAddress2"/> class.
        /// Copy constructor.
        /// Derived classes must also copy constructors.
        /// </summary>
        /// <param name="other">An instance to copy from.</param>
        public PostalAddress2(PostalAddress2 other)
            : base(other)
        {
            // Copying goes through the public setters, so any rules they hold also apply to a
            // copy.
            this.AddressLine1 = other.AddressLine1;
            this.AddressLine2 = other.AddressLine2;
            this.AddressLine3 = other.AddressLine3;
            this.Suburb = other.Suburb;
            this.State = other.State;
            this.PostCode = other.PostCode;
            this.CountryCode = other.CountryCode;
            // IsMembershipLevel is not copied, so a clone always has it false even when the source
            // is true.
            this.IsOverseasAddress = other.IsOverseasAddress;
        }

        /// <summary>
        /// Gets or sets the AddressLine1).
        /// </summary>
        [JsonProperty(PropertyName = "addressLine1")]
        public string AddressLine1
        {
            get { return this.addressLine1; }
            set { this.addressLine1 = value; }
        }

        /// <summary>
        /// Gets or sets the AddressLine2).
        /// </summary>
        [JsonProperty(PropertyName = "addressLine2")]
        public string AddressLine2
        {
            get { return this.addressLine2; }
            set { this.addressLine2 = value; }
        }

        /// <summary>
        /// Gets or sets the AddressLine3).
        /// </summary>
        [JsonProperty(PropertyName = "addressLine3")]
        public string AddressLine3
        {
            get { return this.addressLine3; }
            set { this.addressLine3 = value; }
        }

        /// <summary>
        /// Gets or sets the suburb.
        /// </summary>
        [JsonProperty(PropertyName = "suburb")]
        public string Suburb
        {
            get { return this.suburb; }
            set { this.suburb = value; }
        }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public string State
        {
            get { return this.state; }
            set { this.state = value; }
        }

        /// <summary>
        /// Gets or sets the postcode.
        /// </summary>
        [JsonProperty(PropertyName = "postCode")]
        public string PostCode
        {
            get { return this.postCode; }
            set { this.postCode = value; }
        }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        [JsonProperty(PropertyName = "countryCode")]
        public string CountryCode
        {
            get { return this.countryCode; }
            set { this.countryCode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is an overseas address.
        /// </summary>
        [JsonProperty(PropertyName = "isOverseas")]
        public bool IsOverseasAddress
        {
            get { return this.isOverseasAddress; }
            set { this.isOverseasAddress = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this is a membership level address.
        /// </summary>
        [JsonProperty(PropertyName = "isMembershipLevel")]
        public bool IsMembershipLevel
        {
            get { return this.isMembershipLevel; }
            set { this.isMembershipLevel = value; }
        }

        /// <summary>
        /// Gets the formatted address.
        /// </summary>
        [JsonIgnore]
        public string FormattedAddress
        {
            // Multi-line form: lines are joined with Environment.NewLine and empty parts are
            // dropped.
            get { return this.FormatAddress(); }
        }

        /// <summary>
        /// Gets the single line formatted address.
        /// </summary>
        [JsonIgnore]
        public string FormattedSingleLineAddress
        {
            // The single-line form uses the same separator that sits between suburb, state and
            // postcode.
            get { return this.FormatAddress(false); }
        }

        /// <summary>
        /// Checks if the address needs the member's attention.
        /// </summary>
        /// <param name="isContactSearch">indicates whether it is the contact search api or address book.</param>
        /// <returns>A value indicating whether the address needs attention.</returns>
        public bool NeedsAttention(bool isContactSearch)
        {
            // The bool is mapped to 0 or 1, so the default branch can never be reached.
            var index = isContactSearch ? 0 : 1;
            switch (index)
            {
                case 0:
                    // For contact search an unverified address also needs attention; the address
                    // book checks only overseas and unknown.
                    return this.IsOverseasAddress || this.IsUnknown || !this.IsVerified;
                case 1:
                    return this.IsOverseasAddress || this.IsUnknown;
                default:
                    return this.IsOverseasAddress || this.IsUnknown;
            }
        }

        /// <summary>
        /// Gets the heading for the address.
        /// </summary>
        /// <param name="addressType">The address type.</param>
        /// <param name="isContactSearch">indicates whether it is the contact search api or address book.</param>
        /// <param name="shouldAddConfirmationToContactSearch">indicates whether a confirmation suffix may be added for the contact search api.</param>
        /// <returns>An user friendly message.</returns>
        public string BuildHeading(PaymentMode addressType, bool isContactSearch, bool shouldAddConfirmationToContactSearch = true)
        {
            // An addressType outside the three handled options leaves the prefix empty, so the
            // heading is built around an empty label.
            var headerPrefix = string.Empty;

            switch (addressType)
            {
                case PaymentMode.Option1:
                    headerPrefix = @AppResources.ContactDetailsPostalAddress;
                    break;
                case PaymentMode.Option2:
                    headerPrefix = @AppResources.ContactDetailsResidentialAddress;
                    break;
                case PaymentMode.Option3:
                    headerPrefix = @AppResources.ContactDetailsAlternateAddressLabel;
                    break;
            }

            // Overseas wins over everything else; the confirmation suffix is added only when not
            // overseas, confirmation is allowed, the call is a contact search and the address is
            // unverified.
            var label = this.IsOverseasAddress ? @AppResources.AddressOverseasHeaderPrefix +
                                                ResourceStrings.GetString(48655) + headerPrefix +
                                                ResourceStrings.GetString(48655) +
                                                @AppResources.AddressOverseasHeaderSuffix
                : shouldAddConfirmationToContactSearch ?
                isContactSearch ?
                    this.IsVerified ?
                        $"{headerPrefix}"
                        : $"{headerPrefix + ResourceStrings.GetString(48655) + @AppResources.AddressConfirmHeaderSuffix}"
                    : $"{headerPrefix}"
                    : $"{headerPrefix}";

            return label;
        }

        /// <summary>
        /// Gets the action label for an overseas or bounced-back address.
        /// </summary>
        /// <param name="addressType">The address type.</param>
        /// <returns>An user friendly message.</returns>
        public string BuildBounceBackLabel(PaymentMode addressType)
        {
            // Option3 returns this empty string at once, so alternate addresses never get a
            // bounce-back label.
            var headerPrefix = string.Empty;

            switch (addressType)
            {
                case PaymentMode.Option1:
                    headerPrefix = @AppResources.ContactDetailsPostalAddress;
                    break;
                case PaymentMode.Option2:
                    headerPrefix = @AppResources.ContactDetailsResidentialAddress;
                    break;
                case PaymentMode.Option3:
                    return headerPrefix;
            }

            // Overseas is checked before unknown, so an address that is both gets the overseas
            // label. An address that is neither returns an empty string.
            return this.IsOverseasAddress ? $"{@AppResources.AddressOverseasActionLabelPrefix + ResourceStrings.GetString(48796) + headerPrefix + ResourceStrings.GetString(48917)}" : this.IsUnknown ?
                $"{@AppResources.AddressBouncebackActionLabelPrefix + ResourceStrings.GetString(48796) + headerPrefix + ResourceStrings.GetString(48973) + @AppResources.AddressBouncebackActionLabelSuffix}" : string.Empty;
        }

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            return this.Equals(other as PostalAddress2);
        }

        /// <inheritdoc />
        public bool Equals(PostalAddress2 other)
        {
            // Equality compares only the address fields, the overseas flag and IsVerified.
            // IsMembershipLevel and other base-class state are ignored.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The exact runtime type must match, so a derived instance never equals a plain
            // PostalAddress2.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            return this.AddressLine1 == other.AddressLine1 && this.AddressLine2 == other.AddressLine2 && this.AddressLine3 == other.AddressLine3 && this.Suburb == other.Suburb && this.State == other.State && this.PostCode == other.PostCode && this.CountryCode == other.CountryCode && this.IsOverseasAddress == other.IsOverseasAddress && this.IsVerified == other.IsVerified;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // IsVerified is added on after the fact because HashCode.Combine takes at most eight
            // values. Equal objects still hash alike, and integer overflow simply wraps.
            return HashCode.Combine(this.AddressLine1, this.AddressLine2, this.AddressLine3, this.Suburb, this.State, this.PostCode, this.CountryCode, this.IsOverseasAddress) + this.IsVerified.GetHashCode();
        }

        /// <inheritdoc />
        public object Clone()
        {
            return new PostalAddress2(this);
        }

        private string FormatAddress(bool shouldIncludeNewLine = true)
        {
            // AddressLine2 and AddressLine3 are left out of this test, so an address holding only
            // those lines still formats as empty.
            if (string.IsNullOrEmpty(this.AddressLine1) && string.IsNullOrEmpty(this.Suburb) && string.IsNullOrEmpty(this.State) && string.IsNullOrEmpty(this.PostCode))
            {
                return string.Empty;
            }

            // Empty parts are dropped before joining, so a missing state leaves no doubled
            // separator.
            var cityStateZip = string.Join(ResourceStrings.GetString(48976), new List<string>()
            {
                this.Suburb,
                this.State,
                this.PostCode,
            }.Where(o => !string.IsNullOrEmpty(o)));

            // The trailing Where also drops cityStateZip when suburb, state and postcode are all
            // empty.
            return string.Join(shouldIncludeNewLine ? Environment.NewLine : ResourceStrings.GetString(48976), new List<string>()
            {
                this.AddressLine1,
                this.AddressLine2,
                this.AddressLine3,
                cityStateZip,
            }.Where(o => !string.IsNullOrEmpty(o)));
        }
    }
}

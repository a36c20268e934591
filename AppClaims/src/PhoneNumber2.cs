namespace App.Claims
{
    #region using directives

    using System;
    using Newtonsoft.Json;

    #endregion

    /// <summary>
    /// Phone DTO.
    /// </summary>
    public sealed class PhoneNumber2 : ContactBase, IEquatable<PhoneNumber2>, ICloneable
    {
        private string countryIsdCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoneNumber2"/> class.
        /// </summary>
        public PhoneNumber2()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhoneNumber2"/> class.
        /// </summary>
        /// <param name="phone">Phone DTO</param>
        public PhoneNumber2(PhoneNumber2 phone)
            : base(phone)
        {
            CountryCode = phone.CountryCode;
            // This goes through the setter, but the source value already starts with "+" or is
            // blank, so it is stored unchanged.
            CountryIsdCode = phone.CountryIsdCode;
            PhoneNumber = phone.PhoneNumber;
            IsSmsOptIn = phone.IsSmsOptIn;
        }

        /// <summary>
        /// Gets or sets CountryCode
        /// </summary>
        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets CountryIsdCode
        /// </summary>
        [JsonProperty(PropertyName = "countryIsdCode")]
        public string CountryIsdCode
        {
            get => this.countryIsdCode;
            // A non-blank value is stored with a leading "+": "12" becomes "+12", and "+12" stays
            // as it is. Null, empty or whitespace values are stored as given. JSON deserialization
            // also passes through this setter.
            set
            {
                this.countryIsdCode = value;
                if (!string.IsNullOrWhiteSpace(this.countryIsdCode) && !this.countryIsdCode.StartsWith("+"))
                {
                    this.countryIsdCode = "+" + this.countryIsdCode;
                }
            }
        }

        /// <summary>
        /// Gets or sets PhoneNumber
        /// </summary>
        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets IsSmsOptIn
        /// </summary>
        [JsonProperty("isSmsOptIn")]
        public bool IsSmsOptIn { get; set; }

        /// <summary>
        /// Gets FormattedCountryCode
        /// </summary>
        [JsonIgnore]
        public string FormattedCountryCode
        {
            get
            {
                return TextFormatter.GetTextBeforeParenthesis(CountryIsdCode);
            }
        }

        /// <summary>
        /// Gets FormattedNumber
        /// </summary>
        [JsonIgnore]
        public string FormattedNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(this.FormattedCountryCode))
                {
                    // PhoneNumber is appended as stored, leading zero included.
                    // FormattedCountryCode "+12" with "0345" gives "+12-0345".
                    return this.FormattedCountryCode + "-" + this.PhoneNumber;
                }

                return this.PhoneNumber;
            }
        }

        [JsonIgnore]
        public string DisplayFormattedNumber
        {
            get
            {
                // Checks the raw CountryIsdCode, not FormattedCountryCode as FormattedNumber does.
                if (string.IsNullOrEmpty(this.CountryIsdCode))
                {
                    return this.PhoneNumber;
                }

                // Drops exactly one leading zero: FormattedCountryCode "+12" with "0345" gives
                // "+12 345", and "00345" gives "+12 0345"; a null PhoneNumber gives "+12 ".
                string formattedPhone = this.PhoneNumber?.StartsWith("0") == true
                    ? this.PhoneNumber.Substring(1, this.PhoneNumber.Length - 1)
                    : this.PhoneNumber;
                return $"{this.FormattedCountryCode} {formattedPhone}";
            }
        }

        public override bool Equals(object obj) => Equals(obj as PhoneNumber2);

        /// <summary>
        /// Compares the normalized backing field. ContactBase state such as IsVerified is not part
        /// of equality.
        /// </summary>
        public bool Equals(PhoneNumber2 obj)
        {
            // If parameter is not phone entity, return false.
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
            return this.countryIsdCode == obj.countryIsdCode &&
                    CountryCode == obj.CountryCode &&
                    PhoneNumber == obj.PhoneNumber &&
                    IsSmsOptIn == obj.IsSmsOptIn;
        }

        /// <summary>
        /// Uses the same four values as Equals, so equal numbers hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(this.countryIsdCode, CountryCode, PhoneNumber, IsSmsOptIn);

        public object Clone() => new PhoneNumber2(this);
    }
}

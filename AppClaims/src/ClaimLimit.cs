/*
 * Holds one limit record as read from or written to JSON by Newtonsoft.Json. Each public property
 * maps to the JSON key named in its JsonProperty attribute and just reads or writes its private
 * backing field, with no checks or computation. Enum-typed properties go through
 * NullableEnumConverter. Nearly every member is nullable, so a missing key stays null rather than
 * becoming zero or false; Id is the one exception.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;

namespace App.Claims
{
    public sealed class ClaimLimit
    {
        /// <summary>
        /// Id is a non-nullable long, so a JSON object without an "id" key leaves it at 0, which
        /// cannot be told apart from a real id of 0.
        /// </summary>
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }

            set { _id = value; }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }

            set { _description = value; }
        }

        /// <summary>
        /// NullableEnumConverter reads and writes this value in place of Newtonsoft's default enum
        /// handling; the same converter is applied to Type, UnitType and DurationUnitType.
        /// </summary>
        [JsonProperty("applicabilityType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ApplicabilityType? ApplicabilityType
        {
            get { return _applicabilityType; }

            set { _applicabilityType = value; }
        }

        [JsonProperty("loyaltyYear")]
        public int? LoyaltyYear
        {
            get { return _loyaltyYear; }

            set { _loyaltyYear = value; }
        }

        [JsonProperty("type")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public ExtrasLimitType? Type
        {
            get { return _type; }

            set { _type = value; }
        }

        [JsonProperty("unitType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public UnitType? UnitType
        {
            get { return _unitType; }

            set { _unitType = value; }
        }

        [JsonProperty("value")]
        public decimal? Value
        {
            get { return _value; }

            set { _value = value; }
        }

        [JsonProperty("duration")]
        public int? Duration
        {
            get { return _duration; }

            set { _duration = value; }
        }

        /// <summary>
        /// AmountUsed and AmountRemaining are stored exactly as received. Nothing here derives one
        /// from the other or from Value, so they agree only if the source sends them that way.
        /// </summary>
        [JsonProperty("amountUsed")]
        public decimal? AmountUsed
        {
            get { return _amountUsed; }

            set { _amountUsed = value; }
        }

        [JsonProperty("amountRemaining")]
        public decimal? AmountRemaining
        {
            get { return _amountRemaining; }

            set { _amountRemaining = value; }
        }

        [JsonProperty("adjustmentCode")]
        public string AdjustmentCode
        {
            get { return _adjustmentCode; }

            set { _adjustmentCode = value; }
        }

        [JsonProperty("adjustmentDescription")]
        public string AdjustmentDescription
        {
            get { return _adjustmentDescription; }

            set { _adjustmentDescription = value; }
        }

        [JsonProperty("durationUnitType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public DurationUnitType? DurationUnitType
        {
            get { return _durationUnitType; }

            set { _durationUnitType = value; }
        }

        [JsonProperty("specialOffer")]
        public ReferenceCode2 SpecialOffer
        {
            get { return _specialOffer; }

            set { _specialOffer = value; }
        }

        /// <summary>
        /// Both flags are nullable bools, so three states survive a round trip: true, false, and
        /// null when the key is missing or null.
        /// </summary>
        [JsonProperty("suppressLimit")]
        public bool? SuppressLimit
        {
            get { return _suppressLimit; }

            set { _suppressLimit = value; }
        }

        [JsonProperty("isSubLimit")]
        public bool? IsSubLimit
        {
            get { return _isSubLimit; }

            set { _isSubLimit = value; }
        }

        /// <summary>
        /// The backing fields start at their defaults, 0 for _id and null for the rest, until a
        /// setter or deserialization assigns them.
        /// </summary>
        private long _id;
        private string _description;
        private ApplicabilityType? _applicabilityType;
        private int? _loyaltyYear;
        private ExtrasLimitType? _type;
        private UnitType? _unitType;
        private decimal? _value;
        private int? _duration;
        private decimal? _amountUsed;
        private decimal? _amountRemaining;
        private string _adjustmentCode;
        private string _adjustmentDescription;
        private DurationUnitType? _durationUnitType;
        private ReferenceCode2 _specialOffer;
        private bool? _suppressLimit;
        private bool? _isSubLimit;
    }
}

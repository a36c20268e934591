/*
 * Describes one cover period as exchanged in JSON through Newtonsoft.Json, and carries the
 * ClaimLimit records for that cover in its Limits array. Each property is a plain pass-through to
 * a private field under the JSON key named by its JsonProperty attribute, and enum properties go
 * through NullableEnumConverter. Product identity is held twice, as a current product id and name
 * pair and as a covered-at product id and name pair, each kept separately.
 */
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    public sealed class CoverDetail
    {
        [JsonProperty("id")]
        public long Id
        {
            get { return _id; }

            set { _id = value; }
        }

        [JsonProperty("type")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public PeriodType? Type
        {
            get { return _type; }

            set { _type = value; }
        }

        [JsonProperty("description")]
        public string Description
        {
            get { return _description; }

            set { _description = value; }
        }

        /// <summary>
        /// Value is a string here, unlike the decimal Value in ClaimLimit, so no numeric parsing
        /// happens on read. Its unit is kept alongside it in the separate Unit enum.
        /// </summary>
        [JsonProperty("value")]
        public string Value
        {
            get { return _value; }

            set { _value = value; }
        }

        [JsonProperty("unit")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public DurationUnitType? Unit
        {
            get { return _unit; }

            set { _unit = value; }
        }

        /// <summary>
        /// StartDate and EndDate are nullable and are not checked against each other, so an end
        /// before the start, or a missing end, is kept as given.
        /// </summary>
        [JsonProperty("startDate")]
        public DateTime? StartDate
        {
            get { return _startDate; }

            set { _startDate = value; }
        }

        [JsonProperty("endDate")]
        public DateTime? EndDate
        {
            get { return _endDate; }

            set { _endDate = value; }
        }

        [JsonProperty("specialOffer")]
        public ReferenceCode2 SpecialOffer
        {
            get { return _specialOffer; }

            set { _specialOffer = value; }
        }

        /// <summary>
        /// PortabilityDetails and SpecialOffer are nested objects deserialized by their own types,
        /// and they are null when their keys are absent.
        /// </summary>
        [JsonProperty("portabilityDetails")]
        public FundProduct PortabilityDetails
        {
            get { return _portabilityDetails; }

            set { _portabilityDetails = value; }
        }

        [JsonProperty("levelOfCoverType")]
        [JsonConverter(typeof(NullableEnumConverter))]
        public LevelOfCoverType? LevelOfCover
        {
            get { return _levelOfCover; }

            set { _levelOfCover = value; }
        }

        [JsonProperty("currentProductOptId")]
        public string CurrentProductOptId
        {
            get { return _currentProductOptId; }

            set { _currentProductOptId = value; }
        }

        [JsonProperty("currentProductName")]
        public string CurrentProductName
        {
            get { return _currentProductName; }

            set { _currentProductName = value; }
        }

        /// <summary>
        /// The JSON key ends in an upper-case "ID" while the property ends in "Id". Serialization
        /// writes the key exactly as spelled in the attribute.
        /// </summary>
        [JsonProperty("coveredAtProdOptID")]
        public string CoveredAtProdOptId
        {
            get { return _coveredAtProdOptId; }

            set { _coveredAtProdOptId = value; }
        }

        [JsonProperty("coveredAtProductName")]
        public string CoveredAtProductName
        {
            get { return _coveredAtProductName; }

            set { _coveredAtProductName = value; }
        }

        [JsonProperty("coverCode")]
        public string CoverCode
        {
            get { return _coverCode; }

            set { _coverCode = value; }
        }

        [JsonProperty("coverReason")]
        public string CoverReason
        {
            get { return _coverReason; }

            set { _coverReason = value; }
        }

        /// <summary>
        /// Limits is null, not an empty array, when the key is absent, so callers must null-check
        /// it before iterating. The array is exposed directly and can be changed in place.
        /// </summary>
        [JsonProperty("limits")]
        public ClaimLimit[] Limits
        {
            get { return _limits; }

            set { _limits = value; }
        }

        private long _id;
        private PeriodType? _type;
        private string _description;
        private string _value;
        private DurationUnitType? _unit;
        private DateTime? _startDate;
        private DateTime? _endDate;
        private ReferenceCode2 _specialOffer;
        private FundProduct _portabilityDetails;
        private LevelOfCoverType? _levelOfCover;
        private string _currentProductOptId;
        private string _currentProductName;
        private string _coveredAtProdOptId;
        private string _coveredAtProductName;
        private string _coverCode;
        private string _coverReason;
        private ClaimLimit[] _limits;
    }
}

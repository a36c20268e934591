using System;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Item Codes Model.
    /// </summary>
    public sealed class FeeScheduleItem
    {
        /// <summary>
        /// Gets or sets the item code.
        /// </summary>
        /// <value>Item Number.</value>
        [JsonProperty(PropertyName = "itemNumber")]
        public string ItemNumber { get; set; }

        /// <summary>
        /// Gets or sets the intreference name.
        /// </summary>
        /// <value>Intreference name.</value>
        [JsonProperty(PropertyName = "internalReferenceName")]
        public string InternalReferenceName { get; set; }

        /// <summary>
        /// Gets or sets the item name.
        /// </summary>
        /// <value>Item Name.</value>
        [JsonProperty(PropertyName = "itemName")]
        public string ItemName { get; set; }

        /// <summary>
        /// Gets or sets the group code.
        /// </summary>
        /// <value>Group Code.</value>
        [JsonProperty(PropertyName = "groupCode")]
        public string GroupCode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is derived fee.
        /// </summary>
        /// <value>Derived fee.</value>
        [JsonProperty(PropertyName = "isDerivedFee")]
        public bool IsDerivedFee { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is referral required.
        /// </summary>
        /// <value>isReferralRequired</value>
        [JsonProperty(PropertyName = "isReferralRequired")]
        public bool IsReferralRequired { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is in patient code.
        /// </summary>
        /// <value>isInPatientCode</value>
        public bool IsInPatientCode { get; set; }

        /// <summary>
        /// Compare item code.
        /// </summary>
        /// <param name="obj">Object.</param>
        /// <returns>Value.</returns>
        public override bool Equals(object obj)
        {
            // The same instance short-circuits before any field comparison.
            if (obj == this)
            {
                return true;
            }

            // Needed so a null argument returns false instead of reaching the pattern test.
            if (obj == null)
            {
                return false;
            }

            // A subclass cannot reach here because the type is sealed, so the pattern only rejects
            // unrelated types.
            if (!(obj is FeeScheduleItem itemCodes))
            {
                return false;
            }

            // Items are equal only when all seven fields match; static Equals treats two null
            // strings as equal and compares strings ordinally, so case differs. GetHashCode is not
            // overridden, so equal items can still land in different hash buckets.
            return Equals(ItemNumber, itemCodes.ItemNumber) &&
                Equals(ItemName, itemCodes.ItemName) &&
                Equals(GroupCode, itemCodes.GroupCode) &&
                Equals(InternalReferenceName, itemCodes.InternalReferenceName) &&
                IsDerivedFee == itemCodes.IsDerivedFee &&
                IsReferralRequired == itemCodes.IsReferralRequired &&
                IsInPatientCode == itemCodes.IsInPatientCode;
        }
    }
}

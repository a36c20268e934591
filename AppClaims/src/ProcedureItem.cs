/*
 * Holds one procedure entry mapped to camel-case JSON fields, with value equality over all five
 * properties, so two separately built entries with the same data compare and hash alike.
 */
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    public class ProcedureItem: IEquatable<ProcedureItem>
    {
        [JsonProperty("itemId")]
        public long ItemId { get; set; }
        [JsonProperty("procedureCode")]
        public string ProcedureCode { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("modalityId")]
        public long ModalityId { get; set; }
        [JsonProperty("toothIdRequired")]
        public bool ToothIdRequired { get; set; }

        public override string ToString()
        {
            return $"{ProcedureCode}-{Description}";
        }

        /// <summary>
        /// Null gives false; the two-argument Equals calls are static object.Equals, so two null
        /// strings match, while null against text does not.
        /// </summary>
        public virtual bool Equals(ProcedureItem? other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return ToothIdRequired == other.ToothIdRequired
                && Equals(ProcedureCode, other.ProcedureCode)
                && Equals(Description, other.Description) 
                && ItemId == other.ItemId
                && ModalityId == other.ModalityId;
        }
        
        public override bool Equals(object? obj)
        {
            return ReferenceEquals(this, obj) 
                   || obj is ProcedureItem other 
                   && Equals(other);
        }
      
        /// <summary>
        /// Uses the same five fields that Equals compares, so equal items hash equally; changing a
        /// property while the item sits in a set or dictionary leaves it under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(ItemId, ProcedureCode, Description, ModalityId, ToothIdRequired);
        }

        /// <summary>
        /// Static object.Equals settles nulls, then calls the override on left.
        /// </summary>
        public static bool operator ==(ProcedureItem? left, ProcedureItem? right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ProcedureItem? left, ProcedureItem? right)
        {
            return !Equals(left, right);
        }
    }
}

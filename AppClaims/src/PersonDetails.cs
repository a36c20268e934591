/*
 * Person record read from camelCase JSON keys, with value equality over suffix, id, name, date of
 * birth and the over-17 flag. The typed Equals does the field comparison, while the object
 * override and GetHashCode route through it or mirror it, so instances behave consistently in sets
 * and as dictionary keys.
 */
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    public sealed partial class PersonDetails : IEquatable<PersonDetails>
    {
        [JsonProperty("personSuffix")]
        public int? PersonSuffix { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("isOver17")]
        public bool? IsOver17 { get; set; }

        [JsonProperty("personId")]
        public long? PersonId { get; set; }

        [JsonProperty("dob")]
        public DateTime? DateOfBirth { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        public bool Equals(PersonDetails other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // For the nullable fields, two nulls match and null against a value does not. String
            // == is ordinal and case-sensitive. Gender is left out.
            return PersonSuffix == other.PersonSuffix
                   && PersonId == other.PersonId
                   && FullName == other.FullName
                   && DateOfBirth == other.DateOfBirth
                   && IsOver17 == other.IsOver17;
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

            // The exact runtime type must match before the cast below.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PersonDetails)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same five fields that Equals compares.
            return HashCode.Combine(PersonSuffix, PersonId, FullName, IsOver17, DateOfBirth);
        }
    }
}

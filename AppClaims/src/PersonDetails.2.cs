namespace App.Claims
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Person details class.
    /// </summary>
    public sealed class PersonDetails : IEquatable<PersonDetails>
    {
        /// <summary>
        /// Gets or sets the person suffix.
        /// </summary>
        /// <value>The person suffix.</value>
        [JsonProperty("personSuffix")]
        public int? PersonSuffix { get; set; }

        /// <summary>
        /// Gets or sets the name of the full.
        /// </summary>
        /// <value>The name of the full.</value>
        [JsonProperty("fullName")]
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is over17.
        /// </summary>
        /// <value><c>true</c> if this instance is over17; otherwise, <c>false</c>.</value>
        [JsonProperty("isOver17")]
        public bool? IsOver17 { get; set; }

        /// <summary>
        /// Gets or sets the person identifier.
        /// </summary>
        /// <value>The person identifier.</value>
        [JsonProperty("personId")]
        public long? PersonId { get; set; }

        /// <summary>
        /// Gets or sets the date of birth.
        /// </summary>
        /// <value>The date of birth.</value>
        [JsonProperty("dob")]
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>The gender.</value>
        [JsonProperty("gender")]
        public string Gender { get; set; }

        /// <summary>
        /// Equalses the specified other.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns>true, if the other object is equal to this</returns>
        public bool Equals(PersonDetails other)
        {
            // Returning false for null keeps the equality symmetric with the object overload and
            // avoids dereferencing other below.
            if (other == null)
            {
                return false;
            }

            // Same instance short-circuits the field comparisons.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Gender takes no part in equality, so two records differing only by gender compare
            // equal; GetHashCode combines the same five fields, and both must change together.
            return PersonSuffix == other.PersonSuffix && PersonId == other.PersonId
                   && FullName == other.FullName && DateOfBirth == other.DateOfBirth
                   && IsOver17 == other.IsOver17;
        }

        /// <summary>
        /// Equalses the specified obj.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>true, if the object is equal to this</returns>
        public override bool Equals(object obj)
        {
            // A null argument is never equal, matching the typed overload.
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Exact runtime type match is required; the class is sealed, so this only rejects
            // objects of other types before the cast.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            // The cast cannot fail here because the type check above passed.
            return this.Equals((PersonDetails)obj);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode() =>
            HashCode.Combine(PersonSuffix, PersonId, FullName, IsOver17, DateOfBirth);
    }
}

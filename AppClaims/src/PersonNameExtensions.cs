/*
 * Builds display names from a CoveredPerson, where a first name of Onlyname, in any letter case,
 * marks a person whose name is held only in LastName.
 */
using System;

#nullable disable

namespace App.Claims
{
	internal static class PersonNameExtensions
	{
		private const string OnlyNameMarker = "Onlyname";
        public static string GetFullName(this CoveredPerson name)
        {
            if (name == null)
            {
                return string.Empty;
            }

            string firstName = name.FirstName ?? string.Empty;
            // With the marker, the result is the trimmed LastName, and ?. returns null when
            // LastName is null.
            return (firstName.Equals(OnlyNameMarker, StringComparison.InvariantCultureIgnoreCase) ? name.LastName : firstName + StringTable3.GetString(93921) + name.LastName)?.Trim();
        }

        public static string GetFirstNameOrLastName(this CoveredPerson name)
        {
            if (name == null)
            {
                return string.Empty;
            }

            // Falls back to LastName only when FirstName is null. An empty FirstName is returned
            // as is.
            string first = name.FirstName ?? name.LastName ?? string.Empty;

            if (!first.Equals(OnlyNameMarker, StringComparison.InvariantCultureIgnoreCase))
            {
                return first;
            }

            return name.LastName;
        }
    }
}

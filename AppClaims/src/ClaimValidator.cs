/*
 * Decides whether a numeric occupation code falls within an occupation group, and picks a
 * description for a group. Both public methods first pass the incoming group name through
 * ParseOccupationGroup, which maps known English names to localized resource values, so every
 * later lookup compares against those values. IsValidForClaim then finds the matching rule in
 * OccupationGroupDefinitions and tests the code against its primary ranges, optionally its
 * secondary ranges, and its listed codes. Both lookup tables are static and built once, when the
 * class is first used, reading the resource values at that moment.
 */
namespace App.Claims
{
    using System.Collections.Generic;
    using System.Linq;
    using Bravavel.Mobile.MyBravavel.Core.Resources;

    /// <summary>
    /// Validates codes against the ranges of a group.
    /// </summary>
    internal static class ClaimValidator
    {
        /// <summary>
        /// Keys are matched case-insensitively by ParseOccupationGroup. The values must equal the
        /// Category strings in OccupationGroupDefinitions, or a parsed name finds no rule and
        /// IsValidForClaim returns false.
        /// </summary>
        private static readonly Dictionary<string, string> OccupationGroupDictionary = new Dictionary<string, string>
        {
            { "Medicine and health related occupations", AppResources.MedicineAndHealthOccupationGroup },
            { "IT and communication professionals and technicians", AppResources.ItAndCommunicationsOccupationGroup },
            { "Engineering, technical and trade professionals and technicians", AppResources.EngineeringandTechOccupationGroup },
            { "Earth-moving plant and machinery operators and drivers", AppResources.EarthMovingOccupationGroup },
            { "Lifting or loading plant and traffic control operators", AppResources.LiftingorTrafficOccupationGroup },
            { "Building and engineering construction trade workers", AppResources.BuildingandEngineeringOccupationGroup },
            { "Cleaning and homecare services", AppResources.CleaningandHomecareOccupationGroup },
            { "Aircraft air crew and flight attendants", AppResources.AircraftAircrewOccupationGroup },
        };

        /// <summary>
        /// Holds one rule per group, searched in order by Category, and the first match is used.
        /// Each range is keyed by its lower bound, with the inclusive upper bound as the value.
        /// Each lower bound must therefore be unique within a list, or the SortedList initializer
        /// throws when the class is initialized. Ranges of different groups may overlap, and codes
        /// in ExcludedCodes count as matches, not rejections.
        /// </summary>
        private static readonly IEnumerable<ProviderRule> OccupationGroupDefinitions = new List<ProviderRule>
        {
            new ProviderRule
            {
                // Compared with the value returned by ParseOccupationGroup using ordinal string
                // equality, so it must be the same resource string that the dictionary maps to.
                Category = AppResources.ItAndCommunicationsOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 2000, 2599 },
                    { 2619, 2899 },
                    { 2921, 2999 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 1000, 1999 },
                },
                ExcludedCodes = new List<int>
                {
                    2406,
                    2540,
                    2611,
                    2620,
                    2738,
                    2734,
                    3644,
                    3691,
                    3707,
                    4380,
                    4377,
                    4385,
                    2899,
                },
            },
            new ProviderRule
            {
                Category = AppResources.EngineeringandTechOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 2600, 2618 },
                    { 2900, 2920 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 200, 299 },
                },
                ExcludedCodes = new List<int>
                {
                    2611,
                    2620,
                },
            },
            new ProviderRule
            {
                Category = AppResources.LiftingorTrafficOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 3000, 3999 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 8000, 8999 },
                },
                ExcludedCodes = new List<int>
                {
                    2738,
                    2734,
                    3644,
                    3691,
                },
            },
            new ProviderRule
            {
                Category = AppResources.MedicineAndHealthOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 4000, 4999 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 9000, 9999 },
                },
                ExcludedCodes = new List<int>
                {
                    4825,
                    2406,
                    4380,
                    4385,
                },
            },
            new ProviderRule
            {
                Category = AppResources.EarthMovingOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 5000, 5799 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 5800, 5999 },
                },
                ExcludedCodes = new List<int>
                {
                    872,
                },
            },
            new ProviderRule
            {
                Category = AppResources.CleaningandHomecareOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 6000, 6797 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 6800, 6999 },
                },
                ExcludedCodes = new List<int>
                {
                    872,
                    6798,
                    6799,
                },
            },
            new ProviderRule
            {
                Category = AppResources.AircraftAircrewOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 7000, 7799 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 7800, 7999 },
                },
                ExcludedCodes = new List<int>
                {
                    7151,
                },
            },
            new ProviderRule
            {
                Category = AppResources.BuildingandEngineeringOccupationGroup,
                PrimaryRanges = new SortedList<int, int>
                {
                    { 800, 899 },
                },
                SecondaryRanges = new SortedList<int, int>
                {
                    { 900, 999 },
                },
                ExcludedCodes = new List<int>
                {
                    4825,
                    872,
                },
            },
        };

        /// <summary>
        /// Checks whether the code belongs to the given group.
        /// </summary>
        /// <returns><c>true</c> if the code belongs to the group.</returns>
        /// <param name="occupationCode">Occupation code.</param>
        /// <param name="occupationGroupName">Occupation group name.</param>
        /// <param name="primaryRangesOnly">If set to <c>true</c> the secondary ranges are not checked.</param>
        public static bool IsValidForClaim(string occupationCode, string occupationGroupName, bool primaryRangesOnly)
        {
            // Accepts either a known English name in any letter case, or a value that already
            // equals a Category.
            var occupationGroup = ParseOccupationGroup(occupationGroupName);
            var occupationGroupDefinition = OccupationGroupDefinitions.FirstOrDefault(definition => definition.Category == occupationGroup);
            int threeDigitOccupationCode;
            // A non-numeric code leaves isNumeric false, and the method then returns false.
            // int.TryParse also accepts a leading sign or surrounding whitespace, so " 2050"
            // parses to 2050.
            var isNumeric = int.TryParse(occupationCode, out threeDigitOccupationCode);

            // An unknown group, or a code that is not an integer, can never be valid.
            if (occupationGroupDefinition == null || !isNumeric)
            {
                return false;
            }

            var isInPrimaryRange = false;
            var isInSecondaryRange = false;

            // Every range is checked without stopping early, and one hit is enough to set the
            // flag. For the IT group, 2620 misses 2000–2599 but falls in 2619–2899, so
            // isInPrimaryRange becomes true.
            foreach (KeyValuePair<int, int> range in occupationGroupDefinition.PrimaryRanges)
            {
                if (IsInRange(threeDigitOccupationCode, range.Key, range.Value))
                {
                    isInPrimaryRange = true;
                }
            }

            foreach (KeyValuePair<int, int> range in occupationGroupDefinition.SecondaryRanges)
            {
                if (IsInRange(threeDigitOccupationCode, range.Key, range.Value))
                {
                    isInSecondaryRange = true;
                }
            }

            // A code listed in ExcludedCodes makes the result true regardless of the ranges. For
            // the IT group, 3644 is in no range but is listed, so the method returns true even
            // when primaryRangesOnly is set.
            var isListedCode = occupationGroupDefinition.ExcludedCodes.Any(code => code == threeDigitOccupationCode);

            // With primaryRangesOnly the secondary flag is ignored. For the IT group, 1500 returns
            // false here but true on the full check below, since it lies in 1000–1999.
            if (primaryRangesOnly)
            {
                return isInPrimaryRange | isListedCode;
            }

            return isInPrimaryRange | isInSecondaryRange | isListedCode;
        }

        /// <summary>
        /// Gets the description for the given group.
        /// </summary>
        /// <returns>The description, or an empty string if the group is unknown.</returns>
        /// <param name="occupationGroupName">Occupation group name.</param>
        public static string GetCodeDescription(string occupationGroupName)
        {
            // Uses the same name mapping as IsValidForClaim, then tests the result against
            // resource strings in a fixed order. The first block that matches decides the returned
            // description.
            var occupationGroup = ParseOccupationGroup(occupationGroupName);

            if (occupationGroup == ResourceStrings.GetString(71552) || occupationGroup == ResourceStrings.GetString(71569))
            {
                return ResourceStrings.GetString(69769);
            }

            if (occupationGroup == ResourceStrings.GetString(71573))
            {
                return ResourceStrings.GetString(69842);
            }

            if (occupationGroup == ResourceStrings.GetString(69656) || occupationGroup == ResourceStrings.GetString(69660))
            {
                return ResourceStrings.GetString(69841);
            }

            if (occupationGroup == ResourceStrings.GetString(69664) || occupationGroup == ResourceStrings.GetString(69767) || occupationGroup == ResourceStrings.GetString(69770))
            {
                return ResourceStrings.GetString(69844);
            }

            // Any group that matches none of the checks above, including unknown names, gets an
            // empty description.
            return string.Empty;
        }

        /// <summary>
        /// Both bounds are inclusive, so 2599 lies in the range 2000–2599.
        /// </summary>
        private static bool IsInRange(int value, int minimum, int maximum)
        {
            return value >= minimum && value <= maximum;
        }

        /// <summary>
        /// Parses the occupation group.
        /// </summary>
        /// <returns>The occupation group.</returns>
        /// <param name="name">Name.</param>
        private static string ParseOccupationGroup(string name)
        {
            // Lowercases both sides on every comparison. The name must not be null, since
            // name.ToLower() would throw a NullReferenceException.
            foreach (KeyValuePair<string, string> keyValuePair in OccupationGroupDictionary)
            {
                if (keyValuePair.Key.ToLower() == name.ToLower())
                {
                    return keyValuePair.Value;
                }
            }

            // Unmatched names come back unchanged, so callers may pass a resource value directly
            // and still find its rule.
            return name;
        }

        /// <summary>
        /// Holds one group's matching data; its fields are set only by the static initializer
        /// above.
        /// </summary>
        private class ProviderRule
        {
            public string Category;

            public SortedList<int, int> PrimaryRanges;

            public SortedList<int, int> SecondaryRanges;

            public IEnumerable<int> ExcludedCodes;
        }
    }
}

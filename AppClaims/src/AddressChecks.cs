/*
 * Screens address text against a fixed list of blocked terms. IsUnusableAddress checks that the
 * address is verified and then passes all three address lines through ContainsBlockedTerm. That
 * method reports a hit when a single word equals a term or when the words joined with spaces
 * contain one. Every comparison ignores case under the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Claims
{
    internal static class AddressChecks
    {
        /// <summary>
        /// Built once, on first use of the class, from string-table lookups; both the whole-word
        /// check and the substring check read this list.
        /// </summary>
        private static readonly List<string> BlockedTerms = new List<string>
        {
            StringTable3.GetString(78723),
            StringTable3.GetString(78744),
            StringTable3.GetString(78534),
            StringTable3.GetString(78554),
            StringTable3.GetString(78546),
            StringTable3.GetString(78511),
            StringTable3.GetString(78381),
            StringTable3.GetString(78393),
            StringTable3.GetString(78397),
            StringTable3.GetString(78385),
            StringTable3.GetString(78389),
            StringTable3.GetString(78349),
            StringTable3.GetString(78341),
            StringTable3.GetString(79193),
            StringTable3.GetString(79197),
            StringTable3.GetString(79185),
            StringTable3.GetString(78900),
            StringTable3.GetString(78857),
            StringTable3.GetString(78861),
            StringTable3.GetString(78853),
            StringTable3.GetString(79702),
            StringTable3.GetString(79673),
            StringTable3.GetString(79618),
            StringTable3.GetString(79440),
            StringTable3.GetString(79392),
            StringTable3.GetString(79414),
            StringTable3.GetString(92759),
            StringTable3.GetString(92734),
            StringTable3.GetString(93420),
            StringTable3.GetString(93425)
        };

        public static bool IsUnusableAddress(Address3 address)
        {
            // An unverified address returns false without looking at any of its lines.
            if (!address.IsVerified)
            {
                return false;
            }

            // True only when none of the three lines contains a blocked term.
            return !ContainsBlockedTerm(address.AddressLine1)
                   && !ContainsBlockedTerm(address.AddressLine2)
                   && !ContainsBlockedTerm(address.AddressLine3);
        }

        public static bool ContainsBlockedTerm(string text)
        {
            var words = StringExtensions.SplitNormalized(text, true).ToArray();
            var hasMatchingWord = words.Any(MatchesBlockedTerm);

            // Rejoining the words with single spaces lets a term that contains a space match
            // across word boundaries, which the per-word check cannot see.
            var joinedWords = string.Join(' ', words);
            var hasContainedTerm = BlockedTerms.Any(term => joinedWords.Contains(term, StringComparison.InvariantCultureIgnoreCase));

            // The non-short-circuit OR runs both checks every time; either one alone makes the
            // result true.
            return hasMatchingWord | hasContainedTerm;
        }

        private static bool MatchesBlockedTerm(string word)
        {
            return BlockedTerms.Any(term => term.Equals(word, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}

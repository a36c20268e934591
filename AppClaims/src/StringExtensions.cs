/*
 * Extension helpers on strings for validation, hashing, Base64 conversion, word splitting and
 * display formatting. Both phone-number checks share the private IsValidPhoneNumber and differ
 * only in how they treat blank input. ToPascalCase calls IsAllUpperCase, and SplitNormalized
 * builds on SplitOnPunctuation and can then apply CleanWord. Separators, prefixes, regex patterns
 * and format strings are fetched from StringTable3 at call time rather than written as literals.
 * The class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Org.BouncyCastle.Crypto.Digests;

namespace App.Claims
{
    public static partial class StringExtensions
    {
        private const string LongNumberFormat = "{0:0000 0000 0000 0000 000}";
        private const string ShortNumberFormat = "{0:### ### ###}";
        private const string NonLetterPattern = "[^a-zA-Z]";

        /// <summary>
        /// Parses as a 32-bit int, so the default integer style applies: " -5 " is true, while
        /// "1.5" and "12345678901" (beyond Int32 range) are false.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            bool result =
                int.TryParse(value, out int number);
            return result;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and returns the 32-byte digest as a 44-character
        /// Base64 string; the same input always yields the same output.
        /// </summary>
        public static string ComputeSha256Base64(this string value)
        {
            byte[] saltBytes = Encoding.UTF8.GetBytes(value);

            // use Bouncy Castle's SHA-256 hashing function
            Sha256Digest digest = new Sha256Digest();
            digest.BlockUpdate(saltBytes, 0, saltBytes.Length);
            byte[] output = new byte[digest.GetDigestSize()];
            digest.DoFinal(output, 0);

            return Convert.ToBase64String(output);
        }

        /// <summary>
        /// Capitalize the first letter of each word.
        /// </summary>
        public static string ToPascalCase(this string value, bool keepUpperCaseWords = default(bool))
        {
            if (string.IsNullOrWhiteSpace(value) == false)
            {
                // RemoveEmptyEntries drops empty pieces, so runs of separators collapse to a
                // single separator when the words are joined again.
                string[] wordsInsent = value.Split(
                    new string[] { StringTable3.GetString(93869) },
                    StringSplitOptions.RemoveEmptyEntries);

                List<string> newSentList = new List<string>();

                foreach (string word in wordsInsent)
                {
                    string wordInSent = word;
                    string lowerCaseWord = wordInSent.ToLower();

                    // These two words are always emitted lowercase, even when keepUpperCaseWords
                    // is set.
                    if (lowerCaseWord.Equals(StringTable3.GetString(93856)) ||
                        lowerCaseWord.Equals(StringTable3.GetString(93757)))
                    {
                        newSentList.Add(lowerCaseWord);
                        continue;
                    }

                    // Single-character words are uppercased, so "a" becomes "A".
                    if (lowerCaseWord.Length == 1)
                    {
                        newSentList.Add(lowerCaseWord.ToUpper());
                    }
                    else if (wordInSent.Length > 1)
                    {
                        // A word with no letters, such as "42", also counts as all upper case,
                        // since ToUpper leaves it unchanged.
                        if (keepUpperCaseWords == true && IsAllUpperCase(wordInSent))
                        {
                            newSentList.Add(wordInSent);
                        }
                        else
                        {
                            // The whole word is lowercased first, so "hELLO" becomes "Hello".
                            string newWord = lowerCaseWord.Substring(0, 1).ToUpper()
                                + lowerCaseWord.Substring(1, lowerCaseWord.Length - 1);
                            newSentList.Add(newWord);
                        }
                    }
                }

                string sentence = string.Join(StringTable3.GetString(93869), newSentList.ToArray());
                return sentence;
            }
            else
            {
                // Null, empty and whitespace-only input is returned unchanged.
                return value;
            }
        }

        /// <summary>
        /// Validate the phone number based on the phone number type such as Mobile, Landline or Any.
        /// </summary>
        public static bool IsPhoneNumberMatch(this string value, PhoneNumber phoneNumberType)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return IsValidPhoneNumber(value, phoneNumberType);
        }

        /// <summary>
        /// Validate the phone number based on the phone number type such as Mobile, Landline or Any.
        /// Enables us to skip validation when the number is empty.
        /// </summary>
        public static bool IsPhoneNumberMatchOrEmpty(this string value, PhoneNumber phoneNumberType)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return true;
            }

            return IsValidPhoneNumber(value, phoneNumberType);
        }

        /// <summary>
        /// True only if the value parses to an int from 1 to 999,999,999 and has more than three
        /// characters. "0042" passes (value 42, length 4), "999" fails, and "-1234" fails because
        /// it is not positive. The length includes surrounding spaces that int parsing tolerates.
        /// </summary>
        public static bool IsLongNumericCode(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            if (int.TryParse(value, out int number) == false)
            {
                return false;
            }

            if (number > 0 && number < 1000000000)
            {
                return value.Length > 3;
            }

            return false;
        }

        /// <summary>
        /// Strips all whitespace, then requires an int-parsable result of exactly six characters,
        /// so "123 456" passes. A leading sign counts toward the six characters.
        /// </summary>
        public static bool IsSixDigitCode(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            char[] chars = value.ToCharArray();
            string dvaNumber = new string(chars.Where(c => !char.IsWhiteSpace(c)).ToArray());

            if (dvaNumber.IsNumeric() == false)
            {
                return false;
            }

            return dvaNumber.Length == 6;
        }

        public static string TrimTrailingWhitespace(this string value)
        {
            // Null and empty input are returned as is instead of being trimmed.
            return string.IsNullOrEmpty(value) == false ? value.TrimEnd() : value;
        }

        /// <summary>
        /// ToBase64 and FromBase64 round-trip through UTF-8, and both pass null through as null.
        /// </summary>
        public static string ToBase64(this string value)
        {
            return value == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static string FromBase64(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // Convert.FromBase64String throws a FormatException on input that is not valid Base64.
            byte[] decodedBytes = Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(decodedBytes, 0, decodedBytes.Length);
        }

        /// <summary>
        /// Null, empty and unparsable input all return 0, so a genuine "0" cannot be told apart
        /// from a failure.
        /// </summary>
        public static long ParseLongOrZero(this string value)
        {
            if (string.IsNullOrEmpty(value) == true)
            {
                return 0L;
            }

            if (long.TryParse(value, out long number) == false)
            {
                return 0L;
            }

            return number;
        }

        public static IEnumerable<string> SplitOnPunctuation(this string value)
        {
            // Remove punctuation characters
            char[] punctuation = value.ToCharArray().Where(char.IsPunctuation).Distinct().ToArray();
            // Split() breaks on whitespace and keeps empty entries, so "a  b" gives "a", "", "b".
            // Punctuation is trimmed only from word ends: "Hi, there!" gives "Hi" and "there",
            // while "don't" keeps its apostrophe.
            return value.Split().Select(word => word.Trim(punctuation));
        }

        public static string RemoveWhitespace(this string value)
        {
            // Removes whitespace anywhere in the string, not only at the ends; null input throws.
            char[] chars = value.ToCharArray();
            string digitNumber = new string(chars.Where(c => !char.IsWhiteSpace(c)).ToArray());

            return digitNumber;
        }

        public static string ToNormalizedKey(this string value)
        {
            // Whitespace is stripped and the result lowercased, so differently spaced or cased
            // inputs map to the same key under a fixed prefix.
            string digitsLoginId = value.RemoveWhitespace();
            return StringTable3.GetString(93745) + digitsLoginId.ToLower();
        }

        /// <summary>
        /// Break any string up into separable words.
        /// </summary>
        /// <param name="input">The full string to split up into words.</param>
        public static IEnumerable<string> SplitNormalized(this string input, bool removePunctuation = default(bool))
        {
            // Empty or null input yields an empty sequence. Otherwise the result is lazy, and the
            // splitting and cleaning run only when it is enumerated.
            if (string.IsNullOrEmpty(input))
            {
                return Enumerable.Empty<string>();
            }

            IEnumerable<string> words = input.SplitOnPunctuation();

            if (removePunctuation == true)
            {
                return words.Select(CleanWord);
            }

            return words;
        }

        public static string FormatLongNumber(this string value)
        {
            if (string.IsNullOrEmpty(value) == false)
            {
                // Input that is not a valid long gives string.Empty rather than throwing.
                if (long.TryParse(value, out long number))
                {
                    return string.Format(StringTable3.GetString(93717), number);
                }
            }

            return string.Empty;
        }

        public static string FormatLongNumberTrimmed(this string value)
        {
            if (string.IsNullOrEmpty(value) == false)
            {
                if (long.TryParse(value, out long number))
                {
                    // Strips any leading whitespace left by the formatted output.
                    return string.Format(StringTable3.GetString(94530), number).TrimStart();
                }
            }

            return string.Empty;
        }

        public static string FormatPhoneNumber(this string value)
        {
            value = value.Trim();

            // If the value does not start with this code, the default code is still put at the
            // front of the output.
            string countryCode = StringTable3.GetString(94546);

            if (value.Trim().StartsWith(countryCode))
            {
                // When present, the first three characters are taken as the country code and
                // removed from the number.
                countryCode = value.Substring(0, 3);
                value = value.Remove(0, 3);
            }

            // Prepends the expected leading prefix if it is missing, then takes the first four
            // characters as the first group.
            if (value.StartsWith(StringTable3.GetString(94308)) == false)
            {
                value = StringTable3.GetString(94308) + value;
            }

            string allign = value.Substring(0, 4);
            value = value.Remove(0, 4);

            List<string> numbers = System.Text.RegularExpressions.Regex.Matches(value, StringTable3.GetString(94330)).Cast<System.Text.RegularExpressions.Match>().Select(match => match.Value).ToList();

            // Requires at least four characters after prefixing, and at least two regex matches of
            // three or more characters each. Otherwise indexing or Substring throws.
            string formatted =
                countryCode + StringTable3.GetString(95005) +
                allign + StringTable3.GetString(95005) +
                System.Text.RegularExpressions.Regex.Replace(numbers[0].Substring(0, 3), StringTable3.GetString(94332), StringTable3.GetString(95007)) + StringTable3.GetString(95005) +
                System.Text.RegularExpressions.Regex.Replace(numbers[1].Substring(0, 3), StringTable3.GetString(94332), StringTable3.GetString(95007));
            return formatted;
        }

        /// <summary>
        /// Hours below 12 give the morning greeting, 12 to 16 the afternoon one, and 17 or more the
        /// evening one: 12 gives afternoon and 17 gives evening. Out-of-range hours are not
        /// checked, so -1 gives morning.
        /// </summary>
        public static string GetGreeting(int hour)
        {
            string message = AppResources.MainMenuUpliftMorningGreeting;

            if (hour >= 17)
            {
                message = AppResources.MainMenuUpliftEveningGreeting;
            }
            else if (hour >= 12)
            {
                message = AppResources.MainMenuUpliftAfternoonGreeting;
            }

            return message;
        }

        /// <summary>
        /// Only the length (exactly 10) and the first two characters are examined. There is one
        /// landline prefix and four mobile prefixes. Any accepts either kind, Mobile requires a
        /// mobile prefix, and every other type falls through to the landline check.
        /// </summary>
        private static bool IsValidPhoneNumber(string value, PhoneNumber phoneNumberType)
        {
            if (value.Length != 10)
            {
                return false;
            }

            string prefix = value.Substring(0, 2);
            bool isLandlineNumber = prefix.Equals(StringTable3.GetString(94949));
            bool isMobileNumber =
                prefix.Equals(StringTable3.GetString(94802)) ||
                prefix.Equals(StringTable3.GetString(94807)) ||
                prefix.Equals(StringTable3.GetString(94804)) ||
                prefix.Equals(StringTable3.GetString(94761));

            if (phoneNumberType == PhoneNumber.Any)
            {
                return isLandlineNumber || isMobileNumber;
            }
            else
            {
                if (phoneNumberType == PhoneNumber.Mobile)
                {
                    return isMobileNumber;
                }

                return isLandlineNumber;
            }
        }

        private static bool IsAllUpperCase(string value)
        {
            // For null input the empty string is compared with null, so the result is false.
            string upperWord = value == null ? null : value.ToUpper();
            if (upperWord == null)
            {
                upperWord = string.Empty;
            }

            return upperWord.Equals(value);
        }

        private static string CleanWord(string value)
        {
            // Removes every match of the cleaning pattern; null or empty words are returned
            // unchanged.
            return string.IsNullOrEmpty(value) ? value : System.Text.RegularExpressions.Regex.Replace(value, StringTable3.GetString(94766), string.Empty);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Bravavel.Mobile.MyBravavel.Core.Resources;
using Bravavel.Mobile.MyBravavel.Core.ViewModels;
using Org.BouncyCastle.Crypto.Digests;

namespace App.Claims
{
    /// <summary>
    /// The extension methods for the string class
    /// </summary>
    internal static class StringExtensions2
    {
        /// <summary>
        /// Secure PAN minimum length
        /// </summary>
        private const string SecurePANMinimumLength = "{0:#### #### #### #### ###}";

        /// <summary>
        /// Secure phone number short format
        /// </summary>
        private const string SecurePhoneNumberShortFormat = "{0:### ### ###}";

        /// <summary>
        /// Expression for remove punctuation.
        /// </summary>
        private const string RemovePunctuationExpression = "[^a-zA-Z]";

        /// <summary>
        /// Determines whether the string has valid integers
        /// </summary>
        /// <param name="value">specified string</param>
        /// <returns>
        /// True if a valid integer, else false
        /// </returns>
        public static bool IsInteger(this string value)
        {
            // Null, empty and whitespace-only input is rejected before parsing, so it is never
            // reported as an integer.
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // The current culture decides what TryParse accepts, so a leading sign or surrounding
            // spaces can still pass, and values beyond the int range fail.
            return int.TryParse(value, out _);
        }

        /// <summary>
        /// Hashes the value with Sha256 Digest
        /// </summary>
        /// <param name="value">specified string</param>
        /// <returns>Hashed string</returns>
        public static string ToSha256Base64(this string value)
        {
            // Hashing UTF-8 bytes means the same text gives the same hash on every device,
            // whatever its locale. A null value is not guarded here.
            var stringData = Encoding.UTF8.GetBytes(value);

            var sha256 = new Sha256Digest();
            sha256.BlockUpdate(stringData, 0, stringData.Length);
            // The buffer takes its size from the digest, so SHA-256 always gives 32 bytes, which
            // is a 44-character base64 string.
            var hash = new byte[sha256.GetDigestSize()];
            sha256.DoFinal(hash, 0);

            return Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Converts text into Sentence case. Single letter will be all caps.
        /// </summary>
        /// <param name="value">The text to covert</param>
        /// <param name="canPreserveAcronymWords">Preserves words in all uppercase.</param>
        /// <returns>New text with all words in sentence case.</returns>
        public static string ToPascalCase(string value, bool canPreserveAcronymWords = false)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Only the space character splits words. Tabs and newlines stay inside a word, and
                // runs of spaces collapse to one in the result.
                var words = value.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                var result = new List<string>();
                for (var i = 0; i < words.Length; ++i)
                {
                    var originalWord = words[i];
                    var word = originalWord.ToLower();

                    // Connecting words stay fully lower case, even when they are the first word.
                    if (word.Equals("and") || word.Equals(ResourceStrings.GetString(77143)))
                    {
                        result.Add(word);
                    }
                    else
                    {
                        // A one-letter word is always upper case, so "a" becomes "A" even when
                        // acronyms are not kept.
                        if (word.Length == 1)
                        {
                            result.Add(word.ToUpper());
                        }
                        else if (originalWord.Length > 1)
                        {
                            // The all-caps check uses the word as typed, because the local word
                            // has already been lowered.
                            if (canPreserveAcronymWords && IsWordAllUpperCase(originalWord))
                            {
                                result.Add(originalWord);
                            }
                            else
                            {
                                // Example: "hELLO" becomes "Hello". Everything after the first
                                // letter is lowered as well.
                                var sentenceCasedWord = word.Substring(0, 1).ToUpper() + word.Substring(1, word.Length - 1);
                                result.Add(sentenceCasedWord);
                            }
                        }
                    }
                }

                return string.Join(" ", result.ToArray());
            }

            // Null, empty or whitespace-only input comes back unchanged, not normalised.
            return value;
        }

        /// <summary>
        /// Determines whether this instance is valid subscriber identifier.
        /// </summary>
        /// <param name="value">The string to check.</param>
        /// <param name="phoneNumber">The phone number defining whether it has the numbers starting with 04 or not.</param>
        /// <returns>
        /// True if valid Australian phone number. Otherwise, false.
        /// </returns>
        public static bool IsValidPhoneNumber(this string value, PhoneNumber phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Spaces or other separators are not stripped first, so "0412 345 678" fails the
            // length check.
            return IsPhoneNumber(value, phoneNumber);
        }

        /// <summary>
        /// Determines whether this instance is valid subscriber identifier or empty
        /// </summary>
        /// <param name="value">The string to check.</param>
        /// <param name="phoneNumber">The phone number defining whether it has the numbers starting with 04 or not.</param>
        /// <returns>
        /// True if valid Australian phone number or the value is empty. Otherwise, false.
        /// </returns>
        public static bool IsValidOrEmptyPhoneNumber(this string value, PhoneNumber phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                // Blank input counts as valid, so an optional field can be left empty.
                return true;
            }

            return IsPhoneNumber(value, phoneNumber);
        }

        /// <summary>
        /// Determines whether this instance is an claim internal reference number.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>
        /// True if value is a valid claim internal reference number, else false
        /// </returns>
        public static bool IsPositiveIntegerString(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            if (int.TryParse(value, out int valueIntegerValue) == false)
            {
                return false;
            }
            else
            {
                // Range rule: 1 to 999,999,999 inclusive. Zero, negatives and anything of ten
                // digits or more are rejected.
                if (valueIntegerValue <= 0 || valueIntegerValue >= 1000000000)
                {
                    return false;
                }

                // The length is measured on the raw text, so "0005" passes (4 characters) while
                // "999" fails, even though both lie in range.
                return value.Length > 3;
            }
        }

        /// <summary>
        /// Determines whether this instance is valid postal code.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>
        /// True if value is a valid postal code, otherwise false
        /// </returns>
        public static bool IsSixDigitNumber(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Spaces inside the value are dropped, so "123 456" is accepted.
            var numberOnly = new string(value.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray());

            if (numberOnly.IsInteger() == false)
            {
                return false;
            }

            // Leading zeros count toward the six, because the length is taken from the text and
            // not the parsed number.
            return numberOnly.Length == 6;
        }

        /// <summary>
        /// Safely remove white space at the end of the string
        /// </summary>
        /// <param name="value">input string</param>
        /// <returns>value with the white space at the end removed (if string was null or empty, returns the actual string)</returns>
        public static string SafeTrimEnd(this string value)
        {
            if (string.IsNullOrEmpty(value) == false)
            {
                return value.TrimEnd();
            }

            return value;
        }

        /// <summary>
        /// Safes the base64 encoding.
        /// </summary>
        /// <param name="value">input string</param>
        /// <returns>base64 encoded string</returns>
        public static string ToBase64(this string value)
        {
            if (value == null)
            {
                return null;
            }

            var bytes = Encoding.UTF8.GetBytes(value);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Safes the base64 decode.
        /// </summary>
        /// <param name="value">input string</param>
        /// <returns>base64 decoded string</returns>
        public static string FromBase64(this string value)
        {
            if (value == null)
            {
                return null;
            }

            // This throws FormatException on text that is not valid base64. Only null is returned
            // quietly.
            var bytes = Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Safely handles casting a string rawData to an integer in flow
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns> an int value from string or a default value of 0</returns>
        public static long ToLongOrZero(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return 0L;
            }

            // The result is 0 when parsing fails or overflows long, so a genuine "0" cannot be
            // told apart from bad input.
            if (long.TryParse(value, out long validString) == false)
            {
                return 0L;
            }

            return validString;
        }

        /// <summary>
        /// Splits the words in the string by the word and punctuation characters.
        /// </summary>
        /// <param name="value">Sentence to split into words.</param>
        /// <returns>An array of individual strings.</returns>
        public static IEnumerable<string> SplitAndTrimPunctuation(this string value)
        {
            // Only the punctuation that actually appears in this value is trimmed, and only from
            // the ends of each word.
            char[] punctuation = value.ToCharArray().Where(char.IsPunctuation).Distinct().ToArray();
            // Split() with no arguments splits on any whitespace. Consecutive separators therefore
            // produce empty entries.
            return value.Split().Select(s => s.Trim(punctuation));
        }

        /// <summary>
        /// Gets the PostScript marker for a language based on its hexadecimal glyph code.
        /// </summary>
        /// <param name="value">Sentence to generate the PostScript marker to.</param>
        /// <returns>The PostScript marker name.</returns>
        public static string ToLowerWithPrefix(this string value)
        {
            // Example: "00 E9" becomes "uni00e9".
            return "uni" + value.RemoveWhitespace().ToLower();
        }

        /// <summary>
        /// Splits the words in the string by the word and punctuation characters.
        /// </summary>
        /// <param name="value">Sentence to split into words.</param>
        /// <param name="keepPunctuation">Whether to keep punctuation on words in the sentence.</param>
        /// <returns>An array of individual strings.</returns>
        public static IEnumerable<string> SplitTrimmed(this string value, bool keepPunctuation = default)
        {
            if (string.IsNullOrEmpty(value))
            {
                return Enumerable.Empty<string>();
            }

            var items = value.SplitAndTrimPunctuation();

            if (!keepPunctuation)
            {
                // In the stripped branch, every non-ASCII-letter character is removed, including
                // digits and apostrophes inside a word.
                return items.Select(s => RemoveSpecialCharacters(s));
            }

            return items;
        }

        /// <summary>
        /// Formats the value as an Australian phone number.
        /// </summary>
        /// <param name="value">Number to format.</param>
        /// <returns>A formatted number.</returns>
        public static string FormatAsSpacedNumber(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (long.TryParse(value, out long n))
                {
                    // Example: 412345678 gives "412 345 678". A leading zero is lost in parsing,
                    // and extra leading digits are added before the first group.
                    return string.Format(SecurePhoneNumberShortFormat, n);
                }
            }

            // Empty is returned both for blank input and for text that is not a number.
            return string.Empty;
        }

        /// <summary>
        /// Formats the value as an Australian Credit Card PAN.
        /// </summary>
        /// <param name="value">Number to format.</param>
        /// <returns>A formatted number.</returns>
        public static string FormatAsSpacedNumberTrimmed(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (long.TryParse(value, out long n))
                {
                    // The digit placeholders add no leading zeros, so TrimStart removes the
                    // group spaces left in front of a shorter number.
                    return string.Format(SecurePANMinimumLength, n).TrimStart();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Convert a single/ multi line address to a single line address for inputting into Geocode service.
        /// </summary>
        /// <param name="address">Multi-line address.</param>
        /// <returns>A single line address string.</returns>
        public static string FormatAsPhoneNumber(this string address)
        {
            address = address.Trim();
            const string PerthWASunshineHospitalPOBoxAddress = "601";
            var invalidPrefix = string.Empty;

            // Remove any additional prefix from the address that does not form a part of the address location, before using it for geocoding.
            if (address.Trim().StartsWith(PerthWASunshineHospitalPOBoxAddress) == true)
            {
                // The three-character prefix is kept separately so it can still be put at the
                // front of the output.
                invalidPrefix = address.Substring(0, 3);
                address = address.Remove(0, 3);
            }

            // If the address does not already start with a space (e.g. pobox addresses), prepend a space for alignment before splitting.
            if (address.StartsWith(" ") == false)
            {
                // The leading space makes the next four-character cut take a space plus three
                // characters.
                address = " " + address;
            }

            // This assumes at least four characters remain, otherwise Substring throws.
            var postcode = address.Substring(0, 4);
            address = address.Remove(0, 4);
            // This collects runs of two or more whitespace characters. The output below reads the
            // first two runs, and throws if there are fewer than two.
            var listAddresses = Regex.Matches(address, @"\s\s+").Cast<Match>().Select(m => m.Value).ToList();

            return $"{invalidPrefix} {postcode} {Regex.Replace(listAddresses[0].Substring(0, 3), @"[^a-zA-Z]", string.Empty)} {Regex.Replace(listAddresses[1].Substring(0, 3), @"[^a-zA-Z]", string.Empty)}";
        }

        /// <summary>
        /// Welcoming message on the claims screen
        /// </summary>
        /// <param name="hour">The current time hour</param>
        /// <returns>A string of the formatted morning/afternoon/evening greeting</returns>
        public static string GetGreeting(int hour)
        {
            string greeting = AppResources.MainMenuUpliftMorningGreeting;

            // Time bands: before 12 is morning, 12 to 16 is afternoon, and 17 or later is evening.
            // Negative hours fall into morning.
            if (hour >= 12 && hour < 17)
            {
                greeting = AppResources.MainMenuUpliftAfternoonGreeting;
            }
            else if (hour >= 17)
            {
                greeting = AppResources.MainMenuUpliftEveningGreeting;
            }

            return greeting;
        }

        /// <summary>
        /// Determines whether [is phone number] [the specified string].
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="phoneNumber">The phone number defining whether it has the numbers starting with 04.</param>
        /// <returns>
        /// True if it's phone number, otherwise false
        /// </returns>
        private static bool IsPhoneNumber(string value, PhoneNumber phoneNumber)
        {
            if (value.Length != 10)
            {
                return false;
            }

            // Only the first two characters are checked. The remaining eight are not tested for
            // being digits.
            var location = value[..2];
            var isMobileNumber = location.Equals("04");
            var isLandLineNumber = location.Equals("02") || location.Equals("03") || location.Equals("07") || location.Equals("08");

            if (phoneNumber == PhoneNumber.Any)
            {
                return isMobileNumber || isLandLineNumber;
            }

            if (phoneNumber == PhoneNumber.Home)
            {
                return isLandLineNumber;
            }

            // Any value of PhoneNumber other than Any and LandLine accepts mobiles only.
            return isMobileNumber;
        }

        /// <summary>
        /// Determines whether [is word all upper case] [the specified string].
        /// </summary>
        /// <param name="word">The word to check.</param>
        /// <returns>
        /// True if word is all uppercase, otherwise false
        /// </returns>
        private static bool IsWordAllUpperCase(string word)
        {
            // A null word compares "" with null, so it is not reported as upper case.
            var uppercaseWord = word?.ToUpper() ?? string.Empty;
            return uppercaseWord.Equals(word);
        }

        /// <summary>
        /// Removes the special characters from the value.
        /// </summary>
        /// <param name="value">The value to remove the characters from.</param>
        /// <returns>The <see cref="string"/> without special characters.</returns>
        private static string RemoveSpecialCharacters(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return Regex.Replace(value, RemovePunctuationExpression, string.Empty);
        }
    }
}

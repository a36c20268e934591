/*
 * Tests MaskingHelpers' static account and secret masking and its remaining-time rule, with no
 * fixture or container.
 */
using System;
using App.Claims;
using Xunit;

namespace AppClaims.Tests
{
    public class MaskingTests
    {
        [Fact]
        public void AccountNumberKeepsOnlyItsLastFourDigitsBehindTheMask()
        {
            // Of eight digits, the last four stay visible and the first four do not; an empty
            // input gives null.
            string masked = MaskingHelpers.MaskAccountNumber("12345678");
            Assert.EndsWith("5678", masked);
            Assert.DoesNotContain("1234", masked);
            Assert.Null(MaskingHelpers.MaskAccountNumber(""));
        }

        [Fact]
        public void ShortSecretIsPaddedToFourCharacters()
        {
            // Two characters are padded to four, ending in "**ab"; a blank input gives an empty
            // string.
            Assert.EndsWith("**ab", MaskingHelpers.MaskSecret("ab"));
            Assert.Equal(string.Empty, MaskingHelpers.MaskSecret(" "));
        }

        [Fact]
        public void MissingStartTimeCountsAsExpired()
        {
            Assert.True(MaskingHelpers.GetRemainingTime(null) <= TimeSpan.Zero);
        }
    }
}

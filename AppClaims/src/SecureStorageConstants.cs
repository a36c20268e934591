/*
 * Key names for session values. TokenSequentialIdKey is a dotted name, while the other four
 * constants each hold their own name without the KeyName suffix.
 */
namespace App.Claims
{
    internal static class SecureStorageConstants
    {
        public const string TokenSequentialIdKey = "session.sequentialIds";
        public const string MemberIdKeyName = "MemberId";
        public const string SuffixKeyName = "Suffix";
        public const string SequentialIdKeyName = "SequentialId";
        public const string ExpiryDateKeyName = "ExpiryDate";
    }
}

/*
 * Compares by ordinal value ignoring case; two nulls are equal, while null and non-null differ.
 */
using System;

namespace App.Claims
{
    internal static class StringHelper
    {
        public static bool EqualsIgnoreCase(string first, string second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }
    }
}

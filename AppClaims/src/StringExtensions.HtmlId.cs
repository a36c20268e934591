/*
 * Replaces every character in a fixed set of punctuation and spaces with '_' so the string can
 * serve as an HTML id, turning "Claim #1 (new)" into "Claim__1__new_".
 */
using System;

namespace App.Claims
{
    public static partial class StringExtensions
    {
        private static string INVALID_CHARACTERS = " %:;,*=#@&$^!~`+\\'\"|<>[](){}?/";

        public static string AsHtmlId(this string str)
        {
            var characters = INVALID_CHARACTERS.ToCharArray();
            for (var i = 0; i < characters.Length; i++)
            {
                var character = characters[i];
                str = str.Replace(character, '_');
            }

            return str;
        }
    }
}

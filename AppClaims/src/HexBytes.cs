namespace App.Claims
{
    using System;

    /// <summary>
    /// Byte Array String Converter.
    /// </summary>
    internal static class HexBytes
    {
        /// <summary>
        /// Neither array may be null; the result holds the bytes of firstArray followed by those of
        /// secondArray, so two arrays of 3 and 5 bytes give 8.
        /// </summary>
        public static byte[] Concat(byte[] firstArray, byte[] secondArray)
        {
            byte[] returnArray = new byte[firstArray.Length + secondArray.Length];

            // byte[] firstArray will be first in returnedArray.
            firstArray.CopyTo(returnArray, 0);

            // byte[] secondArray will be second in returnedArray.
            secondArray.CopyTo(returnArray, firstArray.Length);

            return returnArray;
        }

        public static byte[] FromHex(string hex)
        {
            // Each byte takes two hex digits, so an odd length cannot be split into whole bytes.
            if (hex.Length % 2 == 1)
            {
                throw new ArgumentException(StringTable3.Get(93376), StringTable3.Get(93307));
            }

            byte[] byteArray = new byte[hex.Length >> 1];

            int i;
            for (i = 0; i < hex.Length >> 1; i++)
            {
                // The digit at position 2i is the high nibble and the one at 2i+1 the low nibble;
                // "3F" gives 3 * 16 + 15 = 63.
                byteArray[i] = (byte)((HexToInt(hex[i << 1]) << 4) + HexToInt(hex[(i << 1) + 1]));
            }

            return byteArray;
        }

        private static int HexToInt(char hex)
        {
            // Only 0-9, A-F and a-f are mapped; any other character gives a value outside 0-15 and
            // no error is raised.
            int charCode = hex;

            // Handles both uppercase and lowercase a-f letters.
            return charCode - (charCode < 58 ? 48 : charCode < 97 ? 55 : 87);
        }
    }
}

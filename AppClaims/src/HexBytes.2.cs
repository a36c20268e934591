namespace App.Claims
{
    using System;

    /// <summary>
    /// Helper methods for byte arrays.
    /// </summary>
    internal static class HexBytes
    {
        /// <summary>
        /// Appends the array.
        /// </summary>
        /// <returns>The array.</returns>
        /// <param name="source">Source.</param>
        /// <param name="appended">Appended.</param>
        public static byte[] Concat(
            byte[] source,
            byte[] appended)
        {
            // The result is a new array; neither input is changed, and a null input throws before
            // anything is copied.
            var result = new byte[source.Length + appended.Length];
            source.CopyTo(result, 0);
            appended.CopyTo(result, source.Length);
            return result;
        }

        /// <summary>
        /// Converts the hex string to bytes.
        /// </summary>
        /// <returns>The bytes of the hex string.</returns>
        /// <param name="inputString">Input string.</param>
        public static byte[] FromHex(string inputString)
        {
            if (inputString.Length % 2 == 1)
            {
                throw new ArgumentException("The binary key cannot have an odd number of digits", "12");
            }

            // Two hex digits make one byte, so "0a1F" gives a 2-byte array {0x0A, 0x1F}.
            var inputBytes = new byte[inputString.Length >> 1];
            for (int index = 0; index < inputString.Length >> 1; index++)
            {
                inputBytes[index] = (byte)((ConvertHexCharToByte(inputString[index << 1]) << 4) + ConvertHexCharToByte(inputString[(index << 1) + 1]));
            }

            return inputBytes;
        }

        private static int ConvertHexCharToByte(char c)
        {
            var value = (int)c;
            // Subtracting '7' maps 'A'..'F' to 10..15 and 'W' maps 'a'..'f' to 10..15; other
            // characters are not rejected and give out-of-range values.
            var num = value <= '9' ? '0' : value < 'a' ? '7' : 'W';
            return value - num;
        }
    }
}

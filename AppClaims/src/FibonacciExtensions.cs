namespace App.Claims
{
    /// <summary>
    /// Class holding extension methods.
    /// </summary>
    internal static class FibonacciExtensions
    {
        /// <summary>
        /// Calculates the double fibonacci number.
        /// </summary>
        /// <param name="value">Starting value of the sequence.</param>
        /// <param name="index">Index of the number to calculate.</param>
        /// <returns>The fibonacci number.</returns>
        public static double FibonacciDouble(this double value, int index) {
            // Both seeds equal value, so value 1 gives 1, 1, 2, 3, 5: index 5 returns 5.
            double previous = value,
                current = value;
            // Index 2 or below (or negative) skips the loop and returns value itself.
            for (var step = 0; step < index - 2; step++) {
                var next = previous + current;
                previous = current;
                current = next;
            }

            return current;
        }

        /// <summary>
        /// Calculates the int fibonacci number.
        /// </summary>
        /// <param name="value">Starting value of the sequence.</param>
        /// <param name="index">Index of the number to calculate.</param>
        /// <returns>The fibonacci number.</returns>
        public static int FibonacciInt(this int value, int index) {
            int previous = value,
                current = value;
            // Unchecked int addition wraps to a negative number once the sum passes int.MaxValue,
            // e.g. value 1 past index 46.
            for (var step = 0; step < index - 2; step++) {
                var next = previous + current;
                previous = current;
                current = next;
            }

            return current;
        }
    }
}

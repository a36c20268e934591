/*
 * Adds a Fibonacci-style recurrence to double and int, seeding both starting terms with the input
 * value.
 */
namespace App.Claims
{
    internal static class MathExtensions
    {
        public static double ComputeFibonacci(this double dbl, int tms)
        {
            double previous = dbl;
            // Runs tms - 1 steps: input 1 with tms 4 goes 1, 2, 3, 5 and returns 5, while tms of 1
            // or less returns the input unchanged.
            for (int i = 0; i < tms - 1; i++)
            {
                (previous, dbl) = (dbl, previous + dbl);
            }
            return dbl;
        }

        public static int ComputeFibonacci(this int num, int tms)
        {
            var previous = num;
            for (int i = 0; i < tms - 1; i++)
            {
                (previous, num) = (num, previous + num);
            }
            return num;
        }
    }
}

namespace App.Claims
{
    internal static class MathExtensions
    {
        /// <summary>
        /// Seeds both terms with dbl, so 1.0 with tms 5 runs four steps and returns 8.0; any tms of
        /// 1 or less returns dbl unchanged.
        /// </summary>
        public static double ComputeFibonacci(this double dbl, int tms)
        {
            double r2 = dbl;
            for (int i = 0; i < tms - 1; i++)
            {
                (r2, dbl) = (dbl, r2 + dbl);
            }
            return dbl;
        }

        /// <summary>
        /// Same sequence in int arithmetic, so large results wrap around unless compiled in a
        /// checked context.
        /// </summary>
        public static int ComputeFibonacci(this int num, int tms)
        {
            var r2 = num;
            for (int i = 0; i < tms - 1; i++)
            {
                (r2, num) = (num, r2 + num);
            }
            return num;
        }
    }
}

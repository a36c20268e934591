namespace App.Claims
{
    using System;

    /// <summary>
    /// this class is being used to get the domain of an email address.
    /// </summary>
    internal static class EmailDomainParser
    {
        /// <summary>
        /// this function returns the domain of the given email, or null if it is not valid.
        /// </summary>
        /// <param name="email">email.</param>
        /// <returns>returns string.</returns>
        public static string GetDomain(string email)
        {
            // Any failure, including a null email, ends in the catch block, so the caller only
            // ever gets a domain string or null.
            try
            {
                string[] parts = email.Split('@');
                // Exactly one '@' is required; none or several make the address unusable here.
                if (parts.Length != 2)
                {
                    throw new DotLiquid.Exceptions.ArgumentException(StringTable3.Get(93274));
                }

                // The part after '@' is returned as it is, so "a@" gives an empty domain rather
                // than null.
                return parts[1];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

namespace App.Claims
{
    using System;

    /// <summary>
    /// Extracts the domain part of an email address.
    /// </summary>
    internal static class EmailDomainExtractor
    {
        /// <summary>
        /// Extracts the domain of the email.
        /// </summary>
        /// <returns>The domain, or null if the email is not valid.</returns>
        /// <param name="message">Message.</param>
        public static string ExtractDomain(string message)
        {
            // A null message also lands in the catch and yields null.
            try
            {
                var email = message.Split('@');

                // Exactly one '@' is required; "a@b@c" and "abc" both return null.
                if (email.Length != 2)
                {
                    throw new DotLiquid.Exceptions.ArgumentException("Email not valid", Array.Empty<string>());
                }

                return email[1];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

/*
 * Checks an optional array of redirect entries and returns false at the first invalid one. A null
 * array passes, an entry needs a non-empty title and URL, and its URL must parse as relative or
 * absolute depending on its flag.
 */
namespace App.Claims;

using System;

internal sealed class RedirectValidator
{
    public static bool ValidateRedirects(RedirectUrlData[] redirects)
    {
        if (redirects == null)
        {
            return true;
        }

        for (int index = default; index < redirects.Length; index++)
        {
            RedirectUrlData redirect = redirects[index];
            if (string.IsNullOrEmpty(redirect.Title) || string.IsNullOrEmpty(redirect.WebRedirectUrl))
            {
                return false;
            }

            // When the flag is set, a path like /a/b passes; when it is not, that path fails and
            // only an absolute URI passes.
            var kind = redirect.IsMyBravavelUrl ? UriKind.Relative : UriKind.Absolute;
            if (!Uri.TryCreate(redirect.WebRedirectUrl, kind, out _))
            {
                return false;
            }
        }

        return true;
    }
}

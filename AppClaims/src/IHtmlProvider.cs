/*
 * Turns content into raw or styled HTML and can apply a replacements dictionary, which defaults to
 * null.
 */
using System.Collections.Generic;

namespace App.Claims
{
    public interface IHtmlProvider
    {
        string GetRawHtml(string content, IDictionary<string, string> replacements = null);

        string GetStyledHtml(string content, IDictionary<string, string> replacements = null);
    }
}

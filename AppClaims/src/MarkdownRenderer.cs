/*
 * Converts Markdown to HTML with CommonMark after swapping placeholder tokens for supplied values.
 * The styled variant appends a looked-up string to that same raw output.
 */
using System.Collections.Generic;
using CommonMark;

namespace App.Claims
{
    internal sealed class MarkdownRenderer : IHtmlProvider
    {
        private const string StylesheetLink = "<link rel=\"stylesheet\" type=\"text/css\" href=\"Markdown.css\" />";

        public string GetRawHtml(string markdown, IDictionary<string, string> replacements = null)
        {
            return CommonMarkConverter.Convert(this.ApplyReplacements(markdown, replacements), null);
        }

        public string GetStyledHtml(string markdown, IDictionary<string, string> replacements = null)
        {
            return this.GetRawHtml(markdown, replacements) + StringTable3.Get(58918);
        }

        /// <summary>
        /// A null dictionary returns the input unchanged. Otherwise each key is wrapped between two
        /// table strings to form its placeholder.
        /// </summary>
        private string ApplyReplacements(string markdown, IDictionary<string, string> replacements)
        {
            if (replacements == null)
            {
                return markdown;
            }

            // Pairs are applied in enumeration order over the running result, so a value that
            // itself contains another key's placeholder may be replaced by a later pair.
            foreach (var pair in replacements)
            {
                string placeholder = StringTable3.Get(59872) + pair.Key + StringTable3.Get(59878);
                markdown = markdown.Replace(placeholder, pair.Value);
            }

            return markdown;
        }
    }
}

/*
 * Two HTML headings for question-and-answer pages; both constants hold the same text.
 */
namespace App.Claims
{
    internal static class FAQStrings
    {
        public const string FAQsHtml = "<h2>Questions and answers</h2>";
        public const string OSHCFAQsHtml = "<h2>Questions and answers</h2>";
    }
}

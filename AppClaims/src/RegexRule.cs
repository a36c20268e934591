/*
 * Rule that passes when the response contains a match for the configured pattern, treating a null
 * response as empty.
 */
using System.Text.RegularExpressions;

namespace App.Claims;

internal sealed class RegexRule : ValidationRule
{
    private readonly Regex regex;

    public RegexRule(string message, string pattern) : base(message)
    {
        this.regex = new Regex(pattern);
    }

    public override bool Validate(Question question) =>
        this.regex.IsMatch(question.Response ?? string.Empty);
}

/*
 * Validation rules for a single claim question, each carrying a fixed message that the question
 * shows when the rule fails. MandatoryRule passes when the response is non-empty, and RegexRule
 * passes when its pattern matches anywhere in the response unless the pattern is anchored.
 */
namespace App.Claims
{
    using System.Text.RegularExpressions;
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

    internal abstract class ClaimQuestionValidationRule : IValidationRule
    {
        private readonly string _message;

        protected ClaimQuestionValidationRule(string message)
        {
            _message = message;
        }

        public string Message => _message;

        public abstract bool Validate(ClaimQuestion pageItem);
    }

    internal sealed class MandatoryRule : ClaimQuestionValidationRule
    {
        public MandatoryRule(string message)
            : base(message)
        {
        }

        public override bool Validate(ClaimQuestion pageItem)
        {
            return !string.IsNullOrEmpty(pageItem.Response);
        }
    }

    internal sealed class RegexRule : ClaimQuestionValidationRule
    {
        private readonly Regex _regex;

        public RegexRule(string message, string regex)
            : base(message)
        {
            // The pattern is built once per rule and reused on every check.
            _regex = new Regex(regex);
        }

        public override bool Validate(ClaimQuestion pageItem) => _regex.IsMatch(pageItem.Response);
    }
}

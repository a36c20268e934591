/*
 * Turns a claim question's validation definitions into the rule objects that Question checks.
 * Mandatory and Regex definitions become MandatoryRule and RegexRule, each carrying the
 * definition's error message. Any other type is dropped, and the remaining rules keep their
 * original order, which matters because Question reports the first rule that fails.
 */
namespace App.Claims
{
    using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;
    using System.Collections.Generic;

    internal static partial class ValidationRuleFactory
    {
        /// <summary>
        /// This never returns null. A question with no validations gets an empty list.
        /// </summary>
        public static IList<IValidationRule> CreateRules(ClaimQuestion2 question)
        {
            var validationRuleList = new List<IValidationRule>();
            if (question.Validations == null)
            {
                return validationRuleList;
            }

            for (int i = 0; i < question.Validations.Length; i++)
            {
                var valid = GetValidationRule(question.Validations[i]);
                // The list can be shorter than Validations: three definitions with one unknown
                // type give two rules.
                if (valid == null)
                {
                    continue;
                }

                validationRuleList.Add(valid);
            }

            return validationRuleList;
        }

        private static IValidationRule GetValidationRule(ValidationRule3 genericQuestionPageValidationRule)
        {
            switch (genericQuestionPageValidationRule.RuleType)
            {
                case GenericQuestionValidationRuleType.Mandatory:
                    return new MandatoryRule(genericQuestionPageValidationRule.ErrorMessage);
                case GenericQuestionValidationRuleType.Regex:
                    // Question skips this rule when the answer is one of its options.
                    return new RegexRule(genericQuestionPageValidationRule.ErrorMessage, genericQuestionPageValidationRule.Regex);
                default:
                    // Unknown rule types are ignored, so they impose no check.
                    return null;
            }
        }
    }
}

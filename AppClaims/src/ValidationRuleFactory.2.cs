/*
 * Turns a claim question's validation definitions into rule objects. Mandatory entries become
 * MandatoryRule and Regex entries become RegexRule. Entries with no rule type, or any other type,
 * are skipped. A question without validations yields an empty list, so callers always get a list
 * to iterate.
 */
using System.Collections.Generic;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.Claim;

namespace App.Claims;

internal static partial class ValidationRuleFactory
{
    public static IList<IValidationRule> Create(ClaimQuestion question)
    {
        var rules = new List<IValidationRule>();
        if (question.Validations == null)
        {
            return rules;
        }

        foreach (var validation in question.Validations)
        {
            var rule = CreateRule(validation);
            if (rule != null)
            {
                rules.Add(rule);
            }
        }

        return rules;
    }

    private static IValidationRule? CreateRule(ValidationRule2 validation)
    {
        if (validation.RuleType is {} ruleType)
        {
            if (ruleType == GenericQuestionValidationRuleType.Mandatory)
            {
                return new MandatoryRule(validation.ErrorMessage!);
            }

            if (ruleType == GenericQuestionValidationRuleType.Regex)
            {
                return new RegexRule(validation.ErrorMessage!, validation.Regex!);
            }
        }

        return null;
    }
}
